using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditScene : MonoBehaviour
{
    /* time that the credits play before returning to the main menu */
    private float videoTime;

    /* (Start) Initialize the length of the video that plays for credits, pressed for gather interest in the start of the game */
    void Start()
    {
        videoTime = 100;
    }

    /* (Update) Lets player cut off the video and jump immediately to main menu  */
    void Update()
    {
        // Escape or 100 elapsed seconds returns to "Menu". The check runs before the decrement, so
        // it fires a frame after reaching zero.
        if (Input.GetKeyDown(KeyCode.Escape) || videoTime <= 0)
        {
            SceneManager.LoadScene("Menu");
        }
        videoTime -= Time.deltaTime;
    }
}
