// The host's "InfiniteMode" scene setup(s).
using Assets.Scripts;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
    public static partial class Scenes
    {
        /* (MazeAssets) The maze mode's prefabs and Addressables keys: start and end tiles (10x10, open on all sides,
           floor top at y = -0.1), the end tile's finish trigger, the enemy waypoint and the pieces of the tile themes */
        static void MazeAssets()
        {
            UnityHost.AddAddressable("Start", MazeTile("Start"));
            GameObject end = MazeTile("End");
            Box(end, new Vector3(0, 1, 0), new Vector3(8, 2, 8), true);
            end.AddComponent<EndLevelEventManager>();
            UnityHost.AddAddressable("End", end);
            GameObject waypoint = UnityHost.Prefab("EnemyWaypoint");
            waypoint.tag = "EnemyWaypoint";
            UnityHost.AddAddressable("EnemyWaypoint", waypoint);
            for (int i = 1; i <= 3; i++)
            {
                GameObject wall = UnityHost.Prefab("Wall"), floor = UnityHost.Prefab("Floor"), platform = UnityHost.Prefab("Platform");
                Box(wall, new Vector3(0, 1.5f, 0), new Vector3(1, 4, 1));
                Box(floor, new Vector3(0, -0.6f, 0), Vector3.one);
                Box(platform, new Vector3(0, -0.5f, 0), Vector3.one);
                UnityHost.AddAddressable("TileTheme" + i, wall, floor, platform);
            }
        }

        static GameObject MazeTile(string name)
        {
            GameObject tile = UnityHost.Prefab(name);
            Box(UnityHost.Prefab("Floor", tile.transform), new Vector3(0, -0.6f, 0), new Vector3(10, 1, 10));
            return tile;
        }

        static void InfiniteMode()
        {
            GameObject canvas = InfiniteGameplay(out GameObject timer);

            InfiniteModeGameManager manager = Make("InfiniteModeGameManager").AddComponent<InfiniteModeGameManager>();
            manager.canvas = canvas;
            manager.timer = timer;
            manager.MazeCreator = Make("LevelBuilder").AddComponent<LevelBuilder>();
            manager.characterPrefabs = Prefabs.characters;
            // the nav mesh's ground (LevelBuilder.navMeshPlane) under the whole maze: holds the player until the start tile stands
            GameObject plane = Make("NavMesh", null, "NavMesh");
            plane.AddComponent<NavMeshSurface>();
            plane.transform.position = new Vector3(20, 0, 20);
            Box(plane, new Vector3(0, -0.6f, 0), new Vector3(50, 1, 50));
            manager.MazeCreator.navMeshPlane = plane;
        }

    }
}
