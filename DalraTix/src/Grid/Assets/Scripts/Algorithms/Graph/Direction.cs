/*
 * Defines the four compass directions as bit flags so a set of grid edges fits in one value. Also
 * provides helpers that reverse a single direction and infer the step between two row-major node
 * indices.
 */
namespace DalraTix.Collections.Graph
{
    [System.Flags]
    public enum Direction
    {
        None = 0x0,
        W = 0x1 << 3,
        N = 0x1 << 2,
        E = 0x1 << 1,
        S = 0x1,
        /// <summary>
        /// The upper-case names alias the single-letter values, so NORTH equals N; SELF and
        /// Undefined sit on bits outside ALL, which is 15.
        /// </summary>
        NONE = None,
        NORTH = N,
        EAST = E,
        SOUTH = S,
        WEST = W,
        SELF = 0x1 << 5,
        ALL = N | E | S | W,
        Undefined = 0x1 << 4
    }

    public delegate T GetGridLabel<T>(int i, int j);
    public delegate T GetEdgeLabel<T>(int i, int j, Direction dir);

    public static class DirectionExtensions
    {
        public static Direction Reverse(Direction direction)
        {
            switch (direction)
            {
                case Direction.W:
                    return Direction.E;
                case Direction.N:
                    return Direction.S;
                case Direction.E:
                    return Direction.W;
                case Direction.S:
                    return Direction.N;
                // None, ALL and any other combination of flags fall through to None.
                default:
                    return Direction.None;
            }
        }

        /// <summary>
        /// East is tested before north, so with width 1 an index step of +1 reports E rather than
        /// N.
        /// </summary>
        public static Direction GetEdgeDirection(int i, int j, int width)
        {
            // East
            if (i + 1 == j)
                return Direction.E;
            // West
            if (i - 1 == j)
                return Direction.W;
            // North
            if (i + width == j)
                return Direction.N;
            // South;
            if (i - width == j)
                return Direction.S;
            return Direction.None;
        }
    }
}
