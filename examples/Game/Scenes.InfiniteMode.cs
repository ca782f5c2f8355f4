// The host's "InfiniteMode" scene setup(s).
using UnityEngine;

namespace Game
{
    public static partial class Scenes
    {
        /* (MazeAssets) The maze mode's prefabs and Addressables keys */
        static void MazeAssets()
        {
        }

        static void InfiniteMode()
        {
            Gameplay();
        }

    }
}
