/*
 * Spawns the saved character, hooks it to this scene's canvas and asks the LevelBuilder to build a
 * maze. While a Loader exists, Update turns count into loading-bar progress. UnloadLoader then
 * drops the loader's scene and shows the canvas and timer.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class InfiniteModeGameManager : MonoBehaviour
{
    public GameObject canvas;
    public GameObject timer;
    public LevelBuilder MazeCreator;
    public GameObject enemyPrefabs;
    public GameObject[] characterPrefabs;

    public float count;

    public Loader loader { private get; set; }

    void Start()
    {
        loader = FindObjectOfType<Loader>();
        BeginLoad();
    }

    public void BeginLoad()
    {
        SetupPlayer();
        // Gives the builder a reference back to this manager before generation begins.
        MazeCreator.manager = this;
        MazeCreator.GenerateMaze(-1);
    }

    //Unused but still here because it was theoretically here there since it no longer works as desired - may be useful
    void PlaceEnemies()
    {
        foreach (GameObject wall in FindObjectsOfType(typeof(GameObject)) as GameObject[])
        {
            if (wall.name == "InstadeathWall(Clone)")
            {
                Instantiate(enemyPrefabs, wall.transform.position + new Vector3(0, 0, -3), Quaternion.identity);
            }
        }
    }

    void SetupPlayer()
    {
        int charIndex = PlayerPrefs.GetInt("currentCharacter");
        // The saved index must be within characterPrefabs; a missing key reads as 0.
        var player = Instantiate(characterPrefabs[charIndex], new Vector3(40f, 0, 40f), Quaternion.identity);

        Scene scene = gameObject.scene;
        // Instantiate puts the player in the active scene, so it is moved into this manager's
        // scene.
        SceneManager.MoveGameObjectToScene(player, scene);

        // Assigning these fields now, before the player's Start runs, means HealthSystem skips its
        // own path-based lookup.
        for(int i = 0; i < canvas.transform.childCount; i++)
        {
            GameObject child = canvas.transform.GetChild(i).gameObject;

            if (child.name == "Die")
            {
                for(int j = 0; j < child.transform.childCount; j++)
                {
                    GameObject chchild = child.transform.GetChild(j).gameObject;

                    if(chchild.name == "DieMenu")
                    {
                        player.GetComponent<HealthSystem>().loseObject = chchild;
                        // Only ends the inner loop; the outer loop keeps scanning the other canvas
                        // children.
                        break;
                    }
                }
            }
            else if(child.name == "UI")
            {
                for (int j = 0; j < child.transform.childCount; j++)
                {
                    GameObject chchild = child.transform.GetChild(j).gameObject;

                    if (chchild.name == "Health")
                    {
                        // There is no break here, so if several children are named Health, the
                        // last one wins.
                        player.GetComponent<HealthSystem>().healthText = chchild.GetComponent<TextMeshProUGUI>();
                    }
                }
            }
        }
    }


    public void UpdateLoading(int count)
    {

    }

    /* (UnloadLoader) Unloads the loader created at the begining of the generation process, and turns on the UI (Health, Coins, Time) */
    public void UnloadLoader()
    {
        if (loader != null)
        {
            SceneManager.UnloadSceneAsync(loader.gameObject.scene);
        }
        canvas.SetActive(true);
        timer.SetActive(true);
    }


    /* (Update) Update the progress bar in infinite dungeons loading screen */
    private void Update()
    {
        if(loader != null)
        {
            // Maps count to 5% through 100% over 0 to 25; for example, count 10 gives 0.95 * 10 /
            // 25 + 0.05 = 0.43, shown as about 43%.
            loader.slider.value = ((0.95f * count/25f) + 0.05f);
            loader.progress.text = (((0.95f * count/25f) + 0.05f)*100).ToString() + "%";
        }
    }

}
