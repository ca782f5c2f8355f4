// The host's playground: an area of the challenge levels with what the player's mechanics meet.
using UnityEngine;

namespace Game
{
    public static partial class Scenes
    {
        static void Playground()
        {
        }
    }
}
