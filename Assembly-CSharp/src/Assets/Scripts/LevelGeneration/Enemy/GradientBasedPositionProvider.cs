/*
 * Picks the heightmap cell with the flattest ground, scoring each cell by the squared differences
 * to its next neighbour along each axis.
 */
using System;
using UnityEngine;

class GradientBasedPositionProvider : EnemyPositionProvider
{

    public Tuple<int, int> EnemyPosition(int[,] heightmap)
    {
        int minGradientSum = int.MaxValue;
        Tuple<int, int> position = new Tuple<int, int>(0,0);

        for (int i = 0; i < heightmap.GetLength(1) - 1; i++)
        {
            for(int j = 0; j < heightmap.GetLength(0) - 1; j++)
            {
                int a = heightmap[j, i];
                int b = heightmap[j + 1, i] - a;
                int c = heightmap[j, i + 1] - a;

                int newGradient = (b * b) + (c * c);

                // <= lets later cells win ties. Example: a = 3 with neighbours 5 and 2 scores 2² +
                // (−1)² = 5. A map with fewer than two rows or columns returns (0, 0).
                if (newGradient <= minGradientSum)
                {
                    minGradientSum = newGradient;
                    position = new Tuple<int,int>(j, i);
                }
            }
        }

        return position;
    }

}
