using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/* (LeaderboardSystem) The local scores, in leaderboard.json under Application.persistentDataPath:
 * one score per scene and username, the better by the order ScoreSystem gives */
public static class LeaderboardSystem
{
    [Serializable]
    public class LocalScore
    {
        public string scene;
        public string username;
        public int score;
    }

    [Serializable]
    public class LocalScores
    {
        public List<LocalScore> scores = new List<LocalScore>();
    }

    private static string FilePath()
    {
        return Application.persistentDataPath + "/leaderboard.json";
    }

    private static LocalScores Read()
    {
        string path = FilePath();
        // A missing file reads as an empty score list, so the first save creates the file.
        return File.Exists(path) ? JsonUtility.FromJson<LocalScores>(File.ReadAllText(path)) : new LocalScores();
    }

    /* (LoadLocal) scene -> (username -> score) */
    public static Dictionary<string, Dictionary<string, int>> LoadLocal()
    {
        var scenes = new Dictionary<string, Dictionary<string, int>>();
        foreach (LocalScore s in Read().scores)
        {
            if (!scenes.ContainsKey(s.scene))
            {
                scenes[s.scene] = new Dictionary<string, int>();
            }
            // A repeated scene and username pair would keep the later entry. SaveLocal stores at
            // most one entry per pair.
            scenes[s.scene][s.username] = s.score;
        }
        return scenes;
    }

    /* (SaveLocal) Keeps the better of the new and the saved score of username in scene; order sorts better scores first */
    public static void SaveLocal(string scene, string username, int score, IComparer<LeaderboardEntry> order)
    {
        LocalScores local = Read();
        // Find returns the first match. SaveLocal only adds an entry when there is none, so there
        // is never a second one.
        LocalScore saved = local.scores.Find(s => s.scene == scene && s.username == username);
        if (saved == null)
        {
            local.scores.Add(new LocalScore { scene = scene, username = username, score = score });
        }
        else if (order.Compare(new LeaderboardEntry(username, score), new LeaderboardEntry(username, saved.score)) < 0)
        {
            // A result below zero means the new score sorts before the saved one, so it is better.
            // A tie keeps the saved score.
            saved.score = score;
        }
        // The whole file is rewritten on every call, even when nothing changed.
        File.WriteAllText(FilePath(), JsonUtility.ToJson(local));
    }
}
