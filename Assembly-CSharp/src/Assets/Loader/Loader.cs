/*
 * Loads the scene named in LoadingData.sceneToLoad asynchronously while a slider and a text show
 * progress. Both infinite-mode scenes load additively, so this scene stays loaded alongside them;
 * NewInfiniteManager unloads it once it is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loader : MonoBehaviour
{
    public Slider slider;
    public Text progress;
    void Start()
    {
        Cursor.visible = false;
        // Restores normal time, since the pause menu may have left it at zero.
        Time.timeScale = 1f;
        Load(LoadingData.sceneToLoad);
    }

    public void Load(string sceneName)
    {
        StartCoroutine(LoadAsynchronously(sceneName));
    }

    IEnumerator LoadAsynchronously(string sceneName)
    {
        if (sceneName != "NewInfiniteMode" && sceneName != "InfiniteMode") {
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
            while (!operation.isDone)
            {
                // Unity reports load progress only up to 0.9 before the scene activates, so the
                // value is rescaled: 0.45 shows as 50%.
                float progressVal = Mathf.Clamp01(operation.progress / .9f);

                slider.value = progressVal;

                progress.text = progressVal * 100f + "%";
                yield return null;
            }
        } else
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            while (!operation.isDone)
            {
                float progressVal = Mathf.Clamp01(operation.progress / .9f);

                slider.value = progressVal;

                progress.text = progressVal * 100f + "%";
                yield return null;
            }
        }
        
    }
}
