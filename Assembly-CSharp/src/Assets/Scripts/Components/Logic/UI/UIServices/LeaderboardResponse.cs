/*
 * Serializable shape of a leaderboard reply: a leaderboard object that holds a list of score
 * entries.
 */
using System.Collections.Generic;

[System.Serializable]
public struct LeaderboardResponse
{
    public Scores leaderboard;

    [System.Serializable]
    public struct Scores
    {
        public List<LeaderboardEntry> scores;
    }
}
