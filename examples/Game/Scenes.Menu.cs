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

        /* (Loader) The loading screen: its slider and progress text */
        static void Loader()
        {
            global::Loader loader = Make("Loader").AddComponent<global::Loader>();
            loader.slider = Make("Slider", loader.gameObject).AddComponent<Slider>();
            loader.progress = Make("Progress", loader.gameObject).AddComponent<Text>();
        }

        static void Credits()
        {
        }

    }
}
