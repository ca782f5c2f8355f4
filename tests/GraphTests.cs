using System;
using System.Collections.Generic;
using System.Linq;
using DalraTix.Collections.Graph;
using DalraTix.Collections.Maze;
using DalraTix.Tiling;
using DalraTix.Tiling.TileSets;
using DalraTix.Tiling.TilingBuilders;
using Xunit;

namespace Tests
{
    public class GraphTests
    {
        private static readonly Direction[] Sides = { Direction.NORTH, Direction.EAST, Direction.SOUTH, Direction.WEST };

        // 3 x 2 grid, node = i + 3j; an edge's label says where it was asked for.
        private static Grid<string, (int, int, Direction)> NewGrid(bool northEastOnly)
        {
            var grid = new Grid<string, (int, int, Direction)>(3, 2, (i, j) => i + "," + j, (i, j, d) => (i, j, d));
            if (northEastOnly)
            {
                grid.EdgeDirections.Remove(Direction.SOUTH);
                grid.EdgeDirections.Remove(Direction.WEST);
            }
            return grid;
        }

        private static int[] Sorted(IEnumerable<int> nodes) => nodes.OrderBy(n => n).ToArray();

        [Fact]
        public void GridEdgesFollowItsDirections()
        {
            var full = NewGrid(false);
            Assert.Equal(new[] { "0,0", "1,0", "2,0", "0,1", "1,1", "2,1" }, full.Nodes.Select(n => full.GetNodeLabel(n)));
            Assert.Equal(14, full.NumberOfEdges);

            var grid = NewGrid(true);
            Assert.Equal(new[] { 5 }, grid.Neighbors(4));
            Assert.Equal(new[] { 1, 3 }, Sorted(grid.Parents(4)));
            Assert.Equal(new[] { (1, 4, (1, 0, Direction.N)), (1, 2, (1, 0, Direction.E)) },
                grid.OutEdges(1).Select(e => (e.From, e.To, e.Value)));
            Assert.Equal(new[] { (1, 4, (1, 0, Direction.N)), (3, 4, (0, 1, Direction.E)) },
                grid.InEdges(4).Select(e => (e.From, e.To, e.Value)).OrderBy(e => e));
            Assert.Equal(7, grid.NumberOfEdges);

            Assert.True(grid.ContainsEdge(4, 5));
            Assert.False(grid.ContainsEdge(5, 4));
            Assert.True(grid.TryGetEdgeLabel(3, 4, out var label) && label == (0, 1, Direction.E));
            Assert.False(grid.TryGetEdgeLabel(4, 3, out label));
            Assert.True(grid.DirectionLookUp(4, 3, out Direction dir) && dir == Direction.W);
            Assert.False(grid.DirectionLookUp(0, 4, out dir));
        }

        [Fact]
        public void GridWrapsAroundItsEdges()
        {
            var grid = NewGrid(false);
            Assert.False(grid.ContainsEdge(0, 2));
            grid.WrapHorizontal = true;
            Assert.True(grid.ContainsEdge(0, 2));
            Assert.True(grid.TryGetEdgeLabel(2, 0, out var label) && label == (2, 0, Direction.E));
            Assert.Equal(18, grid.NumberOfEdges);
            grid.WrapVertical = true;
            Assert.Equal(new[] { 1, 2, 3, 3 }, Sorted(grid.Neighbors(0)));
            Assert.Equal(24, grid.NumberOfEdges);
        }

        [Fact]
        public void TransposeReversesEveryEdge()
        {
            var grid = NewGrid(true);
            grid.WrapHorizontal = true;
            var transpose = grid.Transpose();
            Assert.Equal(Sorted(grid.Parents(4)), Sorted(transpose.Neighbors(4)));
            Assert.Equal(grid.Edges.Select(e => (e.To, e.From)).OrderBy(e => e),
                transpose.Edges.Select(e => (e.From, e.To)).OrderBy(e => e));
        }

        private static IMazeBuilder<int, int> NewBuilder(int width, int height, int seed)
        {
            IMazeBuilder<int, int> builder = new MazeBuilderBinaryTree<int, int>(width, height,
                MazeBuilderUtility<int, int>.DummyNodeValues, MazeBuilderUtility<int, int>.DummyEdgeValues);
            builder.RandomGenerator = new Random(seed);
            builder.CreateMaze();
            return builder;
        }

        [Theory]
        [InlineData(5, 5, 1), InlineData(7, 3, 2), InlineData(1, 4, 3)]
        public void BinaryTreeMazeIsPerfectAndBothSidesAgree(int width, int height, int seed)
        {
            var maze = NewBuilder(width, height, seed).GetMaze();
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                {
                    Direction cell = maze.GetDirection(i, j);
                    Assert.True(cell.HasFlag(Direction.SELF));
                    foreach (Direction side in Sides)
                    {
                        int next = maze.TraverseEdge(i, j, side);
                        Assert.Equal(cell.HasFlag(side), maze.ContainsEdge(i + j * width, next));
                        Assert.Equal(cell.HasFlag(side), next >= 0 && maze.ContainsEdge(next, i + j * width));
                    }
                }
            Assert.Equal(2 * (width * height - 1), maze.NumberOfEdges); // each passage both ways

            var reached = new HashSet<int> { 0 };
            var queue = new Queue<int>(reached);
            while (queue.Count > 0)
                foreach (var edge in maze.OutEdges(queue.Dequeue()))
                    if (reached.Add(edge.To))
                        queue.Enqueue(edge.To);
            Assert.Equal(width * height, reached.Count);
        }

        [Fact]
        public void MazeDrawsFromRandomGeneratorAndEditsWalls()
        {
            Func<int, string> layout = seed => string.Join(",", NewBuilder(5, 4, seed).GetMaze().Edges.Select(e => e.From * 20 + e.To));
            Assert.Equal(layout(7), layout(7));
            Assert.True(Enumerable.Range(0, 6).Select(layout).Distinct().Count() > 1);

            var builder = NewBuilder(5, 4, 7);
            var maze = builder.GetMaze();
            Direction open = maze.GetDirection(0, 0) ^ Direction.SELF; // north or east
            int to = open == Direction.NORTH ? 5 : 1;
            builder.AddWall(0, 0, to % 5, to / 5, true);
            Assert.Equal(Direction.SELF, maze.GetDirection(0, 0));
            Assert.False(maze.ContainsEdge(to, 0));
            Assert.Equal(36, maze.NumberOfEdges);

            maze.AddOpening(0, 0, Direction.SELF);
            maze.AddOpening(0, 0, Direction.WEST);
            Assert.Equal(Direction.SELF, maze.GetDirection(0, 0));
            maze.AddOpening(0, 0, open);
            Assert.True(maze.ContainsEdge(0, to));
            Assert.False(maze.ContainsEdge(to, 0));
        }

        [Fact]
        public void TilingColoursAreTheMazeOpenings()
        {
            var maze = NewBuilder(4, 3, 5).GetMaze();
            var builder = new MazeWrapperTilingBuilder(maze);
            builder.UpdateTiling(new AbstractMazeTileSet());
            ITiling2D tiling = builder.GetTiling();
            Assert.Equal((4, 3), (tiling.Width, tiling.Height));
            for (int j = 0; j < 3; j++)
                for (int i = 0; i < 4; i++)
                {
                    ITile2D tile = tiling.Tile(i, j);
                    Assert.Equal(Sides.Select(side => (maze.GetDirection(i, j) & side) != 0 ? 1 : 0),
                        new[] { tile.TopColor, tile.RightColor, tile.BottomColor, tile.LeftColor });
                }
        }
    }
}
