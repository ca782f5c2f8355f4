/*
 * Contract for choosing an enemy position from an integer heightmap, returned as an int pair.
 */
using System;

interface EnemyPositionProvider
{
    public Tuple<int, int> EnemyPosition(int[,] heightmap);
}
