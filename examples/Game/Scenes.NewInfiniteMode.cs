// The host's "NewInfiniteMode" scene setup(s).
using UnityEngine;

namespace Game
{
    public static partial class Scenes
    {
        /* (LaneAssets) The lane mode's prefabs and Addressables keys */
        static void LaneAssets()
        {
        }

        static void NewInfiniteMode()
        {
            Gameplay();
        }

    }
}
