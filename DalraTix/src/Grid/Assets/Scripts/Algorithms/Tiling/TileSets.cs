using System.Collections.Generic;

namespace DalraTix.Tiling.TileSets
{
    public interface ITileSet
    {
        IReadOnlyList<ITile2D> Tiles { get; }
    }

    /// <summary>
    /// The 16 abstract maze tiles, one for each combination of open (1) and walled (0) sides:
    /// tile k has Top = bit 0, Right = bit 1, Bottom = bit 2 and Left = bit 3 of k.
    /// </summary>
    public class AbstractMazeTileSet : ITileSet
    {
        private List<ITile2D> tiles = new List<ITile2D>(16);

        public AbstractMazeTileSet()
        {
            for (int k = 0; k < 16; k++)
                tiles.Add(new Tile2D(k & 1, (k >> 1) & 1, (k >> 2) & 1, (k >> 3) & 1));
        }

        public IReadOnlyList<ITile2D> Tiles => tiles;
    }
}
