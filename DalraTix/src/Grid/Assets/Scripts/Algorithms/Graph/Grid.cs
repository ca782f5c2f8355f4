/*
 * Presents a width-by-height rectangle of cells as an indexed directed graph, numbering cell (i,
 * j) as i + j * width, so i is the column and j the row, and north is row j + 1. Labels are never
 * stored; each one comes from the node or edge delegate given to the constructor at the moment it
 * is asked for. West, East, North and South compute neighbour indices and return -1 past the
 * border unless the matching wrap flag joins opposite sides. TraverseEdge dispatches to them,
 * edgeDirections decides which steps count as edges, and Transpose builds a grid whose edges run
 * the other way.
 */
using System.Collections.Generic;
using DalraTix.Collections;
using System;

namespace DalraTix.Collections.Graph
{
    public class Grid<N, E> : IIndexedGraph<N, E>, ITransposeIndexedGraph<N,E>
    {
        private int width;
        private int height;
        private bool wrapHorizontal = false;
        private bool wrapVertical = false;
        private GetGridLabel<N> nodeFunction;
        private GetEdgeLabel<E> edgeFunction;
        /// <summary>
        /// The directions that count as out-edges; the constructor fills it with N, E, S and W, and
        /// Transpose swaps in their reverses. EdgeExists, Neighbors, Parents, OutEdges and InEdges
        /// all consult this set.
        /// </summary>
        private ICollection<Direction> edgeDirections = new List<Direction>(8);
        /// <summary>
        /// Maps each single direction to its opposite and is filled in InitializeDirections, so
        /// looking up None or a combined flag throws KeyNotFoundException.
        /// </summary>
        private IDictionary<Direction, Direction> reverseDirections = new Dictionary<Direction, Direction>(8);
        /// <summary>
        /// The steps DirectionLookUp tries, in the order N, S, W, E, whether or not they are edge
        /// directions.
        /// </summary>
        private IList<Direction> allDirections = new List<Direction>(8);
         
        /// <summary>
        /// Wrapping is read on every traversal, so changing it later changes neighbours and edges
        /// immediately.
        /// </summary>
        public bool WrapHorizontal
        {
            get { return wrapHorizontal; }
            set { wrapHorizontal = value; }
        }

        public bool WrapVertical
        {
            get { return wrapVertical; }
            set { wrapVertical = value; }
        }

        /// <summary>
        /// Returned live, so callers can add or remove directions to change which steps are edges.
        /// </summary>
        public ICollection<Direction> EdgeDirections
        {
            get { return edgeDirections; }
        }
        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        /// <summary>
        /// Width must be non-zero, because TryGetGridLocation divides by it.
        /// </summary>
        public Grid(int width, int height,GetGridLabel<N> nodeAccessor, GetEdgeLabel<E> edgeAccessor)
        {
            this.width = width;
            this.height = height;
            nodeFunction = nodeAccessor;
            edgeFunction = edgeAccessor;
            // Fills reverseDirections and allDirections, which the lookup, reverse and transpose
            // methods index.
            InitializeDirections();
            edgeDirections.Add(Direction.N);
            edgeDirections.Add(Direction.E);
            edgeDirections.Add(Direction.S);
            edgeDirections.Add(Direction.W);
        }

        public virtual N GetNodeLabel(int i, int j)
        {
            return nodeFunction(i, j);
        }

        public virtual E GetEdgeLabel(int i, int j, Direction dir)
        {
            return edgeFunction(i, j, dir);
        }

        /// <summary>
        /// Builds a flag set of the existing out-edges. For example, at (0,0) without wrapping and
        /// with the default directions, W and S fall off the grid, so the result is N | E = 6.
        /// </summary>
        public Direction GetOutFlowDirections(int i, int j)
        {
            Direction outflow = Direction.None;
            if (EdgeExists(i, j, Direction.W))
                outflow |= Direction.W;
            if (EdgeExists(i, j, Direction.N))
                outflow |= Direction.N;
            if (EdgeExists(i, j, Direction.E))
                outflow |= Direction.E;
            if (EdgeExists(i, j, Direction.S))
                outflow |= Direction.S;
            return outflow;
        }

        public virtual bool EdgeExists(int i, int j, Direction dir)
        {
            // A direction outside edgeDirections, including a combined flag such as ALL, is never
            // an edge, even if the step would land on a cell.
            if (!edgeDirections.Contains(dir)) return false;
            // Expects (i, j) inside the grid, since the step methods only test the border that the
            // step crosses.
            int index = TraverseEdge(i, j, dir);
            if (index < 0) return false;
            return true;
        }

        public bool TryGetEdge(int i, int j, Direction dir, out E edge)
        {
            // Edge stays default(E) whenever false is returned.
            edge = default(E);
            if (!EdgeExists(i, j, dir)) return false;
            edge = GetEdgeLabel(i, j, dir);
            return true;
        }

        public int TraverseEdge(int i, int j, Direction dir)
        {
            // Any value other than a single compass flag yields -1, the same result as stepping
            // off the border.
            switch (dir)
            {
                case Direction.W:
                    return West(i, j);
                case Direction.N:
                    return North(i, j);
                case Direction.E:
                    return East(i, j);
                case Direction.S:
                    return South(i, j);
                default:
                    return -1;
            }
        }
        #region IIndexedGraph Implementation
        public int NumberOfNodes
        {
            get 
            {
                return width * height;
            }
        }

        /// <summary>
        /// !!!Be careful, this is not efficient and does touch every node to count them.
        /// </summary>
        public int NumberOfEdges
        {
            get
            {
                int numEdges = 0;
                foreach(var edge in Edges)
                {
                    numEdges++;
                }
                return numEdges;
            }
        }

        /// <summary>
        /// Enumerates through all nodes in this graph.
        /// </summary>
        public IEnumerable<int> Nodes
        {
            get
            {
                // Goes row by row with i fastest, so indices come out in order from 0 to width *
                // height - 1.
                for (int j = 0; j < height; j++)
                    for (int i = 0; i < width; i++)
                        yield return i + j*width;
            }
        }

        /// <summary>
        /// Gets the unique node identifier for the node.
        /// </summary>
        /// <param name="nodeIndex">The index corresponding to a single node. Try to keep this unique.</param>
        /// <returns>The label for that node.</returns>
        public N GetNodeLabel(int nodeIndex)
        {
            int i, j;
            // A negative index gives a negative i under C# integer division and is rejected, as is
            // any index at or above width * height.
            if ((!TryGetGridLocation(nodeIndex, out i, out j)))
                throw new ArgumentOutOfRangeException("The specified node index is out of range for the given Grid<N,E>");
            return this.GetNodeLabel(i,j);
        }

        /// <summary>
        /// Enumerates through all node neighbors.
        /// </summary>
        /// <param name="nodeIndex">The index of the node of interest.</param>
        /// <returns>A enumerable set of nodeIndex that are immediate neighbors.</returns>
        public IEnumerable<int> Neighbors(int nodeIndex)
        {
            int i, j;
            // An out-of-range index yields an empty sequence instead of throwing.
            if (TryGetGridLocation(nodeIndex, out i, out j))
            {
                // Yields one index per edge direction that stays on the grid. With wrapping and
                // width 2, W and E lead to the same cell, so it appears twice.
                foreach (Direction dir in edgeDirections)
                {
                    int index = TraverseEdge(i, j, dir);
                    if (index >= 0)
                    {
                        yield return index;
                    }
                }
            }
        }

        public IEnumerable<int> Parents(int nodeIndex)
        {
            int i, j;
            if (TryGetGridLocation(nodeIndex, out i, out j))
            {
                foreach (Direction dir in edgeDirections)
                {
                    // A parent is the cell one step in the reverse direction, which reaches this
                    // cell by stepping dir. For example, with N as an edge, the parent of (2,3) is
                    // (2,2).
                    Direction reverse = ReverseDirection(dir);
                    int index = TraverseEdge(i, j, reverse);
                    if (index >= 0)
                    {
                        yield return index;
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates through all out bound edges.
        /// </summary>
        public IEnumerable<IIndexedEdge<E>> OutEdges(int nodeIndex)
        {
            int i, j;
            if (TryGetGridLocation(nodeIndex, out i, out j))
            {
                foreach (Direction dir in edgeDirections)
                {
                    int child = TraverseEdge(i, j, dir);
                    if (child >= 0)
                    {
                        // The label belongs to this cell and this direction and is fetched through
                        // the overridable GetEdgeLabel.
                        E e = GetEdgeLabel(i, j, dir);
                        yield return new IndexedEdge<E>(nodeIndex, child, e);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates through all in bound edges.
        /// </summary>
        public IEnumerable<IIndexedEdge<E>> InEdges(int nodeIndex)
        {
            int i, j;
            if (TryGetGridLocation(nodeIndex, out i, out j))
            {
                foreach (Direction direction in edgeDirections)
                {
                    Direction reverse = ReverseDirection(direction);
                    int parent = TraverseEdge(i, j, reverse);
                    if (parent >= 0)
                    {
                        // Converts the parent index back to column and row, so the label is the
                        // parent's own edge in the original direction, the same label OutEdges
                        // reports for it.
                        int parentI = parent % width;
                        int parentJ = parent / width;
                        E e = GetEdgeLabel(parentI, parentJ, direction);
                        yield return new IndexedEdge<E>(parent, nodeIndex, e);
                    }
                }
            }
        }

        /// <summary>
        /// Enumerates over all edges in the graph
        /// </summary>
        public IEnumerable<IIndexedEdge<E>> Edges
        {
            get
            {
                for (int j = 0; j < height; j++)
                    for (int i = 0; i < width; i++)
                    {
                        // Same node order as Nodes, with each node's out-edges following in
                        // edgeDirections order.
                        int index = i + j * width;
                        foreach (var edge in OutEdges(index))
                            yield return edge;
                    }
            }
        }

        /// <summary>
        /// Tests whether a edge exists between two nodes
        /// </summary>
        /// <param name="fromNode">The from node</param>
        /// <param name="toNode">The to node</param>
        /// <returns>true if graph contains an edge connecting the two nodes</returns>
        public bool ContainsEdge(int fromNode, int toNode)
        {
            Direction dir;
            // The lookup tries all four steps, and EdgeExists then checks that the direction it
            // found is actually an edge.
            bool valid = DirectionLookUp(fromNode, toNode, out dir);
            if (!valid) return false;
            return EdgeExists(fromNode, dir);
        }

        /// <summary>
        /// Returns default(E) when no edge joins the nodes, so a missing edge looks like a default
        /// label; TryGetEdgeLabel reports the difference.
        /// </summary>
        public E GetEdgeLabel(int fromNode, int toNode)
        {
            E edge;
            TryGetEdgeLabel(fromNode, toNode, out edge);
            return edge;
        }

        public bool TryGetEdgeLabel(int fromNode, int toNode, out E edge)
        {
            edge = default(E);
            Direction dir;
            int i,j;
            if (!TryGetGridLocation(fromNode, out i, out j)) return false;
            int iTo, jTo;
            if (!TryGetGridLocation(toNode, out iTo, out jTo)) return false;

            bool valid = DirectionLookUp(i, j, iTo, jTo, out dir);
            if (!valid) return false;
            return TryGetEdge(i, j, dir, out edge);
        }


        #endregion IIndexedGraph Implementation
        #region ITransposeIndexedGraph Implementation
        public IIndexedGraph<N, E> Transpose()
        {
            // an edge of the transpose carries the label of the edge it reverses
            GetEdgeLabel<E> reversedEdge = (i, j, dir) =>
            {
                // The transposed edge from (i, j) in dir carries the original edge leading back
                // from the cell that dir reaches. For example, the transpose's N edge from (1,1)
                // returns the original S label at (1,2). Stepping uses this grid's TraverseEdge,
                // so this grid's wrap flags apply at call time.
                int from = TraverseEdge(i, j, dir);
                return edgeFunction(from % width, from / width, reverseDirections[dir]);
            };
            Grid<N, E> tpGraph = new Grid<N, E>(Width, Height, nodeFunction, reversedEdge);
            // Drops the N, E, S and W the constructor added, so the new grid holds exactly the
            // reversed directions.
            tpGraph.edgeDirections.Clear();
            foreach (Direction direction in edgeDirections)
            {
                tpGraph.edgeDirections.Add(reverseDirections[direction]);
            }
            // The flags are copied once; later changes on either grid do not carry over to the
            // other.
            tpGraph.WrapHorizontal = WrapHorizontal;
            tpGraph.WrapVertical = WrapVertical;
            return tpGraph;
        }
        #endregion ITransposeIndexedGraph Implementation
        /// <summary>
        /// Throws KeyNotFoundException for None or a combined flag, since only the four single
        /// directions are mapped.
        /// </summary>
        protected Direction ReverseDirection(Direction dir)
        {
            return reverseDirections[dir];
        }

        private bool EdgeExists(int fromNode, Direction dir)
        {
            int iFrom, jFrom;
            if (!TryGetGridLocation(fromNode, out iFrom, out jFrom)) return false;
             
            return EdgeExists(iFrom, jFrom, dir);
        }

        public bool DirectionLookUp(int fromNode, int toNode, out Direction dir)
        {
            dir = Direction.None;
            int iFrom, jFrom;
            if (!TryGetGridLocation(fromNode, out iFrom, out jFrom)) return false;
            int iTo, jTo;
            if (!TryGetGridLocation(toNode, out iTo, out jTo)) return false;

            return DirectionLookUp(iFrom, jFrom, iTo, jTo, out dir);
        }

        public bool DirectionLookUp(int i, int j, int iTo, int jTo, out Direction dir)
        {
            dir = Direction.None;
            // Compares raw indices, so (iTo, jTo) is assumed to be in range, and the first
            // direction in allDirections whose step lands there wins. With width 2 and horizontal
            // wrapping, (0,0) to (1,0) reports W because W is tried before E.
            int search = iTo + jTo * width;
            bool found = false;
            foreach (Direction direction in allDirections)
            {
                int c = TraverseEdge(i, j, direction);
                if (c == search)
                {
                    found = true;
                    dir = direction;
                    break;
                }
            }
            return found;
        }

        private int West(int i, int j)
        {
            // Starts from this cell's index and shifts it. Wrapping at column 0 jumps to the last
            // column of the same row; for example, with width 5, index 10 at (0,2) becomes 14.
            int result = i + j * width;
            if (i > 0)
            {
                result--;
            }
            else if (wrapHorizontal)
            {
                result += (width - 1);
            }
            else
            {
                result = -1;
            }
            return result;
        }

        private int East(int i, int j)
        {
            int result = i + j * width;
            if (i < width - 1)
            {
                result++;
            }
            else if (wrapHorizontal)
            {
                // Wrapping from the last column lands on column 0 of the same row.
                result = j * width;
            }
            else
            {
                result = -1;
            }
            return result;
        }

        private int North(int i, int j)
        {
            int result = i + j * width;
            // Wrapping from the top row returns to row 0, which is index i.
            if (j < height - 1)
            {
                result += width;
            }
            else if (wrapVertical)
            {
                result = i;
            }
            else
            {
                result = -1;
            }
            return result;
        }

        private int South(int i, int j)
        {
            int result = i + j * width;
            // Wrapping from row 0 lands on the last row; for example, with width 4, height 3 and i
            // = 1, the result is 1 + 2 * 4 = 9.
            if (j > 0)
            {
                result -= width;
            }
            else if (wrapVertical)
            {
                result = i + (height - 1) * width;
            }
            else
            {
                result = -1;
            }
            return result;
        }

        public bool TryGetGridLocation(int nodeIndex, out int i, out int j)
        {
            // With width 4, index 9 gives i = 1 and j = 2, while -1 gives i = -1 and j = 0 and
            // fails the check.
            j = nodeIndex / width;
            i = nodeIndex % width;
            if (i < 0 || i >= width || j < 0 || j >= height)
                return false;
            return true;
        }

        private void InitializeDirections()
        {
            // The order added here is the order in which DirectionLookUp tries the steps.
            allDirections.Add(Direction.N);
            allDirections.Add(Direction.S);
            allDirections.Add(Direction.W);
            allDirections.Add(Direction.E);
            reverseDirections[Direction.E] = Direction.W;
            reverseDirections[Direction.W] = Direction.E;
            reverseDirections[Direction.N] = Direction.S;
            reverseDirections[Direction.S] = Direction.N;
        }
    }
}
