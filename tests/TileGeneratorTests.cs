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

            var (placerWidth, placerDepth, placerX, placerZ) = HazardPlacer.HazardLocation(generator.layout, new System.Random(5));
            Assert.Equal((placerX, placerZ, placerWidth, placerDepth), (x, z, width, depth));
            Assert.True(x >= 0 && z >= 0 && x + width <= 10 && z + depth <= 10 && width > 0 && depth > 0);
        }
    }
}
