/*
 * Main menu: shows the filled save slots from PlayerPrefs keys "1" to "3" on every frame, and
 * starts a scene by storing its name in LoadingData and loading the Loader scene. Loading a slot
 * also records its number in SaveID, so saves made in the level go back to that slot.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public GameObject[] emptyButtons = new GameObject[3];
    public GameObject[] loadButtons = new GameObject[3];

    void Start()
    {
        Cursor.visible = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!string.Equals(PlayerPrefs.GetString("1"), ""))
        {
            emptyButtons[0].SetActive(false);
            loadButtons[0].SetActive(true);
            loadButtons[0].GetComponentInChildren<TextMeshProUGUI>().text = PlayerPrefs.GetString("1");
        }

        if (!string.Equals(PlayerPrefs.GetString("2"), ""))
        {
            emptyButtons[1].SetActive(false);
            loadButtons[1].SetActive(true);
            loadButtons[1].GetComponentInChildren<TextMeshProUGUI>().text = PlayerPrefs.GetString("2");
        }

        if (!string.Equals(PlayerPrefs.GetString("3"), ""))
        {
            emptyButtons[2].SetActive(false);
            loadButtons[2].SetActive(true);
            loadButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = PlayerPrefs.GetString("3");
        }

    }

    public void PlayGame(string sceneName)
    {
        LoadingData.sceneToLoad = sceneName;
        // A name starting with "Chall" marks a challenge level before loading; a name of 5
        // characters or fewer never does.
        if (sceneName.Length > 5 && string.Equals(sceneName.Substring(0, 5), "Chall"))
        {
            InGameMenu.isChallengeLevel = true;
        }
        SceneManager.LoadScene("Loader");
    }

    /// <summary>
    /// The slot must be a numeric string for int.Parse; an empty slot starts "Challenge Level 1"
    /// instead but keeps the slot number for later saves.
    /// </summary>
    public void LoadGame(string slot)
    {
        Time.timeScale = 1f;
        string sceneName = PlayerPrefs.GetString(slot);
        setSaveID(int.Parse(slot));
        if (!string.Equals(sceneName, ""))
        {
            PlayGame(sceneName);
        } else
        {
            PlayGame("Challenge Level 1");
        }
    }

    public void CreditScene()
    {
        SceneManager.LoadScene("Credits");
    }

    public void setSaveID(int saveID)
    {
        SaveID.saveID = saveID;
    }
    
    public void QuitGame()
    {
        Application.Quit();
    }

}
