// The player's mechanics and the scenery behaviours, in the playground of "Challenge Level 1" (x 40..80).
using System.Linq;
using Game;
using Powerups;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test begins with Spawn, which goes through Play.Fresh, so static fields, the loaded
    /// scene and the data folder start over; the static event handlers a test adds (PlayerDied,
    /// PowerupCollected, CollectibleCollected) are cleared again by the next Spawn.
    /// </summary>
    public class PlayerTests
    {
        // The selected character placed at a playground spot (as ChallengeLevelManagement places it) instead of the level's; its view settles in a frame
        static GameObject Spawn(float x, float y, float z)
        {
            Play.Fresh("Challenge Level 1");
            // One more step after the load lets the new scene's scripts run once, so the level's
            // own character exists before the loop below removes it.
            UnityHost.Step();
            // Every mover is removed so only the character spawned here answers the input axes;
            // DestroyImmediate takes them out now rather than at the end of the frame.
            foreach (player_1_move_input other in Object.FindObjectsOfType<player_1_move_input>())
            {
                Object.DestroyImmediate(other.gameObject);
            }
            GameObject player = Object.Instantiate(Prefabs.characters[0], new Vector3(x, y, z), Quaternion.identity);
            // Links the scene's die menu to the new character; the death test expects this menu to
            // be active after a lethal hit.
            player.GetComponent<HealthSystem>().loseObject = Play.Find("ChallengLevelCanvas/Die/DieMenu");
            Play.Command("wait 0.04");
            return player;
        }

        /// <summary>
        /// Moving through CharacterController.Move, not by setting the position, sweeps the capsule
        /// along the way, so the character stops at colliders in its path as if it had walked
        /// there.
        /// </summary>
        static void Go(GameObject player, float x, float y, float z) =>
            player.GetComponent<CharacterController>().Move(new Vector3(x, y, z) - player.transform.position);

        /// <summary>
        /// True only while that clip is still sounding, so each check comes soon after the action
        /// that should start it.
        /// </summary>
        static bool Playing(string sound) => Object.FindObjectOfType<AudioManager>().Get(sound).source.isPlaying;

        /// <summary>
        /// The label reads "X n", with n matching HealthSystem.health in the checks below.
        /// </summary>
        static string HealthText => Play.Find("ChallengLevelCanvas/UI/Health").GetComponent<TextMeshProUGUI>().text;

        static bool Grounded(GameObject player) => player.GetComponent<CharacterController>().isGrounded;

        [Fact]
        public void MovesWithTheCameraJumpsFallsAndWallJumpsWithItsPowerup()
        {
            GameObject player = Spawn(50, 0.1f, 12);
            player_1_move_input mover = player.GetComponent<player_1_move_input>();
            // Half a second of forward input from z 12 must end between 13.1 and 13.6, about 2.2
            // to 3.2 units per second.
            Play.Command("hold Vertical=1 0.5");
            Assert.True(Playing("Run"));
            Assert.InRange(player.transform.position.z, 13.1f, 13.6f);
            // The 0.1 s wait after the release lets the run sound stop; x goes from 50 to between
            // 48.4 and 48.8.
            Play.Command("hold Horizontal=-1 0.5", "wait 0.1");
            Assert.False(Playing("Run"));
            Assert.InRange(player.transform.position.x, 48.4f, 48.8f);

            Play.Command("press Jump", "wait 0.3");
            Assert.True(Playing("Jump"));
            Assert.True(player.transform.position.y > 1);
            float rising = mover.v_move_vector.y;
            // With no double jump in effect, a second press in the air gives no lift: the vertical
            // speed only keeps dropping (DoubleJumpLastsItsTimer checks the opposite).
            Play.Command("press Jump");
            Assert.True(mover.v_move_vector.y < rising);
            Assert.True(UnityHost.RunUntil(() => Grounded(player), 2));
            // The landing puts it back at the spawn height of 0.1, to three decimals.
            Assert.Equal(0.1f, player.transform.position.y, 3);

            // Two walks end at (50, 17), short of the wall the character later clings to at z
            // 19.1.
            Go(player, 48, 0.1f, 4);
            Play.Command("wait 0.1");
            Go(player, 50, 0.1f, 17);
            Play.Command("wait 0.1");
            // Forward input held during the jump carries the character into the wall until the
            // static on_wall flag turns on.
            UnityHost.SetAxis("Vertical", 1);
            Play.Command("press Jump");
            Assert.True(UnityHost.RunUntil(() => player_1_move_input.on_wall, 2));
            UnityHost.SetAxis("Vertical", 0);
            // With forward input released, it still clings 0.2 s later: z is pinned at 19.1, it is
            // above 0.5 and not grounded.
            Play.Command("wait 0.2");
            Vector3 stuck = player.transform.position;
            Assert.Equal(19.1f, stuck.z, 3);
            Assert.True(stuck.y > 0.5f && !Grounded(player));
            // A jump off the wall pushes it back by more than half a unit and higher than where it
            // clung.
            Play.Command("press Jump", "wait 0.2");
            Assert.True(player.transform.position.z < stuck.z - 0.5f && player.transform.position.y > stuck.y);
        }

        [Fact]
        public void EnemyContactHurtsOnceAWhileAndLethalThingsKill()
        {
            GameObject player = Spawn(63.5f, 0.1f, 7);
            UnityHost.SetAxis("Vertical", 1);
            // A fresh game has health 4 (the "X 4" below), so the first touch of the enemy at
            // (63.5, 7) brings it to 3 and knocks the character back below z 9.
            Assert.True(UnityHost.RunUntil(() => HealthSystem.health == 3, 2));
            Assert.Equal("X 3", HealthText);
            Assert.True(Playing("HurtMale"));
            Assert.True(player.transform.position.z < 9.0f);
            float hit = Time.time;
            // Forward input stays on, so contact goes on; the next loss must come 1 to 1.3 s after
            // the first.
            Assert.True(UnityHost.RunUntil(() => HealthSystem.health == 2, 3));
            Assert.InRange(Time.time - hit, 1f, 1.3f);

            foreach (float x in new[] { 70f, 76f })
            {
                // Each lethal spot gets its own fresh game. Fresh restores static fields, so the
                // PlayerDied handler added in the previous pass is gone and died counts only this
                // pass's death.
                player = Spawn(x, 0.1f, 0.5f);
                int died = 0;
                HealthSystem.PlayerDied += () => died++;
                UnityHost.SetAxis("Vertical", 1);
                Assert.True(UnityHost.RunUntil(() => died == 1, 2));
                Assert.True(Playing("DieMale"));
                Assert.Equal(new Vector3(x, 0.1f, 0.5f), player.transform.position);
                // A lethal hit fires PlayerDied without lowering health, which still reads 4.
                Assert.Equal("X 4", HealthText);
                Assert.True(Play.Find("ChallengLevelCanvas/Die/DieMenu").activeSelf);
            }
        }

        [Fact]
        public void WithTheKillPowerupLandingOnAnEnemyKillsItButSideContactStillHurts()
        {
            GameObject player = Spawn(44, 0.1f, 4);
            // The enemy is looked up before the player moves, so the null check later is on this
            // very object; Unity's == on a destroyed object returns true.
            GameObject enemy = Object.FindObjectOfType<EnemyController>().gameObject;
            Go(player, 63.5f, 0.1f, 7);
            UnityHost.SetAxis("Vertical", 1);
            // Side contact first costs one health (4 to 3); the 1.1 s wait outlasts the gap
            // between hits seen in the previous test, so a hurt would be possible again when
            // landing.
            Assert.True(UnityHost.RunUntil(() => HealthSystem.health == 3, 2));
            UnityHost.SetAxis("Vertical", 0);
            Play.Command("wait 1.1");
            Go(player, 64, 0.1f, 7.7f);
            // From (64, 7.7), beside the enemy, a jump with forward input held brings the
            // character down on it; health staying 3 shows the stomp did not hurt.
            Play.Command("wait 0.1", "press Jump", "hold Vertical=1 0.7");
            Assert.True(UnityHost.RunUntil(() => enemy == null, 1));
            Assert.True(Playing("DieEnemy"));
            Assert.Equal(3, HealthSystem.health);
        }

        [Fact]
        public void HazardsChangeMovementUntilThePlayerStepsOff()
        {
            GameObject player = Spawn(58, 0.1f, 26.5f);
            Play.Command("hold Vertical=-1 0.1");
            // Distance covered in 0.1 s on the slowing hazard at x 58.
            float slow = 26.5f - player.transform.position.z;
            Play.Command("hold Vertical=-1 1", "wait 0.2");
            float z = player.transform.position.z;
            Play.Command("hold Vertical=-1 0.1");
            // After the long walk the character is off the hazard, and 0.1 s now covers twice the
            // distance: if slow is 0.2, this is 0.4.
            Assert.Equal(2 * slow, z - player.transform.position.z, 2);

            player = Spawn(62, 0.1f, 26.5f);
            Play.Command("press Jump", "wait 0.2");
            // On the hazard at x 62 a jump does nothing: height stays 0.1 and no jump sound plays.
            Assert.Equal(0.1f, player.transform.position.y, 3);
            Assert.False(Playing("Jump"));

            player = Spawn(66, 0.1f, 26.5f);
            Play.Command("hold Vertical=-1 0.06", "wait 0.02");
            // On the hazard at x 66, a 0.06 s press followed by a 0.02 s wait with no input still
            // leaves the z speed below -0.5, so the motion carries on after the input stops.
            Assert.True(player.GetComponent<player_1_move_input>().v_move_vector.z < -0.5f);

            player = Spawn(70, 0.1f, 26.5f);
            Transform fall = Play.Find("Fall Hazard(Clone)").transform;
            float start = Time.time;
            // The platform at x 70 starts dropping 0.95 to 1.1 s after the player stands on it,
            // then passes y -4.9 with the rider on it.
            Assert.True(UnityHost.RunUntil(() => fall.position.y < 0, 2));
            Assert.InRange(Time.time - start, 0.95f, 1.1f);
            Assert.True(UnityHost.RunUntil(() => fall.position.y < -4.9f, 2));
            start = Time.time;
            UnityHost.Run(1);
            Assert.Equal(-10f, fall.position.y, 1);   // no stop while the player rides it down
            // It returns to exactly 0.1 between 5 and 5.1 s after passing -4.9.
            Assert.True(UnityHost.RunUntil(() => fall.position.y == 0.1f, 5));
            Assert.InRange(Time.time - start, 5f, 5.1f);
            // stepped on once it is back, it falls again
            player.transform.position = new Vector3(70, 0.1f, 26.5f);
            Assert.True(UnityHost.RunUntil(() => fall.position.y < -0.5f, 2));
        }

        [Fact]
        public void PowerupsApplyShowTheirEffectsAndGo()
        {
            GameObject player = Spawn(42, 0.1f, 4);
            int collected = 0;
            PowerupStateMachine.PowerupCollected += () => collected++;
            // Only pickups past x 40 belong to the playground; the walk in +x is expected to take
            // all of them.
            PowerupPickup[] powerups = Object.FindObjectsOfType<PowerupPickup>().Where(p => p.transform.position.x > 40).ToArray();
            HealthSystem.health = 1;
            UnityHost.SetAxis("Horizontal", 1);
            // Health after each pickup in order, starting from 1: the first three leave it at 1,
            // then it rises by 1, by 2 and by 1, reaching 5.
            int[] health = { 1, 1, 1, 2, 4, 5 };
            for (int i = 0; i < 6; i++)
            {
                // RunUntil checks i on the spot, so each pass waits for exactly one more
                // collection.
                Assert.True(UnityHost.RunUntil(() => collected == i + 1, 2));
                Assert.Equal(health[i], HealthSystem.health);
            }
            Assert.All(powerups, powerup => Assert.True(powerup == null));
            Assert.Equal("X 5", HealthText);
            Assert.True(Playing("PowerUp"));
            Play.Command("wait 0.1");
            // The effect children on the character are active 0.1 s after the last pickup.
            Assert.All(new[] { "kill", "doubleJump", "wallJump" }, effect => Assert.True(Play.Find("Character1(Clone)/" + effect).activeSelf));
        }

        [Fact]
        public void DoubleJumpLastsItsTimer()
        {
            GameObject player = Spawn(46, 0.1f, 4);
            player_1_move_input mover = player.GetComponent<player_1_move_input>();
            GameObject effect = Play.Find("Character1(Clone)/doubleJump");
            float start = Time.time;
            // Reports whether a second press in the air raised the vertical speed, then waits for
            // the landing so the next call starts on the ground.
            bool DoubleJumps()
            {
                Play.Command("press Jump", "wait 0.3");
                float rising = mover.v_move_vector.y;
                Play.Command("press Jump");
                bool higher = mover.v_move_vector.y > rising;
                Assert.True(UnityHost.RunUntil(() => Grounded(player), 2));
                return higher;
            }
            Assert.True(UnityHost.RunUntil(() => effect.activeSelf, 1));
            Assert.True(DoubleJumps());
            // The effect turns off 9.9 to 10.1 s after the spawn, and double jumping stops with
            // it.
            Assert.True(UnityHost.RunUntil(() => !effect.activeSelf, 10));
            Assert.InRange(Time.time - start, 9.9f, 10.1f);
            Assert.False(DoubleJumps());

            // another powerup taken while it lasts does not keep it for good
            player = Spawn(46, 0.1f, 4);
            mover = player.GetComponent<player_1_move_input>();
            Go(player, 48, 0.1f, 4);
            // 10.5 s is past the 10 s measured above, so the powerup taken at (48, 4) while the
            // double jump lasted did not extend it for good.
            UnityHost.Run(10.5f);
            Assert.False(DoubleJumps());
        }

        [Fact]
        public void CoinsAreCountedAndGo()
        {
            Spawn(42, 0.1f, 0);
            int collected = 0;
            Collector.CollectibleCollected += () => collected++;
            Rotate[] coins = Object.FindObjectsOfType<Rotate>().Where(c => c.transform.position.x > 40).ToArray();
            UnityHost.SetAxis("Horizontal", 1);
            // Reaching 5 assumes the fresh game's coin count starts at zero; the event must also
            // fire once per coin.
            Assert.True(UnityHost.RunUntil(() => PlayerPrefs.GetInt("coins") == 5, 5));
            Assert.Equal(5, collected);
            Assert.True(Playing("Collect"));
            Assert.All(coins, coin => Assert.True(coin == null));
        }

        [Fact]
        public void SceneryBehavioursActInThePlayground()
        {
            // Spawned at height 3, the character is still above 2.9 after Spawn's 0.04 s, while
            // its Shadow child sits within 0.02 of the ground point below it.
            GameObject player = Spawn(60, 3, 10);
            Assert.True(player.transform.position.y > 2.9f);
            Assert.True(Vector3.Distance(new Vector3(60, 0, 10), Play.Find("Character1(Clone)/Shadow").transform.position) < 0.02f);

            GameObject scenery = Play.Find("Scenery");
            // Two managers with the same name in different namespaces; each is tried alone with
            // the other disabled, and fog and skybox are cleared first, so one step must set them
            // again.
            foreach (Behaviour manager in new Behaviour[] { scenery.GetComponent<render_settings_manager>(), scenery.GetComponent<Assets.Scripts.render_settings_manager>() })
            {
                scenery.GetComponent<render_settings_manager>().enabled = false;
                scenery.GetComponent<Assets.Scripts.render_settings_manager>().enabled = false;
                manager.enabled = true;
                RenderSettings.fog = false;
                RenderSettings.skybox = null;
                UnityHost.Step();
                Assert.True(RenderSettings.fog);
                Assert.Equal(0.02f, RenderSettings.fogDensity);
                Assert.Equal("Skybox", RenderSettings.skybox.name);
            }

            Transform coin = Object.FindObjectOfType<Rotate>().transform;
            Quaternion turn = coin.rotation;
            UnityHost.Step();
            Assert.NotEqual(turn, coin.rotation);

            // Generate logs a grid; the check matches its first line exactly.
            UnityHost.Click(scenery, "Generate");
            Assert.Contains(Play.Log, line => line.StartsWith("-1-1-1 0 0 0 0-1-1-1\n"));

            Transform body = Play.Find("Debug Body").transform;
            // The Debug Body answers keys directly: Space lifts it above 0.8, D held for 0.2 s
            // leaves it turned to 10 degrees, and after A and a second's wait it has landed again
            // at 0.5.
            Play.Command("press Space", "wait 0.1");
            Assert.True(body.position.y > 0.8f);
            Play.Command("hold D 0.2");
            Assert.Equal(10, body.eulerAngles.y, 3);
            Play.Command("hold A 0.2", "wait 1");
            Assert.Equal(0.5f, body.position.y, 3);
            UnityHost.SetKey(KeyCode.W, true);
            // Held W drives it past x 73, after which it is destroyed within 2 s.
            Assert.True(UnityHost.RunUntil(() => body.position.x > 73, 1));
            Assert.True(UnityHost.RunUntil(() => body == null, 2));

            // the level's end point: the challenge levels' own, not part of the playground
            foreach (EndLevelEventManager end in Object.FindObjectsOfType<EndLevelEventManager>())
            {
                // The log keeps every line of the game, so each end point must add both lines as
                // the player steps onto it.
                Go(player, end.transform.position.x, end.transform.position.y, end.transform.position.z);
                UnityHost.Step();
                Assert.Contains("End level", Play.Log);
                Assert.Contains(":asd", Play.Log);
            }
        }
    }
}
