using System;
using Assets.Scripts.PCG;
using TileGeneratorSubSystem;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TileGeneratorTests
    {
        [Fact]
        public void HazardAreaComesInLevelBuildersOrderInsideTheTile()
        {
            UnityHost.Reset();
            TileGenerator generator = new TileGenerator(10, 10, 5);
            // without platforms CreateTile draws no random numbers: HazardPlacer gets the seed's first draws
            generator.CreateTile("TileAll", 0, false);
            var (x, z, width, depth) = generator.GetHazardPosition();

            // Same seed 5 as the generator, so the placer sees the same draws. It returns width
            // and depth first, hence the reordering below.
            var (placerWidth, placerDepth, placerX, placerZ) = HazardPlacer.HazardLocation(generator.layout, new System.Random(5));
            Assert.Equal((placerX, placerZ, placerWidth, placerDepth), (x, z, width, depth));
            // The area must have a positive size and lie wholly inside the 10 by 10 tile.
            Assert.True(x >= 0 && z >= 0 && x + width <= 10 && z + depth <= 10 && width > 0 && depth > 0);
        }

        [Fact]
        public void EnemyWaypointIsTheFlattestSpotNotTheLowest()
        {
            // (0, 0) stands level with its +x and +z neighbours, high up; (1, 1) is low, a step below its neighbours
            int[,] heights = { { 5, 5, 5 }, { 5, 0, 1 }, { 5, 1, 0 } };
            // The level spot (0, 0) wins over the lowest cell (1, 1).
            Assert.Equal(new Tuple<int, int>(0, 0), new GradientBasedPositionProvider().EnemyPosition(heights));
        }
    }
}
