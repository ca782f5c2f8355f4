namespace DalraTix.Tiling
{
    /// <summary>
    /// A square tile whose sides carry colours; maze tiles use 1 for an open side and 0 for a wall.
    /// </summary>
    public interface ITile2D
    {
        int TopColor { get; }
        int RightColor { get; }
        int BottomColor { get; }
        int LeftColor { get; }
    }

    /// <summary>
    /// Width by Height tiles; Tile(i, j) is column i, row j, and its top faces row j + 1.
    /// </summary>
    public interface ITiling2D
    {
        int Width { get; }
        int Height { get; }
        ITile2D Tile(int i, int j);
    }

    public class Tile2D : ITile2D
    {
        public Tile2D(int top, int right, int bottom, int left)
        {
            TopColor = top;
            RightColor = right;
            BottomColor = bottom;
            LeftColor = left;
        }

        public int TopColor { get; }
        public int RightColor { get; }
        public int BottomColor { get; }
        public int LeftColor { get; }
    }
}
