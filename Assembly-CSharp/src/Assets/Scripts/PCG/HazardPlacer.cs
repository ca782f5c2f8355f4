/*
 * Chooses a hazard area in a tile grid by sampling random rectangles and keeping the one that
 * covers the most zero cells, returned as (width, height, x, y).
 */
using System;

namespace Assets.Scripts.PCG
{
    class HazardPlacer
    {
        public static Tuple<int, int, int, int> HazardLocation(int[,] tile, System.Random rand, int count = 5)
        {
            Tuple<int, int, int, int> bestArea = new Tuple<int, int, int, int>(0, 0, 0, 0);
            int maxSpace = 0;
            for (int i = 0; i < count; i++)
            {
                // Width and height run 0 to 7, and x, y run up to 8 minus that size, so no index
                // read exceeds 7 and tile must be at least 8 by 8; width 3 gives x in 0..5.
                int width = rand.Next(0, 8);
                int height = rand.Next(0, 8);
                int x = rand.Next(9 - width);
                int y = rand.Next(9 - height);
                int totalSpace = 0;

                for (int w = x; w < (width + x); w++)
                {
                    for (int h = y; h < (height + y); h++)
                    {
                        if (tile[w, h] == 0)
                        {
                            totalSpace++;
                        }
                    }
                }

                // The comparison is strict, so ties keep the earlier rectangle, and if no sample
                // covers a zero cell the result stays (0,0,0,0).
                if (totalSpace > maxSpace)
                {
                    bestArea = new Tuple<int, int, int, int>( width, height, x, y );
                    maxSpace = totalSpace;
                }
            }

            return bestArea;
        }
    }
}
