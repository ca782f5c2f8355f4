/*
 * Loads NewInfiniteMode through the Loader and checks the lanes NewInfiniteManager builds. Start
 * waits up to 5 s for a player and returns the manager's lanes; Exit reads the second child of one
 * of a lane's portal pairs, where that pair sends the player. The first test walks through a
 * portal, backs into the death wall and waits for the old lane to be rebuilt; the second checks
 * how a module read from its file is placed.
 */
using System;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class LaneTests
    {
        static Lane[] Start()
        {
            Play.Fresh();
            LoadingData.sceneToLoad = "NewInfiniteMode";
            SceneManager.LoadScene("Loader");
            Assert.True(UnityHost.RunUntil(() => Play.Player != null, 5));
            return Object.FindObjectOfType<NewInfiniteManager>().lanes;
        }

        static Vector3 Exit(Lane lane, int pair) => lane.GetComponentsInChildren<portal_pair>()[pair].transform.GetChild(1).position;

        [Fact]
        public void LanesWarpSpeedUpAndTheWallKills()
        {
            Lane[] lanes = Start();
            Assert.False(SceneManager.GetSceneByName("Loader").IsValid());
            // Lanes stand 100 units apart on x, each with 7 modules at local z = -10, 0, 10
            // through 50, each module with a floor.
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(100 * i, lanes[i].transform.position.x);
                Assert.Equal(7, lanes[i].transform.childCount);
                for (int k = 0; k < 7; k++)
                {
                    Transform module = lanes[i].transform.GetChild(k);
                    Assert.Equal(10 * k - 10, module.localPosition.z);
                    Assert.Contains(module.Cast<Transform>(), item => item.name == "Floor(Clone)");
                }
            }
            // In lane 0 the first pair exits into lane 2 at x = 200 and the second into lane 1 at
            // x = 100.
            Assert.Equal(new Vector3(200, 0, 5), Exit(lanes[0], 0));
            Assert.Equal(new Vector3(100, 0, 5), Exit(lanes[0], 1));
            Assert.Empty(Object.FindObjectsOfType<EnemyController>());

            // walk right, then forward into the right portal: lane 1
            GameObject player = Play.Player, old = lanes[0].transform.GetChild(0).gameObject;
            Transform system = GameObject.Find("InfiniteSystem").transform;
            UnityHost.SetAxis("Horizontal", 1);
            // 0.9 s of walking right lines the player up with the right portal; walking forward
            // then ends exactly at lane 1's exit.
            UnityHost.Run(0.9f);
            UnityHost.SetAxis("Horizontal", 0);
            UnityHost.SetAxis("Vertical", 1);
            Assert.True(UnityHost.RunUntil(() => player.transform.position.x > 50, 20));
            UnityHost.SetAxis("Vertical", 0);
            Assert.Equal(new Vector3(100, 0, 5), player.transform.position);
            float z = system.position.z;
            UnityHost.Step();
            // In the step after the warp InfiniteSystem moves 0.024 along z, checked to 4 decimal
            // places.
            Assert.Equal(0.024f, system.position.z - z, 4);
            int theme = Array.IndexOf(Object.FindObjectOfType<NewInfiniteManager>().themes, lanes[1].theme);
            // Fog density is 0.01 times the lane theme's index plus one, so theme index 2 gives
            // 0.03.
            Assert.Equal(0.01f * (theme + 1), RenderSettings.fogDensity, 4);
            Assert.All(Object.FindObjectsOfType<EnemyController>(), enemy => Assert.Equal(player, enemy.target));
            // Assert.All passes on an empty set, so this second check makes sure enemies exist.
            Assert.NotEmpty(Object.FindObjectsOfType<EnemyController>());

            // back into the death wall: dead, the scene camera orbits the player
            UnityHost.SetAxis("Vertical", -1);
            // Walking back into the death wall takes health to 0 within 5 s.
            Assert.True(UnityHost.RunUntil(() => HealthSystem.health == 0, 5));
            UnityHost.SetAxis("Vertical", 0);
            UnityHost.Step();
            ICinemachineCamera camera = GameObject.Find("Main Camera").GetComponent<CinemachineBrain>().ActiveVirtualCamera;
            Assert.Equal(player.transform, camera.LookAt);
            Assert.NotNull(camera.VirtualCameraGameObject.GetComponent<CinemachineOrbitalTransposer>());
            // The live camera looks at the player from 3 up and 5 forward and has an orbital
            // transposer.
            Assert.Equal(player.transform.position + new Vector3(0, 3, 5), camera.VirtualCameraGameObject.transform.position);

            // 3 s after the warp the old lane is rebuilt and lane 1's portals lead to lanes 0 and 2
            Assert.True(UnityHost.RunUntil(() => Exit(lanes[1], 0) == new Vector3(0, 0, 5), 10));
            Assert.Equal(new Vector3(200, 0, 5), Exit(lanes[1], 1));
            Assert.True(old == null);
            Assert.Equal(7, lanes[0].transform.childCount);
        }

        [Fact]
        public void ModuleFileIsReadAndPlaced()
        {
            // Module 4 of lane 0 comes from the file named "1", and reading it logs no error.
            Transform module = Start()[0].transform.GetChild(4);
            Assert.DoesNotContain(Play.Log, line => line.StartsWith("Error"));
            Assert.Equal("1", module.name);
            // the repeat range (0, 1, -4)..(0, 1, 4) step 2: markers or the coins put in their place
            var coins = module.Cast<Transform>().Where(item => item.CompareTag("CollectibleLocation") || item.CompareTag("Collectible"));
            // The range from z = -4 to 4 in steps of 2 gives 5 places, each at x 0 and height 1.
            Assert.Equal(new[] { -4f, -2, 0, 2, 4 }, coins.Select(item => item.localPosition.z).OrderBy(z => z));
            Assert.All(coins, item => Assert.Equal(new Vector3(0, 1, item.localPosition.z), item.localPosition));
            // fixed size 1 x 1 x 3, turned 90 degrees
            Transform block = module.Cast<Transform>().Single(item => item.name == "Block(Clone)");
            Assert.Equal(new Vector3(1, 1, 3), block.localScale);
            // Scale (1, 1, 3) turned 90 degrees about y gives world bounds of 3 x 1 x 1.
            Assert.True(block.GetComponent<BoxCollider>().bounds.size == new Vector3(3, 1, 1));

            // After switching to Menu and stepping once, Play.StaleHandlers must report nothing.
            SceneManager.LoadScene("Menu");
            UnityHost.Step();
            Assert.Empty(Play.StaleHandlers());
        }
    }
}
