/*
 * Drives the in-level menus: Escape pauses by freezing time, an end-of-level flag from
 * EndLevelEventManager opens the continue menu, and the three save-slot buttons are refreshed from
 * PlayerPrefs every frame. Leaving a level stores the next scene name in LoadingData and loads the
 * Loader scene, which then loads that scene. The static isChallengeLevel, set from the scene name
 * in Start, decides whether Continue moves to the next numbered challenge or to InfiniteMode.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InGameMenu : MonoBehaviour
{
    public static bool continueToNext;
    public static bool isPaused;
    public GameObject pauseMenuUI;
    public GameObject backGround;
    public GameObject gameUI;
    public GameObject continueMenu;
    public GameObject dieMenu;
    public static bool isChallengeLevel;
    public string nextChallengeLevel;
    public GameObject player;
    public GameObject[] emptyButtons = new GameObject[3];
    public GameObject[] loadButtons = new GameObject[3];

    void Start()
    {
        isPaused = false;
        continueMenu.SetActive(false);
        dieMenu.SetActive(false);
        // Any scene whose name contains "Challenge" counts as a challenge level, replacing
        // whatever MainMenu.PlayGame set.
        isChallengeLevel = SceneManager.GetActiveScene().name.Contains("Challenge");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !isPaused)
        {
            Pause();
        }
        
        if (EndLevelEventManager.isEnd)
        {
            // The flag is cleared right after opening the menu so the end of a level is handled
            // once, not on every frame.
            continueMenu.SetActive(true);
            EndLevelEventManager.isEnd = false;
        }

        UpdateLoadButtons();
    }

    void UpdateLoadButtons()
    {

        // Slots are the PlayerPrefs keys "1" to "3"; an unset key reads as empty and leaves the
        // empty button shown, while a filled slot swaps to its load button labelled with the saved
        // scene name.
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

    public void Continue()
    {
        Cursor.visible = false;
        continueMenu.SetActive(false);
        continueToNext = true;
        
        if (isChallengeLevel)
        {
            Scene scene = SceneManager.GetActiveScene();
            string sceneName = scene.name;
            LoadingData.sceneToLoad = IncreaseScene(sceneName);
            SceneManager.LoadScene("Loader");
            return;
        } else
        {
            LoadingData.sceneToLoad = "InfiniteMode";
            SceneManager.LoadScene("Loader");
        }

        Time.timeScale = 1f;
    }

    /// <summary>
    /// Adds one to the number starting at the first digit, which must run to the end of the name
    /// because the whole rest is parsed: "Challenge Level 1" finds the digit at index 16 and
    /// returns "Challenge Level 2". Returns null when the name has no digit.
    /// </summary>
    string IncreaseScene(string sceneName)
    {
        for (int i = 0; i < sceneName.Length; i++)
        {
            if (char.IsDigit(sceneName[i]))
            {
                int numI = int.Parse(sceneName.Substring(i));
                string num = (numI + 1).ToString();
                return sceneName.Substring(0, i) + num;
            }
        }
        return null;
    }

    public void Resume()
    {
        Cursor.visible = false;
        pauseMenuUI.SetActive(false);
        backGround.SetActive(false);
        gameUI.SetActive(true);
        Time.timeScale = 1f;
        isPaused = false;
    }

    void Pause()
    {
        Cursor.visible = true;
        pauseMenuUI.SetActive(true);
        backGround.SetActive(true);
        gameUI.SetActive(false);
        // A time scale of zero stops scaled time and physics while paused; Resume sets it back to
        // 1.
        Time.timeScale = 0f;
        isPaused = true;
    }

    public void OptionsMenu(){}

    public void SaveGame()
    {
        Scene scene = SceneManager.GetActiveScene();

        string sceneName = scene.name;

        // The key is the slot number chosen in MainMenu.LoadGame, so that slot's button shows this
        // scene name afterwards.
        PlayerPrefs.SetString(SaveID.saveID.ToString(), sceneName);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void ReturnToMain()
    {

        LoadingData.sceneToLoad = "Menu";
        SceneManager.LoadScene("Loader");

    }

    public void Restart()
    {
        // Challenge levels are not restarted here; other scenes reload directly without going
        // through the Loader.
        if (!isChallengeLevel) {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            Time.timeScale = 1f;
        }
    }

    public void setChallengeLevel()
    {
        isChallengeLevel = true;
    }

  
}
