// Challenge levels and enemies in the host's challenge scenes.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test plays whole challenge scenes by setting input axes and stepping time, then asserts
    /// on scene objects, the timer text, sounds and the scene the Loader is sent to.
    /// </summary>
    public class ChallengeTests
    {
        [Fact]
        public void ChallengeLevelRespawnsAtCheckpointAndContinuesToTheNextLevel()
        {
            // Each pair is a key pressed in Challenge Level 1 and the scene it must queue: O goes
            // to level 10 and P to level 2, and both pass through the Loader scene.
            foreach (var (key, next) in new[] { ("O", "Challenge Level 10"), ("P", "Challenge Level 2") })
            {
                // Fresh is called inside the loop, so each key is pressed in a newly started
                // Challenge Level 1.
                Play.Fresh("Challenge Level 1");
                Play.Command("press " + key);
                Assert.Equal(next, LoadingData.sceneToLoad);
                Assert.Contains("Scene loaded: Loader", Play.Log);
            }

            Play.Fresh("Challenge Level 1");
            // The character index is set after Fresh and before the first step; index 2 must spawn
            // the prefab named Character3, so the index counts from zero.
            PlayerPrefs.SetInt("currentCharacter", 2);
            UnityHost.Step();
            GameObject player = Play.Player;
            Assert.Equal("Character3(Clone)", player.name);
            Assert.Equal(new Vector3(5, 0.1f, 0), player.transform.position);
            Assert.False(Cursor.visible);
            TextMeshProUGUI time = Play.Find("ChallengLevelCanvas/UI/Time").GetComponent<TextMeshProUGUI>();
            Transform spawner = Play.Find("PowerUpSpawner").transform;
            GameObject diePanel = Play.Find("ChallengLevelCanvas/Die/DieMenu");
            // The timer text is kept here so the check after the death can see that the timer
            // moved on.
            string shown = time.text;

            // the powerup on the way is taken, the checkpoint passed; then the spikes kill
            UnityHost.SetAxis("Vertical", 1);
            // The powerup spawner dropping to no children marks the pickup; its time is kept to
            // measure the respawn delay.
            Assert.True(UnityHost.RunUntil(() => spawner.childCount == 0, 2));
            float taken = Time.time;
            // A CheckpointPFX clone appearing is how passing the checkpoint is detected.
            Assert.True(UnityHost.RunUntil(() => Play.Find("CheckpointPFX(Clone)") != null, 2));
            UnityHost.SetAxis("Vertical", 0);
            UnityHost.SetAxis("Horizontal", -1);
            // Walking left runs into the spikes; the wait ends when the player stands at (5, 0.1,
            // 5), the spot the death puts them back to.
            Assert.True(UnityHost.RunUntil(() => player.transform.position == new Vector3(5, 0.1f, 5), 2));
            UnityHost.SetAxis("Horizontal", 0);
            // After the death health reads 4 and the die panel is up; 2.2 seconds later the panel
            // is hidden and the timer text has changed.
            Assert.Equal(4, HealthSystem.health);
            Assert.True(diePanel.activeSelf);
            UnityHost.Run(2.2f);
            Assert.False(diePanel.activeSelf);
            Assert.NotEqual(shown, time.text);

            // The spawner gets a child again between 5 and 5.1 seconds after the pickup, so the
            // powerup returns after 5 s, give or take a frame.
            Assert.True(UnityHost.RunUntil(() => spawner.childCount == 1, 5));
            Assert.InRange(Time.time - taken, 5, 5.1f);

            // Walking forward again reaches the level's end, which opens the continue menu and
            // plays the Win sound.
            UnityHost.SetAxis("Vertical", 1);
            Assert.True(UnityHost.RunUntil(() => Play.Find("InGameMenu/ContinueMenu").activeSelf, 3));
            Assert.True(Object.FindObjectOfType<AudioManager>().sounds.First(s => s.name == "Win").source.isPlaying);
            // With the continue menu up, timeScale is 0, so another second leaves the timer text
            // unchanged.
            shown = time.text;
            UnityHost.Run(1);
            Assert.Equal(shown, time.text);
            Assert.Equal(0, Time.timeScale);

            // Continue queues Challenge Level 2, puts timeScale back to 1 and goes through the
            // Loader, which then loads the level within a second.
            UnityHost.Click(Play.Find("InGameMenu"), "Continue");
            UnityHost.Step();
            Assert.Equal("Challenge Level 2", LoadingData.sceneToLoad);
            Assert.Equal(1, Time.timeScale);
            Assert.Contains("Scene loaded: Loader", Play.Log);
            Assert.True(UnityHost.RunUntil(() => Play.Log.Contains("Scene loaded: Challenge Level 2"), 1));
            Assert.Empty(Play.StaleHandlers());
        }

        [Fact]
        public void EnemiesFollowAttackCruiseVanishAndPatrol()
        {
            Play.Fresh("Challenge Level 2");
            UnityHost.Step();
            GameObject player = Play.Player;
            EnemyController enemy = null;
            // The assignment inside the lambda keeps the first enemy that has a target, found
            // within 4 s, for the rest of the test.
            Assert.True(UnityHost.RunUntil(() => (enemy = Object.FindObjectsOfType<EnemyController>().FirstOrDefault(e => e.target != null)) != null, 4));
            Animator animator = enemy.GetComponent<Animator>();
            NavMeshAgent agent = enemy.navMeshAgent;
            UnityHost.Step();
            // The Animator State values asserted here are 2 while moving to a destination, 3 while
            // attacking and 1 before the enemy disappears.
            Assert.Equal(2, animator.GetInteger("State"));
            Assert.Equal(player.transform.position, agent.destination);

            // on its way it passes the camera zone: camera 2 is live while it is inside
            CinemachineBrain brain = Object.FindObjectOfType<CinemachineBrain>();
            // Camera2 must go live within 20 s while the enemy is in the zone, then give way to
            // View within 5 s.
            Assert.True(UnityHost.RunUntil(() => brain.ActiveVirtualCamera.Name == "Camera2", 20));
            Assert.True(UnityHost.RunUntil(() => brain.ActiveVirtualCamera.Name == "View", 5));

            Assert.True(UnityHost.RunUntil(() => animator.GetInteger("State") == 3, 20));
            // State 3 is accepted only within 1 unit of the player, and the enemy must return to
            // State 2 within a second.
            Assert.True(Vector3.Distance(enemy.transform.position, player.transform.position) <= 1);
            Assert.True(UnityHost.RunUntil(() => animator.GetInteger("State") == 2, 1));

            // cruise between followPath points, set as the spawners' and LevelBuilder's cruise branch sets them
            Vector3[] path = { new Vector3(10, 0, 10), new Vector3(20, 0, 10) };
            // The queue is filled before the switch, so Cruise takes path[0] as its destination at
            // once.
            enemy.followPath = new Queue<Vector3>(path);
            enemy.state.SwitchToState(EnemyState.Cruise);
            Assert.Equal(path[0], agent.destination);
            // The destination moves to path[1] and then back to path[0], so the cruise cycles the
            // points instead of stopping after the last one.
            Assert.True(UnityHost.RunUntil(() => agent.destination == path[1], 10));
            Assert.True(UnityHost.RunUntil(() => agent.destination == path[0], 10));
            Assert.Equal(2, animator.GetInteger("State"));

            // After SetTime(0.5) the enemy reaches State 1 within 1 s with its first child shown,
            // and is destroyed within 1.5 s more; Unity's overloaded == makes a destroyed object
            // compare equal to null.
            enemy.SetTime(0.5f);
            Assert.True(UnityHost.RunUntil(() => animator.GetInteger("State") == 1, 1));
            Assert.True(enemy.transform.GetChild(0).gameObject.activeSelf);
            Assert.True(UnityHost.RunUntil(() => enemy == null, 1.5f));

            // the level's patrol walks its two points in turn
            GameObject patrolObject = Play.Find("Patrol");
            // The patrol must come within 0.5 units of each point in this order, allowing 6 s per
            // point.
            foreach (string point in new[] { "PatrolPoint2", "PatrolPoint1", "PatrolPoint2" })
            {
                Vector3 position = Play.Find(point).transform.position;
                Assert.True(UnityHost.RunUntil(() => Vector3.Distance(patrolObject.transform.position, position) < 0.5f, 6));
            }
            // Pressing Space is checked against the Attack bool on the patrol's own animator.
            Play.Command("press Space");
            Assert.True(patrolObject.GetComponent<Animator>().GetBool("Attack"));

            // an enemy jumped on inside the camera zone gives the view back
            GameObject inZone = Object.Instantiate(Game.Prefabs.enemy, new Vector3(15, 0, 30), Quaternion.identity);
            Assert.True(UnityHost.RunUntil(() => brain.ActiveVirtualCamera.Name == "Camera2", 1));
            UnityHost.Click(inZone, "JumpedOn");
            Assert.True(UnityHost.RunUntil(() => brain.ActiveVirtualCamera.Name == "View", 1));
        }
    }
}
