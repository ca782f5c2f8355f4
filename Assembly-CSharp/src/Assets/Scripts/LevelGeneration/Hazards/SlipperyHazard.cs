/*
 * Ground that makes the player slippery; it resets first because DetectHazard does not reset
 * modifiers when the player moves from one hazard type to another.
 */
using UnityEngine;

public class SlipperyHazard : MonoBehaviour, IHazard
{
    public string GetHazardType()
    {
        return "Slippery";
    }

    public void OnHazard(GameObject player)
    {

        player.GetComponent<player_1_move_input>().ResetPlayerMods();
        player.GetComponent<player_1_move_input>().OnSlippery(true);

    }
}
