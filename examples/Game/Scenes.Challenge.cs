// The host's "Challenge Level 1".."Challenge Level 10" scenes: one setup, the number given.
// The level runs along +z from the start at (5, 0.1, 0); x 40..80 is the playground's.
using Assets.Scripts;
using Cinemachine;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
    public static partial class Scenes
    {
        /* (Challenge) Start, checkpoint, lethal spikes, coin, powerup spawner, hazard, camera zone, end point, the level's
           follower spawner (by (level - 1) % 5) and a patrol enemy walking between its two points; the floor (top y = 0)
           reaches the followers' start points */
        static void Challenge(int level)
        {
            GameObject canvas = Gameplay("ChallengLevelCanvas");
            // HealthSystem finds Die/DieMenu by path: active objects only
            canvas.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            Make("ChallengeUI").AddComponent<ChallengeUI>().timeText = Label("Time", canvas.transform.GetChild(1).gameObject);
            Playground();

            GameObject Put(string name, float x, float y, float z, GameObject parent = null, string tag = "Untagged")
            {
                GameObject obj = Make(name, parent, tag);
                obj.transform.position = new Vector3(x, y, z);
                return obj;
            }

            Box(Make("Floor"), new Vector3(15, -0.5f, 30), new Vector3(50, 1, 70));
            Box(Make("Ledge"), new Vector3(35, 0.65f, 60), new Vector3(2, 1.3f, 2));
            ChallengeLevelManagement management = Make("ChallengeLevelManagement").AddComponent<ChallengeLevelManagement>();
            management.characterPrefabs = Prefabs.characters;
            management.startPoint = Put("StartPoint", 5, 0.1f, 0).transform;
            Box(Put("Checkpoint", 5, 0.1f, 5, null, "Checkpoint"), new Vector3(0, 0.9f, 0), new Vector3(4, 2, 1), true);
            Box(Put("Spikes", 2.5f, 0, 4.5f, null, "Lethal"), new Vector3(0, 0.5f, 0), new Vector3(1, 1, 2));
            Object.Instantiate(Prefabs.coin, new Vector3(7, 0.5f, 3), Quaternion.identity);
            Put("PowerUpSpawner", 5, 0.5f, 2).AddComponent<ChallengeLevelPowerUpSpawner>().powerup = Prefabs.powerups[level % 6];
            Object.Instantiate(Prefabs.hazards[level % 4], new Vector3(-10.5f, 0.1f, 0), Quaternion.identity);
            GameObject end = Put("EndPoint", 5, 0.1f, 10);
            Box(end, new Vector3(0, 0.9f, 0), new Vector3(4, 2, 1), true);
            end.AddComponent<EndLevelEventManager>();
            end.AddComponent<EndPoint>();

            // camera 1 below the player's view (priority 10), camera 2 above it: live while an enemy is in the zone
            GameObject zone = Put("CameraZone", 15, 0, 30);
            Box(zone, new Vector3(0, 1.5f, 0), new Vector3(50, 3, 10), true);
            zone.AddComponent<CameraController>();
            foreach (var (name, priority, z) in new[] { ("Camera1", 5, 20), ("Camera2", 20, 45) })
            {
                CinemachineVirtualCamera camera = Put(name, 15, 6, z, zone).AddComponent<CinemachineVirtualCamera>();
                camera.Priority = priority;
                camera.LookAt = zone.transform;
            }
            zone.transform.GetChild(1).gameObject.SetActive(false);

            GameObject navMesh = Make("NavMesh", null, "NavMesh");
            navMesh.AddComponent<NavMeshSurface>();
            navMesh.AddComponent(new[] { typeof(FollowerSpawner), typeof(FollowerSpawner2), typeof(FollowerSpawnerOutrun),
                typeof(FollowerSpawnerOutrun2), typeof(FollowerSpawnerOutrun3) }[(level - 1) % 5]);

            GameObject patrol = Put("Patrol", 20, 0, 10);
            patrol.AddComponent<Animator>();
            patrol.AddComponent<NavMeshAgent>();
            Patrol walk = patrol.AddComponent<Patrol>();
            walk.SetPath(new[] { Put("PatrolPoint1", 20, 0, 10).transform, Put("PatrolPoint2", 30, 0, 10).transform });
            walk.StartEnemy();
        }
    }
}
