/*
 * Main builds a grid graph from two label delegates and narrows its edge directions to north and
 * east. It then walks the graph twice: node by node through OutEdges, and edge by edge through the
 * result of Transpose. Name only turns a Direction into the word used in each edge label.
 */
using System;
using DalraTix.Collections.Graph;

namespace GridExample
{
    /// <summary>
    /// Builds a 3 x 2 Grid whose edges go north and east only, then prints its nodes,
    /// each node's out-edges with their labels, and the edges of the transposed graph.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Each node's label is made from the two indices the grid passes in, for example
            // (2,1).
            GetGridLabel<string> nodeLabel = (i, j) => "(" + i + "," + j + ")";
            GetEdgeLabel<string> edgeLabel = (i, j, dir) => Name(dir) + " from (" + i + "," + j + ")";
            Grid<string, string> grid = new Grid<string, string>(3, 2, nodeLabel, edgeLabel);
            // Both directions are removed before any count or edge is read, so everything printed
            // below reflects only the remaining directions.
            grid.EdgeDirections.Remove(Direction.SOUTH);
            grid.EdgeDirections.Remove(Direction.WEST);

            Console.WriteLine("Grid 3 x 2, edges north and east: " + grid.NumberOfNodes + " nodes, " + grid.NumberOfEdges + " edges");
            foreach (int node in grid.Nodes)
            {
                Console.WriteLine("node " + node + " " + grid.GetNodeLabel(node));
                foreach (IIndexedEdge<string> edge in grid.OutEdges(node))
                    Console.WriteLine("    -> " + edge.To + " " + grid.GetNodeLabel(edge.To) + ": " + edge.Value);
            }

            IIndexedGraph<string, string> transpose = grid.Transpose();
            Console.WriteLine("Transposed: " + transpose.NumberOfEdges + " edges");
            foreach (IIndexedEdge<string> edge in transpose.Edges)
                Console.WriteLine("    " + edge.From + " -> " + edge.To + ": " + edge.Value);
        }

        private static string Name(Direction dir)
        {
            switch (dir)
            {
                case Direction.NORTH:
                    return "north";
                case Direction.EAST:
                    return "east";
                case Direction.SOUTH:
                    return "south";
                case Direction.WEST:
                    return "west";
                default:
                    // Any value other than the four named directions prints as none.
                    return "none";
            }
        }
    }
}
