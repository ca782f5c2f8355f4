using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FallHazard : MonoBehaviour, IHazard
{
    public float beforeFallTime = 1;
    public float fallKillDistance = 5;

    private bool falling;

    // A fall under way (from the first step on until the platform is back) and its respawn
    private bool fallStarted;
    private bool respawning;

    private float fallKillFinal;

    private Vector3 originalPos;

    private void Start()
    {
        // Calculate position for kill plane
        fallKillDistance = gameObject.transform.position.y - fallKillDistance;
        originalPos = gameObject.transform.position;
    }

    public string GetHazardType()
    {
        return "Fall";
    }

    public void OnHazard(GameObject player)
    {
        // Touches during a fall or its respawn are ignored until FallRespawn clears fallStarted.
        if (!fallStarted)
        {
            fallStarted = true;
            StartCoroutine(FallStatus());
        }
    }

    IEnumerator FallStatus()
    {
        // Wait amount of time before starting fall
        falling = false;

        yield return new WaitForSeconds(beforeFallTime);

        falling = true;
    }

    IEnumerator FallRespawn()
    {
        // Wait amount of time before respawning
        yield return new WaitForSeconds(5f);

        gameObject.transform.position = originalPos;

        falling = false;
        fallStarted = false;
        respawning = false;
    }

    private void FixedUpdate()
    {
        
        if (falling)
        {
            // Falling logic
            gameObject.transform.Translate(0, -0.1f, 0);


            // Check if object under kill plane, if so "respawn"
            if(gameObject.transform.position.y < fallKillDistance && !respawning)
            {
                // respawning keeps another respawn from starting each step while the platform
                // keeps falling through the 5 second wait.
                respawning = true;
                StartCoroutine(FallRespawn());
            }
        }
    }
}
