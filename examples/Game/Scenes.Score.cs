// The host's score objects: the highscore tables of the die and continue panels.
using UnityEngine;

namespace Game
{
    public static partial class Scenes
    {
        static void Scores(GameObject diePanel, GameObject continuePanel)
        {
        }
    }
}
