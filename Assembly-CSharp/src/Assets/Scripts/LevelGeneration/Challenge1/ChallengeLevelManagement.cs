/*
 * Spawns the saved character at the level start and lets the player step to the previous or next
 * numbered level with the O and P keys. Either way it goes through the "Loader" scene, which is
 * told the target name through LoadingData.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChallengeLevelManagement : MonoBehaviour
{
    public GameObject[] characterPrefabs;
    public Transform startPoint;
    // Start is called before the first frame update
    void Start()
    {
        Cursor.visible = false;
        // PlayerPrefs.GetInt returns 0 when the key was never saved, so the first prefab is the
        // default; the index must lie within characterPrefabs.
        int characterIndex = PlayerPrefs.GetInt("currentCharacter");
        Instantiate(characterPrefabs[characterIndex], startPoint.position, Quaternion.identity);
    }

    // Update is called once per frame
    void Update()
    {
        SwitchScene();
    }

    private void SwitchScene()
    {
        Scene currentScene = SceneManager.GetActiveScene();
        string sceneName = currentScene.name;
        if (Input.GetKeyDown(KeyCode.O))
        {
            // The number is the text from the first digit to the end of the name, and numbers wrap
            // within 1 to 10. For Level1, O gives 0, which becomes 10.
            for (int i = 0; i < sceneName.Length; i++)
            {
                if (char.IsDigit(sceneName[i]))
                {
                    int num = int.Parse(sceneName.Substring(i));

                    num -= 1;
                    num = num % 10;
                    if (num == 0)
                    {
                        num = 10;
                    }

                    string result = num.ToString();

                    sceneName = sceneName.Substring(0, i) + result;

                    break;
                }
            }

            // If the name has no digit, the loop leaves it unchanged and the same scene loads
            // again.
            LoadingData.sceneToLoad = sceneName;
            SceneManager.LoadScene("Loader");
        }
        else if (Input.GetKeyDown(KeyCode.P))
        {
            for (int i = 0; i < sceneName.Length; i++)
            {
                if (char.IsDigit(sceneName[i]))
                {
                    int num = int.Parse(sceneName.Substring(i));

                    // Example: Level10 gives 11, and 11 % 10 = 1, so P leads to Level1. Level9
                    // gives 10 % 10 = 0, which is mapped back to 10.
                    num += 1;

                    num = num % 10;
                    if (num == 0)
                    {
                        num = 10;
                    }

                    string result = num.ToString();

                    sceneName = sceneName.Substring(0, i) + result;


                    break;
                }
            }

            LoadingData.sceneToLoad = sceneName;
            SceneManager.LoadScene("Loader");
        }
    }
}
