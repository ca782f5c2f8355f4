/*
 * Ground that clears modifiers left by an earlier hazard, then turns off jumping for the player.
 */
using UnityEngine;

public class NoJumpHazard : MonoBehaviour, IHazard
{
    public string GetHazardType()
    {
        return "NoJump";
    }

    public void OnHazard(GameObject player)
    {

        player.GetComponent<player_1_move_input>().ResetPlayerMods();
        player.GetComponent<player_1_move_input>().CanPlayerJump(false);

    }
}
