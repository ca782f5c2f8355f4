/*
 * On each physics step, writes the timer's time and, when both are assigned, the current score
 * into text fields.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    public TextMeshProUGUI timeText;
    Timer timer;
    public TextMeshProUGUI scoreText;
    public ScoreSystem scoreSystem;
    /// <summary>
    /// Starts at -1 so the first non-negative score is written.
    /// </summary>
    int cachedScore = -1;

    void Start()
    {
        timer = Resources.FindObjectsOfTypeAll<Timer>()[0];
        SetTimeText();

        if (scoreText != null && scoreSystem != null)
        {
            SetScoreText();
        }
    }

    void FixedUpdate()
    {
        SetTimeText();

        if (scoreText != null && scoreSystem != null)
        {
            SetScoreText();
        }
    }

    void SetTimeText()
    {
        float time = timer.time;
        // 125.5 seconds becomes "2:5.50": the cast truncates before the division, and seconds are
        // not zero-padded.
        string minutes = ((int) time / 60).ToString();
        string seconds = (time % 60).ToString("f2");
        timeText.text = minutes + ":" + seconds;
    }

    void SetScoreText()
    {
        int score = scoreSystem.currentScore;
        if (score != cachedScore)
        {
            scoreText.text = score.ToString();
        }
        cachedScore = score;
    }
}
