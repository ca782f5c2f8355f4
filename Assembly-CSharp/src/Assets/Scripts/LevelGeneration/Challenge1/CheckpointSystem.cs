/*
 * Sits on the player and moves its respawn point to any Checkpoint-tagged trigger it enters.
 */
using UnityEngine;

public class CheckpointSystem : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Checkpoint"))
        {
            gameObject.GetComponent<player_1_move_input>().SetRespawnPoint(other.gameObject.transform.position);
        }
    }
}
