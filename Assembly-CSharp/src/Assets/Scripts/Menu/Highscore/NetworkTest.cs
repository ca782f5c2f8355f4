using UnityEngine;

public class NetworkTest : MonoBehaviour
{
    // Start is called before the first frame update
    async void Start()
    {
        // Fetches the Infinite scores and then posts a sample score. Any failure is only logged.
        try
        {
            Debug.Log(await LeaderboardClient.GetScores("Infinite"));
            await LeaderboardClient.AddScore("Infinite", "Sample Player", 7);
        } catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }
}
