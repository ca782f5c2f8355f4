using System.Collections.Generic;

namespace DalraTix.Collections.Graph
{
    /// <summary>
    /// A directed graph whose nodes are integer indices, with node labels N and edge labels E.
    /// </summary>
    public interface IIndexedGraph<N, E>
    {
        int NumberOfNodes { get; }
        int NumberOfEdges { get; }
        IEnumerable<int> Nodes { get; }
        N GetNodeLabel(int nodeIndex);
        IEnumerable<int> Neighbors(int nodeIndex);
        IEnumerable<int> Parents(int nodeIndex);
        IEnumerable<IIndexedEdge<E>> OutEdges(int nodeIndex);
        IEnumerable<IIndexedEdge<E>> InEdges(int nodeIndex);
        IEnumerable<IIndexedEdge<E>> Edges { get; }
        bool ContainsEdge(int fromNode, int toNode);
        E GetEdgeLabel(int fromNode, int toNode);
        bool TryGetEdgeLabel(int fromNode, int toNode, out E edge);
    }

    /// <summary>
    /// A graph that can give the graph with every edge reversed.
    /// </summary>
    public interface ITransposeIndexedGraph<N, E> : IIndexedGraph<N, E>
    {
        IIndexedGraph<N, E> Transpose();
    }

    /// <summary>
    /// A directed edge from node index From to node index To, carrying the label Value.
    /// </summary>
    public interface IIndexedEdge<E>
    {
        int From { get; }
        int To { get; }
        E Value { get; }
    }

    /// <summary>
    /// Immutable: the constructor fixes all three values.
    /// </summary>
    public class IndexedEdge<E> : IIndexedEdge<E>
    {
        public IndexedEdge(int from, int to, E value)
        {
            From = from;
            To = to;
            Value = value;
        }

        public int From { get; }
        public int To { get; }
        public E Value { get; }
    }
}
