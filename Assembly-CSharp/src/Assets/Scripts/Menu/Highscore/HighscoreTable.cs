/*
 * Fills a ten-row leaderboard once the ScoreSystem reports a saved score. Online scores for the
 * current scene are merged with locally stored ones, sorted with the ScoreSystem's comparer and
 * cut down to one entry per username. The result is written into the rows, with the local player's
 * row shown in yellow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static LeaderboardSystem;

public class HighscoreTable : MonoBehaviour
{
    struct Row
    {
        public TextMeshProUGUI rank;
        public TextMeshProUGUI name;
        public TextMeshProUGUI score;
    }

    private TextMeshProUGUI titlebar;
    Row[] rows = new Row[10];
    ScoreSystem scoreSystem;

    private void Awake()
    {
        // Child 0 is the title; each later child is a row whose first three children hold rank,
        // name and score, so at most ten row children fit the array.
        titlebar = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        for (int i = 1; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            var rank = child.GetChild(0);
            var name = child.GetChild(1);
            var score = child.GetChild(2);
            rows[i - 1].rank = rank.GetComponent<TextMeshProUGUI>();
            rows[i - 1].name = name.GetComponent<TextMeshProUGUI>();
            rows[i - 1].score = score.GetComponent<TextMeshProUGUI>();
        }
        // Each row is a copy of the struct, but its fields point to the text components, so
        // clearing them still works.
        foreach (var row in rows)
        {
            row.rank.text = "";
            row.name.text = "";
            row.score.text = "";
        }

        titlebar.text = "Loading Scores...";

        scoreSystem = FindObjectOfType<ScoreSystem>();
        scoreSystem.ScoreSaved += OnScoreSaved;
    }

    void OnScoreSaved()
    {
        // Unsubscribes first so the table loads only once.
        scoreSystem.ScoreSaved -= OnScoreSaved;
        LoadScores();
    }

    async void LoadScores()
    {
        string currentScene = SceneManager.GetActiveScene().name;
        var localScores = LeaderboardSystem.LoadLocal()[currentScene];

        List<LeaderboardEntry> scores;
        try
        {
            scores = await LeaderboardClient.GetScores(currentScene);
        } catch (Exception e)
        {
            Debug.LogError(e);
            // A failed request falls back to the local scores only.
            scores = new List<LeaderboardEntry>();
        }

        foreach (var entry in localScores)
        {
            scores.Add(new LeaderboardEntry(entry.Key, entry.Value));
        }
        scores.Sort(scoreSystem.GetComparer());

        var seenNames = new HashSet<string>();
        // After sorting, only the first entry for each name is kept; --i checks again the entry
        // that moved into the removed slot.
        for (int i = 0; i < scores.Count; i++)
        {
            var name = scores[i].Username;
            if (seenNames.Contains(name))
            {
                scores.RemoveAt(i);
                --i;
            }
            else
            {
                seenNames.Add(name);
            }
        }
        // Shows at most ten rows; for example, 4 scores fill ranks 1 to 4 and leave the other rows
        // blank.
        var numScores = scores.Count < rows.Length ? scores.Count : rows.Length;
        for (int i = 0; i < numScores; i++)
        {
            var entry = scores[i];
            rows[i].rank.text = (i + 1).ToString();
            rows[i].name.text = entry.Username;
            rows[i].score.text = entry.Score.ToString();

            if (entry.Username == PlayerPrefs.GetString("Username"))
            {
                rows[i].rank.color = Color.yellow;
                rows[i].name.color = Color.yellow;
                rows[i].score.color = Color.yellow;
            }
        }
        titlebar.text = "Leaderboard";
    }
}
