/*
 * Builds and runs the infinite-mode scene. Start generates every lane with random themes, places
 * exit portals from the current lane, shows the UI, unloads the Loader scene, starts the system
 * moving, spawns the player and bakes the nav mesh, then spawns enemies on a repeating timer. When
 * a portal reports that the player entered a lane, the old lane is deleted and regenerated after a
 * delay, that lane becomes current, new portals are placed and the nav mesh is rebuilt. The static
 * events from portal_pair and HealthSystem are subscribed here and removed in OnDestroy.
 */
using System;
using System.Threading.Tasks;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class NewInfiniteManager : MonoBehaviour
{
    public GameObject canvas;
    public GameObject timer;
    public CinemachineVirtualCamera vCam;
    public GameObject[] characterPrefabs;
    public GameObject infiniteSystem;
    public NavMeshSurface navMesh;
    private GameObject deathWall;

    [SerializeField] public Theme[] themes;

    private GameObject player;
    private System.Random random;

    public int enemySpawnCount;
    [Range(0f, 1f)] public double enemySpawnChance;
    public float enemySpawnRate;

    public int modulesPerIteration;

    [SerializeField] public Lane[] lanes;
    /// <summary>
    /// Index into lanes; it starts at 0.
    /// </summary>
    private int currentLane;

    async void Start()
    {
        Cursor.visible = false;
        random = new System.Random();
        int themeIndex = random.Next(themes.Length);
        render_settings_manager_inf.setTheme(themeIndex);
        await lanes[currentLane].Generate(modulesPerIteration, themes[themeIndex]);

        // Generate all other lanes
        for (int offset = 1; offset < lanes.Length; offset++)
        {
            // Visits each other lane once, in order after the current one: with 3 lanes and
            // currentLane 1 this gives 2, then 0.
            int laneIndex = (currentLane + offset) % lanes.Length;
            int moduleThemeIndex = random.Next(themes.Length);
            await lanes[laneIndex].Generate(modulesPerIteration, themes[moduleThemeIndex]);
        }

        // First portals
        lanes[currentLane].PlaceExitPortals(currentLane, lanes.Length);

        canvas.SetActive(true);
        timer.SetActive(true);
        vCam.gameObject.SetActive(true);
        // This scene was loaded additively on top of Loader, which is removed only once generation
        // has finished.
        if (SceneManager.GetSceneByName("Loader").IsValid())
        {
            SceneManager.UnloadSceneAsync("Loader");
        }
        portal_pair.PlayerEntered += OnPlayerWarped;

        infiniteSystem.GetComponent<SystemMove>().StartMove();

        deathWall = infiniteSystem.transform.GetChild(0).gameObject;

        SetupPlayer();

        navMesh.BuildNavMesh();

        // The first spawn comes after 7 seconds, then one every enemySpawnRate seconds;
        // CancelInvoke in OnDestroy stops it.
        InvokeRepeating("PlaceEnemies", 7f, enemySpawnRate);
    }

    void OnDestroy()
    {
        portal_pair.PlayerEntered -= OnPlayerWarped;
        HealthSystem.PlayerDied -= DeathCinematic;
        CancelInvoke();
    }

    async void OnPlayerWarped(int lane)
    {
        render_settings_manager_inf.setTheme(Array.IndexOf(themes, lanes[lane].theme));

        // Destroy current lane
        await Task.Delay(3000);
        // The scene may have been unloaded during the delay; a destroyed Unity object compares
        // equal to null.
        if (this == null)
        {
            return;
        }
        // currentLane still names the lane being left at this point, so that lane is the one
        // rebuilt before the switch.
        await lanes[currentLane].DeleteAllModules();

        // Replace it with another
        int themeIndex = random.Next(themes.Length);
        await lanes[currentLane].Generate(modulesPerIteration, themes[themeIndex]);

        // Set new currentLane
        currentLane = lane;

        // Set next portals
        lanes[currentLane].PlaceExitPortals(currentLane, lanes.Length);

        navMesh.BuildNavMesh();

    }


    private void SetupPlayer()
    {
        // An unset key reads as 0, which selects the first prefab.
        int currentCharacter = PlayerPrefs.GetInt("currentCharacter");
        GameObject character = characterPrefabs[currentCharacter];


        player = Instantiate(character, new Vector3(0f, 0.5f, 10), Quaternion.identity);
        Scene scene = gameObject.scene;
        // Instantiate puts the player in the active scene, so it is moved into this manager's
        // scene.
        SceneManager.MoveGameObjectToScene(player, scene);

        //Attach ui things
        for (int i = 0; i < canvas.transform.childCount; i++)
        {
            var child = canvas.transform.GetChild(i).gameObject;
            // Wires the death menu and the health text found under the canvas into the player's
            // HealthSystem.
            if (child.name == "Die")
            {
                for (int j = 0; j < child.transform.childCount; j++)
                {
                    var crchild = child.transform.GetChild(j).gameObject;
                    if (crchild.name == "DieMenu")
                    {
                        player.GetComponent<HealthSystem>().loseObject = crchild;
                        break;
                    }
                }
            } else if (child.name == "UI")
            {
                for (int j = 0; j < child.transform.childCount; j++)
                {
                    var crchild = child.transform.GetChild(j).gameObject;
                    if (crchild.name == "Health")
                    {
                        player.GetComponent<HealthSystem>().healthText = crchild.GetComponent<TextMeshProUGUI>();
                    }
                }
            }

        }

        HealthSystem.PlayerDied += DeathCinematic;
    }

    private void DeathCinematic()
    {
        vCam.LookAt = player.transform;
        vCam.Follow = player.transform;
        Destroy(vCam.GetCinemachineComponent<CinemachineTransposer>());

        var composer = vCam.AddCinemachineComponent<CinemachineOrbitalTransposer>();
        composer.m_FollowOffset = new Vector3(0f, 3f, 5f);
        // An empty axis name keeps input from turning the orbit; the handler then unsubscribes
        // itself so the cinematic runs only once.
        composer.m_XAxis.m_InputAxisName = "";

        HealthSystem.PlayerDied -= DeathCinematic;
    }
    public void PlaceEnemies()
    {
        for (int i = 0; i < enemySpawnCount; i++)
        {
            // Each of the enemySpawnCount tries succeeds on its own: with 4 tries and a chance of
            // 0.25, about one enemy spawns per call, 4 units ahead of the death wall and taken
            // from the current lane's theme.
            if (random.NextDouble() < enemySpawnChance)
            {
                GameObject enemy = lanes[currentLane].theme.enemyPrefab;
                EnemyController enemyController = Instantiate(enemy, deathWall.transform.position + new Vector3(0, 0, 4), Quaternion.identity).GetComponent<EnemyController>();
                StartCoroutine(enemyController.SmokeEffect(EnemyState.Follow));
                enemyController.target = player;
                enemyController.SetTime(10f);
            }
        }
    }

}
