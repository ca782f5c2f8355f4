using System;
using System.Collections.Generic;
using Powerups;
using UnityEngine;
using UnityEngine.SceneManagement;

/* (ScoreSystem) The score of a gameplay scene.
 * Infinite modes: 10 points a coin, 25 a powerup, 50 a defeated enemy; higher is better; saved when the player dies.
 * Challenge levels (scene name contains "Challenge"): the completion time in hundredths of a second; lower is better;
 * saved when the level ends. Saving: locally and to the leaderboard service, under the Username and the scene's name */
public class ScoreSystem : MonoBehaviour
{
    private const int CoinPoints = 10;
    private const int PowerupPoints = 25;
    private const int EnemyPoints = 50;

    public int currentScore;

    // A table on a panel shown after the save (the die panel, 2 s after death) wakes late: told at once
    public event Action ScoreSaved
    {
        // raised is set only after the service call ends. A handler added during the upload is
        // called by the Invoke instead.
        add { scoreSaved += value; if (raised) value(); }
        remove { scoreSaved -= value; }
    }

    private Action scoreSaved;
    private bool saved, raised;

    void Awake()
    {
        // The events are static, so every handler is removed in OnDestroy to keep them from
        // calling a destroyed ScoreSystem.
        Collector.CollectibleCollected += OnCoin;
        PowerupStateMachine.PowerupCollected += OnPowerup;
        EnemyController.EnemyDefeated += OnEnemyDefeated;
        HealthSystem.PlayerDied += OnPlayerDied;
        EndLevelEventManager.RaiseLevelEnd += OnLevelEnd;
    }

    void OnDestroy()
    {
        Collector.CollectibleCollected -= OnCoin;
        PowerupStateMachine.PowerupCollected -= OnPowerup;
        EnemyController.EnemyDefeated -= OnEnemyDefeated;
        HealthSystem.PlayerDied -= OnPlayerDied;
        EndLevelEventManager.RaiseLevelEnd -= OnLevelEnd;
    }

    // Read when asked: the infinite modes are loaded next to the Loader scene, which is active until it unloads
    private bool IsChallengeLevel()
    {
        return SceneManager.GetActiveScene().name.Contains("Challenge");
    }

    /* (GetComparer) Sorts better scores first: lower in challenge levels, higher in the infinite modes */
    public IComparer<LeaderboardEntry> GetComparer()
    {
        // A sign of 1 sorts ascending and -1 descending. For example, 95 comes before 120 in a
        // challenge level and after it in an infinite mode.
        int sign = IsChallengeLevel() ? 1 : -1;
        return Comparer<LeaderboardEntry>.Create((a, b) => sign * a.Score.CompareTo(b.Score));
    }

    void OnCoin()
    {
        AddPoints(CoinPoints);
    }

    void OnPowerup()
    {
        AddPoints(PowerupPoints);
    }

    void OnEnemyDefeated()
    {
        AddPoints(EnemyPoints);
    }

    void AddPoints(int points)
    {
        // Challenge levels gain no points. Their score is set from the final time.
        if (!IsChallengeLevel())
        {
            currentScore += points;
        }
    }

    void OnPlayerDied()
    {
        if (!IsChallengeLevel())
        {
            SaveScore();
        }
    }

    void OnLevelEnd(object sender, EndLevelEventManager.LevelEndEventArgs e)
    {
        if (IsChallengeLevel())
        {
            // Seconds become hundredths. For example, 63.456 s gives 6346.
            currentScore = (int)Math.Round(ChallengeUI.getFinalTime() * 100);
            SaveScore();
        }
    }

    /* (SaveScore) Once a run: locally, then to the service (its errors are logged), then ScoreSaved */
    async void SaveScore()
    {
        if (saved)
        {
            return;
        }
        // Set before the await, so a second death or level end during the upload returns early. At
        // most one save per ScoreSystem.
        saved = true;

        string username = PlayerPrefs.GetString("Username");
        string scene = SceneManager.GetActiveScene().name;
        // The local save comes before the network call, so it is kept even when the service fails.
        LeaderboardSystem.SaveLocal(scene, username, currentScore, GetComparer());
        try
        {
            await LeaderboardClient.AddScore(scene, username, currentScore);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        // Set even after a service error, so waiting tables still get told.
        raised = true;
        scoreSaved?.Invoke();
    }
}
