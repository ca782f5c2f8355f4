/*
 * Drops this object, a child of the player, onto the first surface within 100 units below the
 * parent each physics step.
 */
using UnityEngine;

public class shadow_placer : MonoBehaviour {
    private Transform player_trs;

    private void Awake() {
        player_trs = transform.parent;
    }

    private void FixedUpdate() {
        // Casts along the parent's local down axis, so tilting the parent tilts the ray.
        if (Physics.Raycast(player_trs.position, player_trs.TransformDirection(Vector3.down), out RaycastHit hitInfo, 100f)) {
            transform.localScale = new Vector3(1f, 1f, 1f);
            transform.position = hitInfo.point;
        } else {
            // When nothing is hit, the shadow is shrunk to near-zero width rather than disabled.
            transform.localScale = new Vector3(0.00001f, 1f, 0.00001f);
        }


    }

}
