using UnityEngine;

/* (Timer) Counts the game seconds (paused with Time.timeScale) while its object is active; UI shows them */
public class Timer : MonoBehaviour
{
    public float time;

    void Update()
    {
        // deltaTime is scaled, so it is zero when Time.timeScale is 0 and pauses do not count.
        time += Time.deltaTime;
    }
}
