/*
 * On each physics step it casts one unit down from the player to find Hazard-tagged ground. It
 * applies a hazard's effect when the type under the player changes, and it resets the player's
 * modifiers on stepping onto normal ground.
 */
using UnityEngine;

public class DetectHazard : MonoBehaviour
{
    private string hazardType = "Normal";

    private IHazard hazard;

    private void FixedUpdate()
    {
        RaycastHit hit;

        // Detect Hazard
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out hit, 1) && hit.collider.gameObject.tag == "Hazard")
        {
            hazard = hit.collider.gameObject.GetComponent<IHazard>();
            // Check if hazard is new
            if (!hazardType.Equals(hazard.GetHazardType()))
            {
                hazardType = hazard.GetHazardType();
                hazard.OnHazard(gameObject);
            }
            // If still in fall hazard
            else if (hazard.GetHazardType().Equals("Fall"))
            {
                // Fall is reapplied on every step; FallHazard guards itself so its fall starts
                // only once.
                hazard.OnHazard(gameObject);
            }
        }
        else
        {
            // Check if hazard changes
            if (!hazardType.Equals("Normal"))
            {
                hazardType = "Normal";
                gameObject.GetComponent<player_1_move_input>().ResetPlayerMods();
            }
        }
    }
}
