using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/* (LeaderboardClient) Talks to the leaderboard web service at LEADERBOARD_URL (default http://localhost:5080/):
 * GET  {base}leaderboards/{board} answers LeaderboardResponse JSON;
 * POST {base}leaderboards/{board} with a LeaderboardEntry JSON body adds a score.
 * Failures (no service, a non-success status) throw; the callers catch them */
public static class LeaderboardClient
{
    /// <summary>
    /// One shared HttpClient serves every call, so connections are reused rather than opened per
    /// request.
    /// </summary>
    private static readonly HttpClient client = new HttpClient();

    public static async Task<List<LeaderboardEntry>> GetScores(string board)
    {
        HttpResponseMessage response = await client.GetAsync(BoardAddress(board));
        response.EnsureSuccessStatusCode();
        string json = await response.Content.ReadAsStringAsync();
        // The scores list sits inside the leaderboard object of the response JSON.
        return JsonUtility.FromJson<LeaderboardResponse>(json).leaderboard.scores;
    }

    public static async Task AddScore(string board, string username, int score)
    {
        string json = JsonUtility.ToJson(new LeaderboardEntry(username, score));
        HttpResponseMessage response = await client.PostAsync(BoardAddress(board), new StringContent(json, Encoding.UTF8, "application/json"));
        response.EnsureSuccessStatusCode();
    }

    // Board names have spaces ("Challenge Level 1"): escape them
    private static Uri BoardAddress(string board)
    {
        string baseAddress = Environment.GetEnvironmentVariable("LEADERBOARD_URL") ?? "http://localhost:5080/";
        // Escaping gives, for example, "Challenge Level 1" as "Challenge%20Level%201".
        return new Uri(new Uri(baseAddress), "leaderboards/" + Uri.EscapeDataString(board));
    }
}
