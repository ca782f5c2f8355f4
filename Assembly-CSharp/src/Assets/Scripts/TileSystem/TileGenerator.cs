using Assets.Scripts.PCG;
using System;
using System.Collections.Generic;
using UnityEngine;

/* (TileGenerator) Lays out one maze tile and builds it from the pieces of a theme.
 * Layout: a width x height int grid, tile[x, z]: -1 wall, 0 free floor, >0 the height of a raised platform.
 * The border is wall except a 4-cell opening in the middle of each open side. Sides: Top (+z, NORTH),
 * Right (+x, EAST), Bottom (-z, SOUTH), Left (-x, WEST). At rotation 0 TileDeadEnd opens Right, TileLine Right
 * and Left, TileTurn Top and Left, TileTurnT Top, Right and Bottom, TileAll all four; TileBlank opens none and is
 * all wall (a cell the maze sealed off). Each 90 degrees turns the openings one side clockwise seen from above
 * (Top -> Right -> Bottom -> Left), as Unity's Rotate(0, 90, 0) does.
 * Pieces: the theme's Addressables label ("TileTheme1".."TileTheme3") holds prefabs told apart by name:
 * "Wall", "Floor" and "Platform". Each cell gets one piece at local (x - 4.5, h, z - 4.5), h the cell's height
 * (0 for walls and floor); a platform piece has its top at its pivot and is stretched in y by h to reach the floor.
 */
namespace TileGeneratorSubSystem
{
    public class TileGenerator
    {
        public AssetGenerator assetGen;
        public int[,] layout;

        // Open sides (Top, Right, Bottom, Left) of each tile type at rotation 0
        private static readonly Dictionary<string, bool[]> openSides = new Dictionary<string, bool[]>
        {
            { "TileBlank", new bool[] { false, false, false, false } },
            { "TileDeadEnd", new bool[] { false, true, false, false } },
            { "TileLine", new bool[] { false, true, false, true } },
            { "TileTurn", new bool[] { true, false, false, true } },
            { "TileTurnT", new bool[] { true, true, true, false } },
            { "TileAll", new bool[] { true, true, true, true } },
        };

        private int width;
        private int height;
        private System.Random rand;
        private EnemyPositionProvider enemyPositionProvider = new GradientBasedPositionProvider();

        public TileGenerator(int width, int height, int seed)
        {
            this.width = width;
            this.height = height;
            // Seed -1 means an unseeded Random. Any other seed repeats the same platforms,
            // powerups and hazards.
            rand = seed == -1 ? new System.Random() : new System.Random(seed);
        }

        /* (SetTileTheme) Starts loading the pieces of a theme; assetGen.ThemeLoadDone tells when they are there */
        public void SetTileTheme(string theme)
        {
            assetGen = new AssetGenerator(theme);
        }

        /* (CreateTile) Lays out a tile of the type and rotation, and builds it from the theme's pieces (none before a theme loaded) */
        public GameObject CreateTile(string type, int rotation, bool platform)
        {
            layout = LayOut(type, rotation, platform);

            GameObject tile = new GameObject("tile");
            for (int x = 0; x < width; x++)
            {
                for (int z = 0; z < height; z++)
                {
                    int h = layout[x, z];
                    // With no theme, or while it is still loading, piece is null and the cell is
                    // skipped. The tile object can then be empty.
                    GameObject piece = assetGen?.GetPiece(h < 0 ? "Wall" : h == 0 ? "Floor" : "Platform");
                    if (piece == null)
                    {
                        continue;
                    }

                    GameObject cell = UnityEngine.Object.Instantiate(piece, tile.transform);
                    // Centres the grid on the tile's origin. For width 10, x runs 0..9 and maps to
                    // -4.5..4.5. Walls sit at height 0.
                    cell.transform.localPosition = new Vector3(x - (width - 1) / 2f, Math.Max(h, 0), z - (height - 1) / 2f);
                    if (h > 0)
                    {
                        Vector3 scale = cell.transform.localScale;
                        // Scaling y by h stretches the platform down from its top, as the header
                        // describes.
                        scale.y *= h;
                        cell.transform.localScale = scale;
                    }
                }
            }
            return tile;
        }

        private int[,] LayOut(string type, int rotation, bool platform)
        {
            bool[] open = new bool[4];
            for (int side = 0; side < 4; side++)
            {
                // Each 90 degrees moves a side one index on, clockwise. For example, TileDeadEnd's
                // Right (1) becomes Bottom (2) at 90 and Left (3) at 180. rotation must be
                // non-negative. A value that is not a multiple of 90 is truncated to one.
                open[(side + rotation / 90) % 4] = openSides[type][side];
            }

            int[,] tile = new int[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int z = 0; z < height; z++)
                {
                    bool border = x == 0 || z == 0 || x == width - 1 || z == height - 1;
                    // TileBlank is all wall. All its sides are closed, so no opening is cut below.
                    tile[x, z] = border || type == "TileBlank" ? -1 : 0;
                }
            }

            // k from -2 to 1 opens the 4 cells width/2 - 2 .. width/2 + 1. For width 10 these are
            // cells 3..6.
            for (int k = -2; k < 2; k++)
            {
                if (open[0]) tile[width / 2 + k, height - 1] = 0;
                if (open[1]) tile[width - 1, height / 2 + k] = 0;
                if (open[2]) tile[width / 2 + k, 0] = 0;
                if (open[3]) tile[0, height / 2 + k] = 0;
            }

            if (platform)
            {
                PlacePlatforms(tile);
            }
            return tile;
        }

        // A 2x2 platform of height 1 or 2 in each corner at random, clear of the paths through the middle
        private void PlacePlatforms(int[,] tile)
        {
            // The corners start at 1 and width - 3, so each 2x2 block stays inside the border. For
            // width 10 they cover 1..2 and 7..8, clear of the opening cells 3..6.
            foreach (int x0 in new int[] { 1, width - 3 })
            {
                foreach (int z0 in new int[] { 1, height - 3 })
                {
                    if (rand.NextDouble() < 0.5)
                    {
                        // Gives a height of 1 or 2.
                        int h = rand.Next(1, 3);
                        for (int x = x0; x < x0 + 2; x++)
                        {
                            for (int z = z0; z < z0 + 2; z++)
                            {
                                // Only free cells are raised, so walls stay walls.
                                if (tile[x, z] == 0)
                                {
                                    tile[x, z] = h;
                                }
                            }
                        }
                    }
                }
            }
        }

        /* (GetEnemyWaypoint) (x, height, z) of the last layout's enemy cell */
        public Tuple<int, int, int> GetEnemyWaypoint()
        {
            // Uses the layout of the last CreateTile, so CreateTile must run first.
            Tuple<int, int> position = enemyPositionProvider.EnemyPosition(layout);
            return Cell(position.Item1, position.Item2);
        }

        /* (GetPowerupPosition) (x, height, z) of a free (not wall) cell of the last layout */
        public Tuple<int, int, int> GetPowerupPosition()
        {
            List<Tuple<int, int, int>> free = new List<Tuple<int, int, int>>();
            for (int x = 0; x < width; x++)
            {
                for (int z = 0; z < height; z++)
                {
                    if (layout[x, z] >= 0)
                    {
                        // Platform cells count as free and report their height. Every free cell is
                        // equally likely.
                        free.Add(Cell(x, z));
                    }
                }
            }
            return free[rand.Next(free.Count)];
        }

        /* (GetCoinPositions) A line of coins from the middle of the tile to each opening of the last layout */
        public List<Tuple<int, int, int>> GetCoinPositions()
        {
            List<Tuple<int, int, int>> coins = new List<Tuple<int, int, int>>();
            int cx = width / 2;
            int cz = height / 2;
            // Column cx gets coins from z = 1 to height - 2. The upper half needs the Top opening
            // and the lower half the Bottom one. The centre cell needs any opening. An opening is
            // detected by its middle border cell being floor. For a 10 x 10 tile with Top open,
            // coins go at z 5..8.
            for (int z = 1; z < height - 1; z++)
            {
                // layout[cx, height - 1] is inside the 4-cell opening (cx - 2 .. cx + 1), so it is
                // floor exactly when that side is open.
                if ((z >= cz && layout[cx, height - 1] >= 0) || (z < cz && layout[cx, 0] >= 0)
                    || (z == cz && (layout[cx, 0] >= 0 || layout[width - 1, cz] >= 0 || layout[0, cz] >= 0)))
                {
                    coins.Add(Cell(cx, z));
                }
            }
            // The row skips x == cx because the column loop already placed the centre coin.
            for (int x = 1; x < width - 1; x++)
            {
                if ((x > cx && layout[width - 1, cz] >= 0) || (x < cx && layout[0, cz] >= 0))
                {
                    coins.Add(Cell(x, cz));
                }
            }
            return coins;
        }

        /* (GetHazardPosition) (x, z, width, depth) of the last layout's hazard area; HazardPlacer gives (width, depth, x, z) */
        public Tuple<int, int, int, int> GetHazardPosition()
        {
            // HazardPlacer only looks at indices 0..7 and counts only 0 cells. Platforms and wall
            // cells in its rectangle are not counted as free.
            Tuple<int, int, int, int> area = HazardPlacer.HazardLocation(layout, rand);
            // Reorders (width, depth, x, z) into (x, z, width, depth).
            return new Tuple<int, int, int, int>(area.Item3, area.Item4, area.Item1, area.Item2);
        }

        private Tuple<int, int, int> Cell(int x, int z)
        {
            // Walls report height 0, the same as floor.
            return new Tuple<int, int, int>(x, Math.Max(layout[x, z], 0), z);
        }
    }
}
