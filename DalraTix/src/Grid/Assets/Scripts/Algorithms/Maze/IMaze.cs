using DalraTix.Collections.Graph;

namespace DalraTix.Collections.Maze
{
    /// <summary>
    /// The cells of a maze and their open sides, whatever its labels (i is the column, j the row).
    /// </summary>
    public interface IMaze
    {
        /// <summary>
        /// Sides combine as flags and are tested with &amp;: N | E | SELF is 38.
        /// </summary>
        int Width { get; }
        int Height { get; }

        /// <summary>
        /// The open sides of cell (i, j), plus SELF.
        /// </summary>
        Direction GetDirection(int i, int j);
    }
}
