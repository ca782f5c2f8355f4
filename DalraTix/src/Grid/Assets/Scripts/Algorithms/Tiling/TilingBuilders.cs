/*
 * Turns a maze into a tiling. MazeWrapperTilingBuilder visits the cells in the order its
 * TilingEnumerator gives and reads each cell's open sides from the IMaze. For each cell it asks
 * its TileSelector for a tile whose four colours match those sides. TileSelector and
 * TilingEnumerator must be set before UpdateTiling runs, and GetTiling returns null until
 * UpdateTiling has run. RandomTileSelector picks among the fitting tiles at random and throws when
 * none fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalraTix.Collections.Graph;
using DalraTix.Collections.Maze;
using DalraTix.Tiling.TileSets;

namespace DalraTix.Tiling.TilingBuilders
{
    /// <summary>
    /// Picks the tile for one cell among the tiles of a set that fit it.
    /// </summary>
    public interface ITileSelector
    {
        ITile2D SelectTile(ITileSet tileSet, Predicate<ITile2D> fits);
    }

    public class RandomTileSelector : ITileSelector
    {
        private Random random = new Random();

        public ITile2D SelectTile(ITileSet tileSet, Predicate<ITile2D> fits)
        {
            // With AbstractMazeTileSet exactly one tile matches each open/closed pattern, so the
            // pick is fixed. The throw comes only from a set that lacks the pattern.
            List<ITile2D> candidates = tileSet.Tiles.Where(tile => fits(tile)).ToList();
            if (candidates.Count == 0)
                throw new InvalidOperationException("No tile of the set fits the cell.");
            return candidates[random.Next(candidates.Count)];
        }
    }

    /// <summary>
    /// The order in which a tiling builder visits the cells.
    /// </summary>
    public interface ITilingEnumerator
    {
        IEnumerable<(int i, int j)> Cells(int width, int height);
    }

    public class SequentialTilingEnumerator : ITilingEnumerator
    {
        public IEnumerable<(int i, int j)> Cells(int width, int height)
        {
            // Goes row by row from j = 0, with column i changing fastest: for a 3x2 grid the order
            // is (0,0), (1,0), (2,0), (0,1), and so on.
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    yield return (i, j);
        }
    }

    /// <summary>
    /// Tiles a maze: each cell gets a tile whose colours are the cell's openings
    /// (Top NORTH, Right EAST, Bottom SOUTH, Left WEST; 1 open, 0 walled).
    /// </summary>
    public class MazeWrapperTilingBuilder
    {
        private IMaze maze;
        private ArrayTiling tiling;

        public MazeWrapperTilingBuilder(IMaze maze)
        {
            this.maze = maze;
        }

        public ITileSelector TileSelector { get; set; }
        public ITilingEnumerator TilingEnumerator { get; set; }

        public void UpdateTiling(ITileSet tileSet)
        {
            // Each call builds a new array, so a tiling already returned by GetTiling keeps its
            // tiles.
            tiling = new ArrayTiling(maze.Width, maze.Height);
            foreach (var (i, j) in TilingEnumerator.Cells(maze.Width, maze.Height))
            {
                Direction open = maze.GetDirection(i, j);
                tiling.tiles[i, j] = TileSelector.SelectTile(tileSet, tile =>
                    tile.TopColor == Color(open, Direction.NORTH) && tile.RightColor == Color(open, Direction.EAST)
                    && tile.BottomColor == Color(open, Direction.SOUTH) && tile.LeftColor == Color(open, Direction.WEST));
            }
        }

        public ITiling2D GetTiling()
        {
            return tiling;
        }

        /// <summary>
        /// Example: open = NORTH | EAST gives 1 for NORTH and EAST and 0 for SOUTH and WEST. In
        /// AbstractMazeTileSet this matches tile 3 (Top and Right open).
        /// </summary>
        private static int Color(Direction open, Direction side)
        {
            return (open & side) != 0 ? 1 : 0;
        }

        private class ArrayTiling : ITiling2D
        {
            public ITile2D[,] tiles;

            public ArrayTiling(int width, int height)
            {
                tiles = new ITile2D[width, height];
            }

            /// <summary>
            /// Dimension 0 is i and dimension 1 is j, matching the indexing tiles[i, j].
            /// </summary>
            public int Width => tiles.GetLength(0);
            public int Height => tiles.GetLength(1);
            public ITile2D Tile(int i, int j) => tiles[i, j];
        }
    }
}
