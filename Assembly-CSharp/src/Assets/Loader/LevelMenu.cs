/*
 * Steps through level panels one at a time, wrapping at both ends, and stores the shown index in
 * PlayerPrefs under "currentLevel".
 */
using UnityEngine;

public class LevelMenu : MonoBehaviour
{
    public GameObject[] levels;
    public int currentLevel;
    public void NextLevel()
    {
        levels[currentLevel].SetActive(false);
        currentLevel = (currentLevel + 1) % levels.Length;
        levels[currentLevel].SetActive(true);

        PlayerPrefs.SetInt("currentLevel", currentLevel);
    }

    public void PreviousLevel()
    {
        levels[currentLevel].SetActive(false);
        // With 3 levels, going back from 0 gives -1, and adding the length wraps it to 2.
        currentLevel--;
        if (currentLevel < 0)
        {
            currentLevel += levels.Length;
        }

        levels[currentLevel].SetActive(true);

        PlayerPrefs.SetInt("currentLevel", currentLevel);
    }

    void Start()
    {
        levels[currentLevel].SetActive(true);
    }
}
