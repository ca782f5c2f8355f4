// The host's "Challenge" scene setup(s).
using UnityEngine;

namespace Game
{
    public static partial class Scenes
    {
        static void Challenge(int level)
        {
            Gameplay("ChallengLevelCanvas");
            Playground();
        }

    }
}
