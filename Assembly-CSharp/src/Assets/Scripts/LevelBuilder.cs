/*
 * Builds a 5x5 maze level from a seed. GenerateMaze clears the previous level, seeds the random
 * generator, asks MazeCreator for a tiling, records up to five tiles that get no platform and
 * picks a random theme. When the theme finishes loading, CreateMaze starts the PlaceTiling
 * coroutine, which turns each tile's edge colors into a table entry, loads addressable Start/End
 * prefabs for two corners and generates the rest, scattering waypoints, powerups, hazards and
 * coins through asynchronous load callbacks. These callbacks share the enemyWaypointsToPlace
 * counter; when it reaches zero, enemies are spawned. After both corner tiles exist, the nav mesh
 * is rebuilt, and ResetLevel repeats everything when a level ends.
 */
using Assets.Scripts;
using DalraTix.Collections.Graph;
using TileGeneratorSubSystem;
using DalraTix.Tiling;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using UnityEngine.ResourceManagement.AsyncOperations;
using Random = System.Random;

namespace Assets.Scripts
{
    public class LevelBuilder : MonoBehaviour
    {

        /// <summary>
        /// Pairs a tile prefab type name with a Y rotation in degrees, used as the value in the
        /// edge-pattern lookup table.
        /// </summary>
        public class TileInfo
        {
            public string Type;
            public int Rotation;

            public TileInfo(string type, int rotation)
            {
                Type = type;
                Rotation = rotation;
            }
        }

        /// <summary>
        /// Passed to MazeCreator.CreateMaze together with numberOfIterations, so both shape the
        /// generated layout.
        /// </summary>
        public double percentConvertedDeadEnds = 0.15;
        public int numberOfIterations = 10000;
        /// <summary>
        /// Set once the loader has been hidden so Update stops checking progress.
        /// </summary>
        private bool loaded;

        private Random rand;
        private Dictionary<int, TileInfo> tiles;
        private GameObject[,] tileObjects;


        /// <summary>
        /// Counts outstanding tile events before enemies can be placed: two corner tiles plus, for
        /// each of the other 23 tiles, either its waypoint callback or its blank-tile decrement, 25
        /// in total. Reaching zero means every tileObjects slot is filled.
        /// </summary>
        private int enemyWaypointsToPlace = 25;
        private String[] themes = new String[] { "TileTheme1", "TileTheme2", "TileTheme3" };
        public GameObject navMeshPlane;
        public TileGenerator tileGen;
        private int progressTotal;
        private int progressCount;
        /// <summary>
        /// Grid positions whose generated tile is created without a platform; corner tiles never
        /// consult this list.
        /// </summary>
        private List<Tuple<int, int>> noPlatforms;

        public InfiniteModeGameManager manager;
        // Start is called before the first frame update
        void Awake()
        {
            // The list must exist before GenerateMaze runs, because GenerateMaze clears it.
            noPlatforms = new List<Tuple<int, int>>();
            tileGen = new TileGenerator(10, 10, -1);
            progressTotal = 25;  //(5x5 tiles)
            // The handler is removed in OnDestroy so the static event does not keep calling into a
            // destroyed component.
            EndLevelEventManager.RaiseLevelEnd += ResetLevel;
        }

        void OnDestroy()
        {
            EndLevelEventManager.RaiseLevelEnd -= ResetLevel;
        }

        //Destroy all children of the level builder
        private void ClearChildren()
        {
            // Destroy is deferred until the end of the frame, so childCount stays constant and
            // indexing by i reaches every child.
            for(int i = 0; i < this.transform.childCount; i++)
            {
                Destroy(this.transform.GetChild(i).gameObject);
            }
        }

        public void GenerateMaze(int seed = -1)
        {
            //Destroy all current level components
            ClearChildren();

            // A seed of -1 gives a time-seeded generator. The seed drives only this class's
            // choices (platform gaps, theme, prefab picks, spawn chances); MazeCreator is not
            // given rand.
            if (seed == -1)
            {
                rand = new Random();
            }
            else
            {
                rand = new Random(seed);
            }

            CreateTileDictionary();
            //Create Maze
            MazeCreator maze = new MazeCreator();
            ITiling2D tiling = maze.CreateMaze(5, 5, percentConvertedDeadEnds, numberOfIterations);
            tileObjects = new GameObject[5, 5];
            // Reset to the full count of 25 because the previous level's callbacks may have left
            // it at zero.
            enemyWaypointsToPlace = 25;

            // Find locations without platforms
            noPlatforms.Clear();
            for (int i = 0; i < 5; i++)
            {
                // Five random pattern queries; only results of exactly three positions are kept,
                // recording the middle one. Duplicates can be added, and the membership test in
                // PlaceTiling tolerates them.
                List<Tuple<int, int>> platforms = maze.GetPattern(rand.Next(5), rand.Next(5), 0, default(Direction), 0);
                if (platforms.Count == 3)
                {
                    noPlatforms.Add(platforms[1]);
                }
            }
            tileGen.SetTileTheme(themes[rand.Next(0, themes.Length)]);
            // Tiles are placed only after the theme's assets finish loading, so the tiling is
            // captured here and handed to the handler.
            tileGen.assetGen.ThemeLoadDone += (s, e) => CreateMaze(s, e, tiling);
        }

        public void CreateMaze(object sender, EventArgs e, ITiling2D tiling)
        {
            // Placement runs as a coroutine so it can yield between tiles and spread work across
            // frames.
            StartCoroutine(PlaceTiling(tiling));
        }

        //Tile dictionary for correct orientation
        private void CreateTileDictionary()
        {
            // The key is a 4-bit edge mask: top = 1, right = 2, bottom = 4, left = 8. For example,
            // key 5 (top and bottom open) is a straight line rotated 90°, and key 15 is the
            // four-way tile. The table is rebuilt on every GenerateMaze call.
            tiles = new Dictionary<int, TileInfo>();
            tiles.Add(0, new TileInfo("TileBlank", 0));
            tiles.Add(1, new TileInfo("TileDeadEnd", 270));
            tiles.Add(2, new TileInfo("TileDeadEnd", 0));
            tiles.Add(3, new TileInfo("TileTurn", 90));
            tiles.Add(4, new TileInfo("TileDeadEnd", 90));
            tiles.Add(5, new TileInfo("TileLine", 90));
            tiles.Add(6, new TileInfo("TileTurn", 180));
            tiles.Add(7, new TileInfo("TileTurnT", 0));
            tiles.Add(8, new TileInfo("TileDeadEnd", 180));
            tiles.Add(9, new TileInfo("TileTurn", 0));
            tiles.Add(10, new TileInfo("TileLine", 0));
            tiles.Add(11, new TileInfo("TileTurnT", 270));
            tiles.Add(12, new TileInfo("TileTurn", 270));
            tiles.Add(13, new TileInfo("TileTurnT", 180));
            tiles.Add(14, new TileInfo("TileTurnT", 90));
            tiles.Add(15, new TileInfo("TileAll", 0));
        }

        //Place each tile with the appropriate rotation
        private IEnumerator PlaceTiling(ITiling2D tiling)
        {
            for (int i = 0; i < tiling.Width; i++)
            {
                for (int j = 0; j < tiling.Height; j++)
                {
                    ITile2D currentTile = tiling.Tile(i, j);
                    // With edge colors of 0 or 1 this gives 0–15. For example, top 1, right 1,
                    // bottom 0, left 0 gives 1 + 2 = 3, which maps to TileTurn at 90°. Any other
                    // value has no dictionary entry.
                    int tileIndex = currentTile.TopColor + 2 * currentTile.RightColor + 4 * currentTile.BottomColor + 8 * currentTile.LeftColor;
                    // Copies taken so the asynchronous callbacks below capture this iteration's
                    // coordinates.
                    int x = i;
                    int y = j;
                    // Corner (0,0) uses a random prefab from the "End" label and (4,4) one from
                    // "Start". Both are loaded asynchronously, and LoadDone fills their
                    // tileObjects slots later.
                    if (i == 0 && j == 0)
                    {                        
                        Addressables.LoadAssetsAsync<GameObject>("End", null).Completed += (AsyncOperationHandle<IList<GameObject>> handle) => LoadDone(handle, x, y, tiles[tileIndex].Rotation);
                    }
                    else if (i == 4 && j == 4)
                    {
                        Addressables.LoadAssetsAsync<GameObject>("Start", null).Completed += (AsyncOperationHandle<IList<GameObject>> handle) => LoadDone(handle, x, y, tiles[tileIndex].Rotation); 
                    }
                    else
                    {
                        bool platform = true;
                        foreach (Tuple<int,int> p in noPlatforms)
                        {
                            if (p.Item1 == x && p.Item2 == y)
                            {
                                platform = false;
                            }
                        }

                        GameObject tileGO = tileGen.CreateTile(tiles[tileIndex].Type, tiles[tileIndex].Rotation, platform);
                        tileGO.name = "tile: " + x + ", " + y;
                        tileGO.transform.SetParent(transform);
                        // Tiles sit on a 10-unit grid, so tile (2,3) is placed at world (20, 0,
                        // 30).
                        tileGO.transform.position = new Vector3(x * 10, 0, y * 10);
                        tileObjects[x, y] = tileGO;

                        // Only non-blank tiles get a waypoint, a powerup, a hazard and coins. A
                        // blank tile instead decrements the counter directly, so the total of 25
                        // still drains.
                        if (tiles[tileIndex].Type != "TileBlank")
                        {
                            // place enemy waypoint
                            Tuple<int, int, int> enemyPos = tileGen.GetEnemyWaypoint();
                            Addressables.LoadAssetAsync<GameObject>("EnemyWaypoint").Completed += (AsyncOperationHandle<GameObject> handle) => PlaceEnemyWaypoint(handle, enemyPos, tileGO);

                            // place powerup
                            Tuple<int, int, int> powerupPos = tileGen.GetPowerupPosition();
                            Addressables.LoadAssetsAsync<GameObject>("Powerup", null).Completed += (AsyncOperationHandle<IList<GameObject>> handle) => PlacePowerup(handle, powerupPos, tileGO);
                            
                            //place hazard
                            Tuple<int, int, int, int> hazard = tileGen.GetHazardPosition();
                            Addressables.LoadAssetsAsync<GameObject>("Hazard", null).Completed += (AsyncOperationHandle<IList<GameObject>> handle) => PlaceHazard(handle, hazard, tileGO);

                            // place coins
                            foreach (Tuple<int, int, int> coinPos in tileGen.GetCoinPositions())
                            {
                                Addressables.LoadAssetAsync<GameObject>("Coin").Completed += (AsyncOperationHandle<GameObject> handle) => PlaceCoinLocation(handle, coinPos, tileGO);
                            }
                        }
                        else
                        {
                            enemyWaypointsToPlace--;
                        }
                    }

                    //Increment loaded
                    progressCount++;
                    manager.count += 1f;
                    // manager.count is a float shared with the loading screen. Yielding whenever
                    // it is a multiple of 6 lets a frame render roughly every sixth tile.
                    if(manager.count % 6 == 0)
                    {
                        yield return null;
                    }
                }
            }
            // the start and end tiles load asynchronously: the nav mesh waits for them
            while (tileObjects[0, 0] == null || tileObjects[4, 4] == null)
            {
                yield return null;
            }
            GenerateNavMesh();
        }

        private void PlaceEnemyWaypoint(AsyncOperationHandle<GameObject> obj, Tuple<int, int, int> position, GameObject parent)
        {
            GameObject waypointGO = Instantiate<GameObject>(obj.Result);
            waypointGO.transform.parent = parent.transform;
            // Generator cell indices are shifted by 4.5 to be local to the tile's centre: cell 0
            // maps to -4.5 and cell 9 to 4.5.
            waypointGO.transform.localPosition = new Vector3(position.Item1-4.5f, position.Item2, position.Item3-4.5f);
            // Each placed waypoint counts toward the total that triggers enemy placement. The
            // check is repeated in LoadDone because either callback may be the last to finish.
            this.enemyWaypointsToPlace -= 1;
            if (enemyWaypointsToPlace == 0)
            {
                PlaceEnemy(3);
            }
        }

        private void PlaceCoinLocation(AsyncOperationHandle<GameObject> obj, Tuple<int, int, int> position, GameObject parent)
        {
            // About 85% of the generated coin positions actually receive a coin.
            if (rand.NextDouble() < 0.85)
            {
                GameObject coinGO = Instantiate<GameObject>(obj.Result);
                coinGO.transform.parent = parent.transform;
                coinGO.transform.localPosition = new Vector3(position.Item1 - 4.5f, position.Item2 + 0.5f, position.Item3 - 4.5f);
            }
        }

        //Place tile in the scene
        private void LoadDone(AsyncOperationHandle<IList<GameObject>> obj, int x, int y, int rot)
        {
            // A random prefab is picked from all assets under the label, then rotated about Y by
            // the table's angle.
            GameObject tileGO = Instantiate(obj.Result[rand.Next(obj.Result.Count)]);
            tileGO.transform.SetParent(transform);
            tileGO.transform.position = new Vector3(x * 10, 0, y * 10);
            tileGO.transform.Rotate(0, rot, 0);
            tileObjects[x, y] = tileGO;
            enemyWaypointsToPlace -= 1;
            if (enemyWaypointsToPlace == 0)
            {
                PlaceEnemy(3);
            }
        }

        //Generate NavMesh
        private void GenerateNavMesh()
        {
            // Expects exactly one scene object tagged "NavMesh" that has a NavMeshSurface
            // component.
            NavMeshSurface meshSurface = GameObject.FindGameObjectWithTag("NavMesh").GetComponent<NavMeshSurface>();
            meshSurface.BuildNavMesh();
        }

        /// <summary>
        /// Spawns count cruising enemies, each patrolling between waypoints on two different tiles,
        /// and then schedules the delayed followers. It relies on every tileObjects slot being
        /// filled.
        /// </summary>
        private void PlaceEnemy(int count)
        {
            for(int i = 0; i < count; i++)
            {
                int x = rand.Next(0, 5);
                int y = rand.Next(0, 5);
                Transform start = null;
                // Picks random tiles until one has a direct child tagged "EnemyWaypoint". Tiles
                // without one, such as blank tiles, are simply retried.
                while (start == null)
                {
                    x = rand.Next(0, 5);
                    y = rand.Next(0, 5);
                    foreach (Transform child in tileObjects[x, y].transform)
                    {
                        if (child.tag == "EnemyWaypoint")
                        {
                            start = child.transform;
                            break;
                        }
                    }
                }
                int endX = x;
                int endY = y;
                Transform end = null;
                // Keeps drawing until the end tile differs from the start tile and has a waypoint,
                // so at least two tiles must carry a waypoint child for this loop to finish.
                while((endX == x && endY == y)||end == null)
                {
                    endX = rand.Next(0, 5);
                    endY = rand.Next(0, 5);
                    foreach (Transform child in tileObjects[endX, endY].transform)
                    {
                        if (child.tag == "EnemyWaypoint")
                        {
                            end = child.transform;
                            break;
                        }
                    }
                }
                // start and end are declared inside the loop body, so each callback captures its
                // own pair.
                Addressables.LoadAssetsAsync<GameObject>("Enemy", null).Completed += (AsyncOperationHandle<IList<GameObject>> handle) => EnemyLoadDone(handle, EnemyState.Cruise, start, end);
            }
            // Followers appear 5 seconds after the cruising enemies are requested.
            StartCoroutine(PlaceFollower(1, 5));
        }

        private void EnemyLoadDone(AsyncOperationHandle<IList<GameObject>> obj, EnemyState state, Transform start = null, Transform end = null)
        {
            GameObject enemyGO = Instantiate(obj.Result[rand.Next(obj.Result.Count)]);
            enemyGO.transform.SetParent(transform);
            // A cruising enemy gets a two-point path (start then end) and is warped onto the end
            // waypoint before switching state.
            if (state == EnemyState.Cruise)
            {
                EnemyController enemyController = enemyGO.GetComponent<EnemyController>();
                enemyController.target = GameObject.FindGameObjectWithTag("Player");
                Queue<Vector3> path = new Queue<Vector3>();
                path.Enqueue(start.position);
                path.Enqueue(end.position);
                enemyController.followPath = path;
                enemyController.navMeshAgent.Warp(end.position);
                enemyController.state.SwitchToState(EnemyState.Cruise);
            }
            else if(state == EnemyState.Follow)
            {
                EnemyController enemyController = enemyGO.GetComponent<EnemyController>();
                enemyController.target = GameObject.FindGameObjectWithTag("Player");
                enemyController.state.SwitchToState(EnemyState.Follow);
                // (40, 0, 40) is the world position of grid tile (4,4), where the player is
                // respawned. The follower spawns there unless the player is within 1 unit, in
                // which case it appears at (35, 0, 35) instead.
                if(Vector3.Distance(enemyController.target.transform.position, new Vector3(40, 0, 40))>1)
                {
                    enemyController.navMeshAgent.Warp(new Vector3(40, 0, 40));
                }
                else
                {
                    enemyController.navMeshAgent.Warp(new Vector3(35, 0, 35));
                }
            }
        }

        /// <summary>
        /// Waits delay seconds, then requests numEnemies follower enemies, each loaded and placed
        /// by EnemyLoadDone.
        /// </summary>
        private IEnumerator PlaceFollower(int numEnemies, float delay)
        {
            yield return new WaitForSeconds(delay);
            for (int i = 0; i < numEnemies; i++)
            {
                Addressables.LoadAssetsAsync<GameObject>("Enemy", null).Completed += (AsyncOperationHandle<IList<GameObject>> handle) => EnemyLoadDone(handle, EnemyState.Follow);
            }
        }

        private void PlacePowerup(AsyncOperationHandle<IList<GameObject>> handle, Tuple<int, int, int> position, GameObject parent)
        {
            // The prefab is picked before the 50% spawn roll, so both draws always consume values
            // from rand.
            GameObject powerupGO = handle.Result[rand.Next(handle.Result.Count)];
            if (rand.NextDouble() < 0.5)
            {
                GameObject powerupObject = Instantiate<GameObject>(powerupGO, parent.transform);
                powerupObject.transform.localPosition = new Vector3(position.Item1 - 4.5f, position.Item2 + 0.5f, position.Item3 - 4.5f);
            }
        }

        /// <summary>
        /// hazard holds a cell origin (Item1, Item2) and an extent (Item3 by Item4). For example,
        /// (2, 3, 2, 1) fills cells (2,3) and (3,3), placed at local x -2.5 and -1.5 with z -1.5.
        /// Each copy keeps its prefab's own local height.
        /// </summary>
        private void PlaceHazard(AsyncOperationHandle<IList<GameObject>> handle, Tuple<int, int, int, int> hazard, GameObject tileGO)
        {
            GameObject hazardGO = handle.Result[rand.Next(handle.Result.Count)];
            if (rand.NextDouble() < 0.5)
            {
                // The whole rectangle is filled in 50% of the calls, otherwise nothing is placed.
                for(int i = hazard.Item1; i < hazard.Item1 + hazard.Item3; i++)
                {
                    for(int j = hazard.Item2; j < hazard.Item2 + hazard.Item4;j++)
                    {
                        GameObject haz = Instantiate<GameObject>(hazardGO, tileGO.transform);
                        haz.transform.localPosition = new Vector3(i - 4.5f, haz.transform.localPosition.y, j - 4.5f);
                    }
                }
                
            }
        }

        // Reset Level after the player dies
        private void ResetLevel(object sender, EndLevelEventManager.LevelEndEventArgs e)
        {
            // Regenerates with a fresh time-based seed.
            GenerateMaze(-1);
            CharacterController player = e.playerGameObject.GetComponent<CharacterController>();
            // The CharacterController is disabled while the position is set so the new position
            // takes effect, then re-enabled. (40, 1, 40) sits above grid tile (4,4).
            player.enabled = false;
            player.transform.position = new Vector3(40, 1, 40);
            player.enabled = true;
        }

        private void Update()
        {
            // progressCount grows by one per tile in PlaceTiling, so the loader is hidden once all
            // 25 tiles have been processed. The loaded flag makes this happen only once.
            if(!loaded && progressCount == progressTotal)
            {
                manager.UnloadLoader();
                loaded = true;
            }
        }
    }

}
