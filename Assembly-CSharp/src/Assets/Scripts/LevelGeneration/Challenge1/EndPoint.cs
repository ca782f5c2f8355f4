/*
 * Only logs a debug message when a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class EndPoint : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            Debug.Log(":asd");
        }
    }
}
