// The host's "NewInfiniteMode" scene setup(s).
using Cinemachine;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
    public static partial class Scenes
    {
        /// <summary>
        /// LaneAssets fills these fields and NewInfiniteMode reads them, so LaneAssets must run
        /// first or the lanes get null themes and a null wall.
        /// </summary>
        static Theme[] laneThemes;
        static GameObject laneWall;

        /* (LaneAssets) The lane mode's prefabs and Addressables keys: the module items (markers Lane replaces, a block,
           the portal pair), the floor (top at its pivot), the side wall and three Themes built from the module files */
        static void LaneAssets()
        {
            // Each marker is registered under its own name and carries the same name as its tag.
            foreach (string marker in new[] { "PowerupLocation", "HazardInfo", "CollectibleLocation" })
            {
                GameObject location = UnityHost.Prefab(marker);
                location.tag = marker;
                UnityHost.AddAddressable(marker, location);
            }
            // No Box call is made here, so the block's collider keeps its default size.
            GameObject block = UnityHost.Prefab("Block");
            block.AddComponent<BoxCollider>();
            block.AddComponent<MeshRenderer>();
            UnityHost.AddAddressable("Block", block);

            // portal_pair: enter pivot (trigger, view plane at 0/0/0), exit pivot; its kinematic body gets the trigger
            GameObject portal = UnityHost.Prefab("Portal");
            portal.AddComponent<Rigidbody>().isKinematic = true;
            GameObject enter = UnityHost.Prefab("Enter", portal.transform);
            Box(enter, new Vector3(0, 1.4f, 0), new Vector3(2, 2, 1), true);
            // The plane sits two levels down, as Enter/View/Plane.
            UnityHost.Prefab("Plane", UnityHost.Prefab("View", enter.transform).transform).AddComponent<MeshRenderer>();
            UnityHost.Prefab("Exit", portal.transform);
            // There are three materials, one per lane index 0..2, matching the three lanes built
            // in NewInfiniteMode.
            portal.AddComponent<portal_pair>().laneViewMaterials = new[] { new Material("Lane0"), new Material("Lane1"), new Material("Lane2") };
            UnityHost.AddAddressable("Portal", portal);

            GameObject floor = UnityHost.Prefab("Floor");
            // The collider is centered at -0.5 with height 1, so it spans y -1..0 and its top lies
            // at the pivot. It is 10 by 10, the size of a module's floor.
            Box(floor, new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10));
            laneWall = UnityHost.Prefab("Wall");
            // Centered at 1.5 with height 3, the wall rises from 0 to 3, and it is 10 long along z
            // like the floor.
            Box(laneWall, new Vector3(0, 1.5f, 0), new Vector3(1, 3, 10));

            // These paths are relative and resolve against the directory Main sets.
            Module start = Module.DeserializeJsonFile("Assets/Modules/Start.json");
            Module exit = Module.DeserializeJsonFile("Assets/Modules/Portal.json");
            Module middle = Module.DeserializeJsonFile("Assets/Modules/1.json");
            laneThemes = new Theme[3];
            // The three themes share the same modules, floor and prefabs and differ only in their
            // names.
            for (int i = 0; i < laneThemes.Length; i++)
            {
                Theme theme = laneThemes[i] = ScriptableObject.CreateInstance<Theme>();
                theme.name = "Theme" + i;
                theme.startModule = start;
                theme.portalModule = exit;
                theme.modules = new[] { middle };
                theme.floor = floor;
                theme.enemyPrefab = Prefabs.enemy;
                theme.collectiblePrefab = Prefabs.coin;
            }
        }

        /* (NewInfiniteMode) Three lanes at x = 100 * lane, the infinite system (death wall across the lanes at child 0),
           the scene camera (live over the player's own: it follows the system, and orbits the player at death) */
        static void NewInfiniteMode()
        {
            GameObject canvas = InfiniteGameplay(out GameObject timer);

            NewInfiniteManager manager = Make("NewInfiniteManager").AddComponent<NewInfiniteManager>();
            manager.canvas = canvas;
            manager.timer = timer;
            manager.characterPrefabs = Prefabs.characters;
            manager.themes = laneThemes;
            manager.enemySpawnCount = 1;
            manager.enemySpawnChance = 1;
            manager.enemySpawnRate = 5;
            manager.modulesPerIteration = 1;

            manager.infiniteSystem = Make("InfiniteSystem");
            // The system starts 15 behind the origin along z.
            manager.infiniteSystem.transform.position = new Vector3(0, 0.4f, -15);
            SystemMove move = manager.infiniteSystem.AddComponent<SystemMove>();
            move.percentIncrease = 0.2f;
            move.maxSpeed = 2;
            // As a child of the system, the wall moves with it. Centered at local x 100 and 220
            // wide, it spans x -10..210, which covers the lane floors at x -5..5, 95..105 and
            // 195..205.
            Box(Make("DeathWall", manager.infiniteSystem, "Lethal"), new Vector3(100, 2, 0), new Vector3(220, 4, 1));

            manager.vCam = Make("CM vcam").AddComponent<CinemachineVirtualCamera>();
            // Priority 11 beats the default priority 10 of the player's own virtual camera.
            // Because the camera starts inactive, the player's camera stays live until this one is
            // enabled.
            manager.vCam.Priority = 11;
            manager.vCam.LookAt = manager.vCam.Follow = manager.infiniteSystem.transform;
            manager.vCam.AddCinemachineComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(0, 8, -4);
            manager.vCam.gameObject.SetActive(false);
            manager.navMesh = Make("NavMesh", null, "NavMesh").AddComponent<NavMeshSurface>();

            // All lanes share one list of each kind, whose addresses are the "Powerup" and
            // "Hazard" keys that Prefabs.Register adds.
            AddressObjectList powerups = ScriptableObject.CreateInstance<AddressObjectList>();
            AddressObjectList hazards = ScriptableObject.CreateInstance<AddressObjectList>();
            powerups.address = "Powerup";
            hazards.address = "Hazard";
            manager.lanes = new Lane[3];
            for (int i = 0; i < manager.lanes.Length; i++)
            {
                Lane lane = manager.lanes[i] = Make("Lane" + i).AddComponent<Lane>();
                // Lanes are 100 apart, so Lane2 stands at x 200.
                lane.transform.position = new Vector3(100 * i, 0, 0);
                lane.wall = laneWall;
                lane.powerups = powerups;
                lane.hazards = hazards;
            }

            // There are three sky and fog sets, indexed 0..2 like the lanes, with fog densities
            // 0.01, 0.02 and 0.03.
            render_settings_manager_inf render = Make("RenderSettings").AddComponent<render_settings_manager_inf>();
            (render.skybox_0, render.fog_color_0, render.fog_enabled_0, render.fog_density_0) = (new Material("Sky0"), Color.gray, true, 0.01f);
            (render.skybox_1, render.fog_color_1, render.fog_enabled_1, render.fog_density_1) = (new Material("Sky1"), Color.white, true, 0.02f);
            (render.skybox_2, render.fog_color_2, render.fog_enabled_2, render.fog_density_2) = (new Material("Sky2"), Color.black, true, 0.03f);
            Make("ModuleTestController").AddComponent<ModuleTestController>();
        }
    }
}
