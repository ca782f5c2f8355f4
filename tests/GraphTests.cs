/*
 * Tests the graph library's Grid and a binary-tree maze builder. NewGrid builds a 3 x 2 grid with
 * node labels "i,j" and edge labels holding the cell and direction each edge was made from, so a
 * test can tell which cell produced an edge; with northEastOnly it removes SOUTH and WEST from
 * EdgeDirections. NewBuilder seeds the maze's Random, so each run yields the same maze. The maze
 * test compares every cell's direction flags with the edges both ways, then checks by a
 * breadth-first walk that all cells are reachable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalraTix.Collections.Graph;
using DalraTix.Collections.Maze;
using Xunit;

namespace Tests
{
    public class GraphTests
    {
        /// <summary>
        /// The four sides checked for every cell; SELF is not among them because it marks the cell
        /// itself, not a passage.
        /// </summary>
        private static readonly Direction[] Sides = { Direction.NORTH, Direction.EAST, Direction.SOUTH, Direction.WEST };

        // 3 x 2 grid, node = i + 3j; an edge's label says where it was asked for.
        private static Grid<string, (int, int, Direction)> NewGrid(bool northEastOnly)
        {
            // A cell (i, j) is node i + 3j, so (1, 1) is node 4 and (2, 1) is node 5.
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
            // A 3 x 2 grid has 4 horizontal and 3 vertical neighbour pairs; with edges both ways
            // that makes 14.
            Assert.Equal(14, full.NumberOfEdges);

            var grid = NewGrid(true);
            // With only NORTH and EAST, node 4 at (1, 1) has no row above, so its only neighbour
            // is 5 to the east; its parents are 1 below it and 3 to its left.
            Assert.Equal(new[] { 5 }, grid.Neighbors(4));
            Assert.Equal(new[] { 1, 3 }, Sorted(grid.Parents(4)));
            Assert.Equal(new[] { (1, 4, (1, 0, Direction.N)), (1, 2, (1, 0, Direction.E)) },
                grid.OutEdges(1).Select(e => (e.From, e.To, e.Value)));
            Assert.Equal(new[] { (1, 4, (1, 0, Direction.N)), (3, 4, (0, 1, Direction.E)) },
                grid.InEdges(4).Select(e => (e.From, e.To, e.Value)).OrderBy(e => e));
            // Keeping one direction per neighbour pair halves the full grid's 14 edges to 7.
            Assert.Equal(7, grid.NumberOfEdges);

            Assert.True(grid.ContainsEdge(4, 5));
            Assert.False(grid.ContainsEdge(5, 4));
            Assert.True(grid.TryGetEdgeLabel(3, 4, out var label) && label == (0, 1, Direction.E));
            Assert.False(grid.TryGetEdgeLabel(4, 3, out label));
            // DirectionLookUp succeeds for adjacent cells even with no edge that way: 4 to 3 gives
            // W though only 3 to 4 exists, while 0 and 4 are not adjacent, so it fails.
            Assert.True(grid.DirectionLookUp(4, 3, out Direction dir) && dir == Direction.W);
            Assert.False(grid.DirectionLookUp(0, 4, out dir));
        }

        [Fact]
        public void GridWrapsAroundItsEdges()
        {
            var grid = NewGrid(false);
            Assert.False(grid.ContainsEdge(0, 2));
            // Horizontal wrap joins column 2 to column 0 in both rows, adding 2 pairs and so 4
            // edges: 14 + 4 = 18; the label shows the wrap edge is made as an east step from (2,
            // 0).
            grid.WrapHorizontal = true;
            Assert.True(grid.ContainsEdge(0, 2));
            Assert.True(grid.TryGetEdgeLabel(2, 0, out var label) && label == (2, 0, Direction.E));
            Assert.Equal(18, grid.NumberOfEdges);
            // With only 2 rows, vertical wrap joins rows that are already neighbours, so node 0
            // gets node 3 twice; the 3 columns add 6 more edges, giving 24.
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
            // The transpose's out-neighbours are the grid's parents, and every edge keeps its
            // label while its ends swap.
            Assert.Equal(Sorted(grid.Parents(4)), Sorted(transpose.Neighbors(4)));
            Assert.Equal(grid.Edges.Select(e => (e.To, e.From, e.Value)).OrderBy(e => e),
                transpose.Edges.Select(e => (e.From, e.To, e.Value)).OrderBy(e => e));
        }

        private static IMazeBuilder<int, int> NewBuilder(int width, int height, int seed)
        {
            IMazeBuilder<int, int> builder = new MazeBuilderBinaryTree<int, int>(width, height,
                MazeBuilderUtility<int, int>.DummyNodeValues, MazeBuilderUtility<int, int>.DummyEdgeValues);
            // The fixed seed makes CreateMaze build the same maze on every run of the test.
            builder.RandomGenerator = new Random(seed);
            builder.CreateMaze();
            return builder;
        }

        [Theory]
        [InlineData(5, 5, 1)]
        public void BinaryTreeMazeIsPerfectAndBothSidesAgree(int width, int height, int seed)
        {
            var maze = NewBuilder(width, height, seed).GetMaze();
            int passages = 0;
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                {
                    Direction cell = maze.GetDirection(i, j);
                    Assert.True(cell.HasFlag(Direction.SELF));
                    foreach (Direction side in Sides)
                    {
                        int next = maze.TraverseEdge(i, j, side);
                        // An open side needs the edge both ways to a node index of zero or more; a
                        // closed side must have neither edge.
                        Assert.Equal(cell.HasFlag(side), maze.ContainsEdge(i + j * width, next));
                        Assert.Equal(cell.HasFlag(side), next >= 0 && maze.ContainsEdge(next, i + j * width));
                        passages += cell.HasFlag(side) ? 1 : 0;
                    }
                }
            // A perfect maze on n cells is a tree with n - 1 passages, each counted from both of
            // its cells: 5 x 5 gives 2 x 24 = 48.
            Assert.Equal(2 * (width * height - 1), passages); // each passage both ways

            // Breadth-first walk from node 0; reached.Add returns false for a node already seen,
            // so no node is queued twice.
            var reached = new HashSet<int> { 0 };
            var queue = new Queue<int>(reached);
            while (queue.Count > 0)
            {
                int node = queue.Dequeue();
                foreach (Direction side in Sides)
                {
                    int next = maze.TraverseEdge(node % width, node / width, side);
                    if (maze.ContainsEdge(node, next) && reached.Add(next))
                        queue.Enqueue(next);
                }
            }
            // Every cell reached means the maze is connected; together with 48 passages it is a
            // spanning tree.
            Assert.Equal(width * height, reached.Count);
        }
    }
}
