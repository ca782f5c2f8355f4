/*
 * Hides the background after 0.2 seconds, waits videoTime seconds more, then loads the scene that
 * follows this one in build order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Wait : MonoBehaviour
{
    float videoTime = 7;

    public GameObject background;
    void Start()
    {
        Cursor.visible = false;
        StartCoroutine(WaitForVideo());
    }

    IEnumerator WaitForVideo()
    {
        yield return new WaitForSeconds(.2f);
        background.SetActive(false);
        yield return new WaitForSeconds(videoTime);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
