/*
 * Swaps between two child cameras depending on whether any Enemy-tagged collider is inside this
 * object's trigger. Trigger events keep a list of the enemies in range: the first enemy in shows
 * the second camera, and the last one out brings back the first.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    GameObject camera1;
    GameObject camera2;
    List<Collider> enemiesInRange = new List<Collider>();

    // Start is called before the first frame update
    void Start()
    {
        // Child order matters: child 0 is the default view, and child 1 is the view shown while
        // enemies are in range.
        camera1 = transform.GetChild(0).gameObject;
        camera2 = transform.GetChild(1).gameObject;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            enemiesInRange.Add(other);
            Debug.Log("Enemy entered zone");
        }

        if(enemiesInRange.Count >= 1)
        {
            camera2.SetActive(true);
            camera1.SetActive(false);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            enemiesInRange.Remove(other);
            Debug.Log("Enemy left zone");
        }

        if (enemiesInRange.Count < 1)
        {
            camera1.SetActive(true);
            camera2.SetActive(false);
        }
    }

    // An enemy destroyed inside the zone (e.g. jumped on) sends no exit
    void Update()
    {
        if (enemiesInRange.RemoveAll(enemy => enemy == null) > 0 && enemiesInRange.Count < 1)
        {
            camera1.SetActive(true);
            camera2.SetActive(false);
        }
    }
}
