/*
 * Ground that clears modifiers left by an earlier hazard, then calls ChangePlayerSpeed on the
 * player with 0.5.
 */
using UnityEngine;

public class SlowHazard : MonoBehaviour, IHazard
{
    public string GetHazardType()
    {
        return "Slow";
    }

    public void OnHazard(GameObject player)
    {

        player.GetComponent<player_1_move_input>().ResetPlayerMods();
        player.GetComponent<player_1_move_input>().ChangePlayerSpeed(0.5f);
    }
}
