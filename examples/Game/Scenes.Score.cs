// The host's score objects: the highscore tables of the die and continue panels, and the "NetworkTest" scene.
using UnityEngine;

namespace Game
{
    public static partial class Scenes
    {
        /* (Scores) A HighscoreTable on a panel: the title, then 10 rows of rank, name and score */
        static void Scores(GameObject panel)
        {
            GameObject table = Make("Highscores", panel);
            Label("Title", table);
            for (int i = 1; i <= 10; i++)
            {
                GameObject row = Make("Row" + i, table);
                Label("Rank", row);
                Label("Name", row);
                Label("Score", row);
            }
            table.AddComponent<HighscoreTable>();
        }

        /* (Network) The leaderboard service check: NetworkTest reads the "Infinite" board and adds a score.
           Last in the build list; reached with MainMenu.PlayGame("NetworkTest") */
        static void Network()
        {
            Make("NetworkTest").AddComponent<NetworkTest>();
        }
    }
}
