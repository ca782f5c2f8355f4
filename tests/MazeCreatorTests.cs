using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using DalraTix.Collections.Graph;
using DalraTix.Collections.Maze;
using DalraTix.Tiling;
using Xunit;

namespace Tests
{
    // The maze the maze mode builds, as LevelBuilder asks for it.
    public class MazeCreatorTests
    {
        /// <summary>
        /// This gives 1 when the side is open and 0 when it is closed, the same as the tile
        /// colours.
        /// </summary>
        private static int Color(Direction open, Direction side) => open.HasFlag(side) ? 1 : 0;

        [Fact]
        public void CreateMazeTilesEachCellByItsOpenings()
        {
            MazeCreator creator = new MazeCreator();
            // another size with every dead end carved, then as LevelBuilder asks
            foreach (var (width, height, carved) in new[] { (6, 4, 1.0), (5, 5, 0.15) })
            {
                ITiling2D tiling = creator.CreateMaze(width, height, carved, 20);

                Assert.Equal((width, height), (tiling.Width, tiling.Height));
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        Direction open = creator.maze.GetDirection(i, j);
                        ITile2D tile = tiling.Tile(i, j);
                        // The tile colours Top, Right, Bottom, Left follow the cell's north, east,
                        // south and west openings.
                        Assert.Equal((Color(open, Direction.NORTH), Color(open, Direction.EAST), Color(open, Direction.SOUTH), Color(open, Direction.WEST)),
                            (tile.TopColor, tile.RightColor, tile.BottomColor, tile.LeftColor));
                    }
                }
            }

            // A pattern is a run of three linked cells, or nothing
            var pattern = creator.GetPattern(2, 2);
            // This uses the creator's last maze, the 5 x 5 one, so every cell of the pattern must
            // lie within 0..4.
            Assert.Contains(pattern.Count, new[] { 0, 3 });
            Assert.All(pattern, cell => Assert.True(cell.Item1 >= 0 && cell.Item1 < 5 && cell.Item2 >= 0 && cell.Item2 < 5));

            // Dead ends, as (row, col), of a tree maze (GetDeadEnds walks from (0, 0) and never ends on a maze with
            // loops, which carving can make): every cell but the start with a single opening
            var builder = new MazeBuilderBinaryTree<int, int>(5, 5, MazeBuilderUtility<int, int>.DummyNodeValues, MazeBuilderUtility<int, int>.DummyEdgeValues);
            builder.RandomGenerator = new System.Random(4);
            builder.CreateMaze();
            Maze<int, int> tree = builder.GetMaze();
            // The dead end's y pairs with the first GetDirection index and its x with the second.
            var ends = creator.GetDeadEnds(tree, 0, 0).Select(end => ((int)end.y, (int)end.x)).ToList();
            var expected = new List<(int, int)>();
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    Direction open = tree.GetDirection(i, j);
                    // The start is left out even when it has a single opening.
                    if ((i, j) != (0, 0) && Color(open, Direction.NORTH) + Color(open, Direction.EAST) + Color(open, Direction.SOUTH) + Color(open, Direction.WEST) == 1)
                    {
                        expected.Add((i, j));
                    }
                }
            }
            // This keeps the comparison from passing on two empty lists.
            Assert.NotEmpty(ends);
            Assert.Equal(expected.OrderBy(c => c), ends.OrderBy(c => c));
        }
    }
}
