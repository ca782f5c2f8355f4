/*
 * Keeps one power-up as a child of this object: one is spawned at start, and whenever no child is
 * left another appears five seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChallengeLevelPowerUpSpawner : MonoBehaviour
{
    public GameObject powerup;
    public GameObject spawnedPowerup;

    // Start is called before the first frame update
    void Start()
    {
        spawnedPowerup = Instantiate(powerup, gameObject.transform.position, Quaternion.Euler(-90,0,0));
        spawnedPowerup.transform.parent = gameObject.transform;
    }

    IEnumerator Respawn()
    {

        yield return new WaitForSeconds(5f);

        // Update starts a coroutine on every frame that has no child, so this recheck lets only
        // the first one to finish spawn; later ones find the new child and do nothing.
        if (gameObject.transform.childCount < 1)
        {
            spawnedPowerup = Instantiate(powerup, gameObject.transform.position, Quaternion.Euler(-90, 0, 0));
            spawnedPowerup.transform.parent = gameObject.transform;

        }
    }

    // Update is called once per frame
    void Update()
    {

        if (gameObject.transform.childCount < 1)
        {
            StartCoroutine(Respawn());
        }

    }
}
