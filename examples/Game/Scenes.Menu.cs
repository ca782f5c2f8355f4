// The host's "Menu" scene setup(s).
using UnityEngine;

namespace Game
{
    public static partial class Scenes
    {
        static void Intro()
        {
        }

        static void Menu()
        {
        }

        static void Loader()
        {
        }

        static void Credits()
        {
        }

    }
}
