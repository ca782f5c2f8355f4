using System;
using DalraTix.Collections.Graph;

namespace DalraTix.Collections.Maze
{
    public interface IMazeBuilder<N, E>
    {
        Random RandomGenerator { get; set; }
        void CreateMaze();
        Maze<N, E> GetMaze();

        /// <summary>
        /// Closes the passage from cell (i, j) to its neighbour (iTo, jTo): on both cells when bothSides, else on (i, j) only.
        /// </summary>
        void AddWall(int i, int j, int iTo, int jTo, bool bothSides);
    }

    /// <summary>
    /// Carves a perfect maze by the binary-tree method: each cell opens north or east at random,
    /// the top row opens east and the last column opens north.
    /// </summary>
    public class MazeBuilderBinaryTree<N, E> : IMazeBuilder<N, E>
    {
        private int width;
        private int height;
        private GetGridLabel<N> nodeFunction;
        private GetEdgeLabel<E> edgeFunction;
        private Maze<N, E> maze;

        public MazeBuilderBinaryTree(int width, int height, GetGridLabel<N> nodeAccessor, GetEdgeLabel<E> edgeAccessor)
        {
            this.width = width;
            this.height = height;
            nodeFunction = nodeAccessor;
            edgeFunction = edgeAccessor;
        }

        public Random RandomGenerator { get; set; } = new Random();

        public void CreateMaze()
        {
            maze = new Maze<N, E>(width, height, nodeFunction, edgeFunction);
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    bool north = j < height - 1;
                    bool east = i < width - 1;
                    if (north && east)
                        north = RandomGenerator.Next(2) == 0;
                    if (north)
                    {
                        maze.AddOpening(i, j, Direction.NORTH);
                        maze.AddOpening(i, j + 1, Direction.SOUTH);
                    }
                    else if (east)
                    {
                        maze.AddOpening(i, j, Direction.EAST);
                        maze.AddOpening(i + 1, j, Direction.WEST);
                    }
                }
            }
        }

        public Maze<N, E> GetMaze()
        {
            return maze;
        }

        public void AddWall(int i, int j, int iTo, int jTo, bool bothSides)
        {
            Direction dir;
            if (!maze.DirectionLookUp(i, j, iTo, jTo, out dir))
                throw new ArgumentException("(" + iTo + ", " + jTo + ") is not a neighbour of (" + i + ", " + j + ").");
            maze.RemoveOpening(i, j, dir);
            if (bothSides)
                maze.RemoveOpening(iTo, jTo, DirectionExtensions.Reverse(dir));
        }
    }

    /// <summary>
    /// Label functions for mazes whose labels do not matter.
    /// </summary>
    public static class MazeBuilderUtility<N, E>
    {
        public static N DummyNodeValues(int i, int j)
        {
            return default(N);
        }

        public static E DummyEdgeValues(int i, int j, Direction dir)
        {
            return default(E);
        }
    }
}
