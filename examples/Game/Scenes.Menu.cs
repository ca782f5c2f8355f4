// The host's "Menu" scene setup(s).
using UnityEngine;
using UnityEngine.UI;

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
            Loader loader = Make("Loader").AddComponent<Loader>();
            loader.slider = Make("Slider", loader.gameObject).AddComponent<Slider>();
            loader.progress = Make("Progress", loader.gameObject).AddComponent<Text>();
        }

        static void Credits()
        {
        }

    }
}
