/*
 * Runs the real LeaderboardService on a free loopback port and points the game at it through
 * LEADERBOARD_URL, then plays InfiniteMode to a death and a challenge level to its end, checking
 * the menu tables, the remote board and the local save. The challenge test picks a port but starts
 * no service, so requests fail and the table comes from local times. Both clear the variable in
 * finally so later tests see none.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LeaderboardServer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class ScoreTests
    {
        static int PointAtFreePort()
        {
            // Port 0 lets the system choose a free port; the listener is stopped at once so the
            // service can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("LEADERBOARD_URL", "http://127.0.0.1:" + port + "/");
            return port;
        }

        static TextMeshProUGUI Text(string path) => Play.Find(path).GetComponent<TextMeshProUGUI>();

        /// <summary>
        /// Names of rows 1 to 10 top-down, empty ones dropped, so only filled rows are listed.
        /// </summary>
        static string[] Rows(string panel) =>
            Enumerable.Range(1, 10).Select(i => Text(panel + "/Highscores/Row" + i + "/Name").text).Where(n => n != "").ToArray();

        [Fact]
        public async Task DeathInInfiniteModeSavesAndTheDieTableListsTheBoard()
        {
            LeaderboardService service = new LeaderboardService();
            service.Start(PointAtFreePort());
            try
            {
                await LeaderboardClient.AddScore("InfiniteMode", "Bob", 5);
                await LeaderboardClient.AddScore("InfiniteMode", "Ann", 40);
                await LeaderboardClient.AddScore("InfiniteMode", "Cid", 30);
                Play.Fresh("InfiniteMode");
                // Set after Fresh, which starts an empty data folder.
                PlayerPrefs.SetString("Username", "Ann");
                Assert.True(UnityHost.RunUntil(() => Play.Find("Canvas").activeSelf, 10));
                GameObject player = Play.Player;
                // A coin dropped onto the player gives 10 points, and the stomp below adds 50,
                // making 60.
                UnityEngine.Object.Instantiate(Game.Prefabs.coin, player.transform.position + Vector3.up, Quaternion.identity);
                Assert.True(UnityHost.RunUntil(() => Text("Canvas/UI/Score").text == "10", 1));
                UnityHost.Click(UnityEngine.Object.FindObjectOfType<EnemyController>().gameObject, "JumpedOn");   // a stomp with the kill powerup
                Assert.True(UnityHost.RunUntil(() => Text("Canvas/UI/Score").text == "60", 1));
                Assert.Matches(@"^0:\d\.\d\d$", Text("Canvas/UI/Time").text);
                // Before the death, the continue menu's table has not been filled.
                Assert.Equal("Loading Scores...", Text("ContinueMenu/Highscores/Title").text);

                int died = 0;
                HealthSystem.PlayerDied += () => died++;
                // The enemy placed 0.8 beside the dead player must not hurt it: exactly one death,
                // and health stays 0.
                UnityEngine.Object.Instantiate(Game.Prefabs.enemy, player.transform.position + new Vector3(0.8f, 0, 0), Quaternion.identity);
                UnityHost.Click(player, "SetZeroHealth");
                Assert.True(UnityHost.RunUntil(() => Text("DieMenu/Highscores/Title").text == "Leaderboard", 5));
                Assert.Equal((1, 0), (died, HealthSystem.health));   // the enemy beside the dead player hurts no more
                Assert.True(Play.Find("Canvas/Die/DieMenu").activeInHierarchy && Time.timeScale == 0);
                // Ann's 60 tops the board above Cid 30 and Bob 5; her row is drawn in yellow, the
                // others not.
                Assert.Equal(new[] { "Ann", "Cid", "Bob" }, Rows("Canvas/Die/DieMenu"));
                Assert.Equal(new[] { "1", "60", Color.yellow.ToString() },
                    new[] { Text("DieMenu/Highscores/Row1/Rank").text, Text("DieMenu/Highscores/Row1/Score").text, Text("DieMenu/Highscores/Row1/Name").color.ToString() });
                Assert.NotEqual(Color.yellow, Text("DieMenu/Highscores/Row2/Name").color);
                Assert.Contains(new LeaderboardEntry("Ann", 60), await LeaderboardClient.GetScores("InfiniteMode"));
                // The local save keeps the same 60 under the level and name.
                Assert.Equal(60, LeaderboardSystem.LoadLocal()["InfiniteMode"]["Ann"]);

                SceneManager.LoadScene("NetworkTest");
                // NetworkTest works on the "Infinite" board, not "InfiniteMode"; the loop polls
                // the service until an entry appears, which must be the single sample entry.
                UnityHost.RunUntil(() => Task.Run(() => LeaderboardClient.GetScores("Infinite")).Result.Count > 0, 5);
                Assert.Contains("System.Collections.Generic.List`1[LeaderboardEntry]", Play.Log);
                Assert.Equal(new[] { new LeaderboardEntry("Sample Player", 7) }, await LeaderboardClient.GetScores("Infinite"));
            }
            finally
            {
                service.Stop();
                Environment.SetEnvironmentVariable("LEADERBOARD_URL", null);
            }
        }

        [Fact]
        public void ChallengeEndWithTheServiceDownListsLocalTimesLowestFirst()
        {
            PointAtFreePort();
            try
            {
                Play.Fresh("Challenge Level 1");
                PlayerPrefs.SetString("Username", "Ann");
                // The ScoreSystem's own comparer orders the local saves the way the game does;
                // lowest times first puts Ann (100 to 1000) ahead of Cid 2500 and Bob 3000.
                var order = UnityEngine.Object.FindObjectOfType<ScoreSystem>().GetComparer();
                LeaderboardSystem.SaveLocal("Challenge Level 1", "Bob", 3000, order);
                LeaderboardSystem.SaveLocal("Challenge Level 1", "Cid", 2500, order);
                UnityHost.SetAxis("Vertical", 1);

                Assert.True(UnityHost.RunUntil(() => Text("ContinueMenu/Highscores/Title").text == "Leaderboard", 5));
                Assert.Equal(new[] { "Ann", "Cid", "Bob" }, Rows("InGameMenu/ContinueMenu"));
                Assert.True(Play.Find("InGameMenu/ContinueMenu").activeSelf);
                Assert.InRange(int.Parse(Text("ContinueMenu/Highscores/Row1/Score").text), 100, 1000);
                // With no service on the port, the failed request is logged and the game falls
                // back to the local table.
                Assert.Contains(Play.Log, line => line.StartsWith("Error: System.Net.Http.HttpRequestException"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LEADERBOARD_URL", null);
            }
        }
    }
}
