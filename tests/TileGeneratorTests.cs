using System;
using Assets.Scripts.PCG;
using TileGeneratorSubSystem;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TileGeneratorTests
    {
        // index = Top + 2 Right + 4 Bottom + 8 Left, as LevelBuilder reads a maze tile
        [Theory]
        [InlineData("TileDeadEnd", 0, 2)]
        [InlineData("TileDeadEnd", 90, 4)]
        [InlineData("TileDeadEnd", 180, 8)]
        [InlineData("TileDeadEnd", 270, 1)]
        [InlineData("TileLine", 90, 5)]
        [InlineData("TileTurn", 0, 9)]
        [InlineData("TileTurn", 90, 3)]
        [InlineData("TileTurnT", 270, 11)]
        [InlineData("TileAll", 0, 15)]
        [InlineData("TileBlank", 0, 0)]
        public void LayoutOpensTheSidesOfTypeAndRotation(string type, int rotation, int index)
        {
            UnityHost.Reset();
            TileGenerator generator = new TileGenerator(10, 10, 3);
            generator.CreateTile(type, rotation, true);
            int[,] t = generator.layout;

            int open = (t[5, 9] >= 0 ? 1 : 0) + (t[9, 5] >= 0 ? 2 : 0) + (t[5, 0] >= 0 ? 4 : 0) + (t[0, 5] >= 0 ? 8 : 0);
            Assert.Equal(index, open);
            Assert.Equal(-1, t[0, 0]);
            Assert.Equal(type == "TileBlank" ? -1 : 0, t[4, 4]);
        }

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
