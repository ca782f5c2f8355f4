using System;
using DalraTix.Collections.Graph;

namespace DalraTix.Collections.Maze
{
    /// <summary>
    /// A Grid whose edges (EdgeExists, ContainsEdge) are the open passages: each cell records its own open sides,
    /// and an edge leaves a cell through a side that cell has open.
    /// </summary>
    public class Maze<N, E> : Grid<N, E>, IMaze
    {
        private Direction[] openings;

        public Maze(int width, int height, GetGridLabel<N> nodeAccessor, GetEdgeLabel<E> edgeAccessor)
            : base(width, height, nodeAccessor, edgeAccessor)
        {
            openings = new Direction[width * height];
        }

        public Direction GetDirection(int i, int j)
        {
            return openings[Cell(i, j)] | Direction.SELF;
        }

        /// <summary>
        /// Opens side dir of cell (i, j) only. A dir that is not a single side leading to a cell is ignored.
        /// </summary>
        public void AddOpening(int i, int j, Direction dir)
        {
            int cell = Cell(i, j);
            if (TraverseEdge(i, j, dir) >= 0)
                openings[cell] |= dir;
        }

        /// <summary>
        /// Closes side dir of cell (i, j) only.
        /// </summary>
        public void RemoveOpening(int i, int j, Direction dir)
        {
            openings[Cell(i, j)] &= ~dir;
        }

        public override bool EdgeExists(int i, int j, Direction dir)
        {
            return base.EdgeExists(i, j, dir) && (openings[Cell(i, j)] & dir) != 0;
        }

        private int Cell(int i, int j)
        {
            if (i < 0 || i >= Width || j < 0 || j >= Height)
                throw new ArgumentOutOfRangeException("i, j", "(" + i + ", " + j + ") is not a cell of this maze.");
            return i + j * Width;
        }
    }
}
