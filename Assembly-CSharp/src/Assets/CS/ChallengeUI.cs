using UnityEngine;
using TMPro;

/* Easy to start with script that only calculates and displays the current length the critter has been alive in challenge mode mazes */
public class ChallengeUI : MonoBehaviour
{
    public TextMeshProUGUI timeText;

    private float startTime;

    /// <summary>
    /// Static, so the last elapsed time outlives this object and is readable through getFinalTime.
    /// </summary>
    private static float finalTime;

    /* (Start) Initializes text w/ 0 to avoid any null references/weird behavior */
    void Start()
    {
        finalTime = Time.time;
        SetTimeText();
        startTime = Time.time;
    }

    /* (FixedUpdate) Updates time at set intervals */
    void FixedUpdate()
    {
        SetTimeText();
    }

    /* (SetTimeText) Sets the time text from the time elapsed since start */
    void SetTimeText()
    {
        float t = Time.time - startTime;
        finalTime = t;

        // Whole minutes and unpadded seconds, so t = 125.5 shows as "2:5.50".
        string minutes = ((int)t / 60).ToString();
        string seconds = (t % 60f).ToString("f2");

        timeText.text = minutes + ":" + seconds;
    }

    /* (getFinalTime) Returns finalTime current time var */
    public static float getFinalTime()
    {
        return finalTime;
    }
}
