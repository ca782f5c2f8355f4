/// <summary>
/// A username and score, serialized to JSON by JsonUtility for the leaderboard service.
/// </summary>
[System.Serializable]
public struct LeaderboardEntry
{
    public string Username;
    public int Score;

    public LeaderboardEntry(string username, int score)
    {
        Username = username;
        Score = score;
    }
}
