/*
 * Teleports the player from an entry trigger to an exit pivot. The pivots are child 0 and child 1,
 * and the exit is chosen by lane. Each teleport is announced through a static event that carries
 * the exit lane.
 */
using UnityEngine;
using System;

public class portal_pair : MonoBehaviour {
    private Transform enter_pivot;
    private Transform exit_pivot;
    private int exitLane;
    public Material[] laneViewMaterials;
    private MeshRenderer exitViewPlane;

    public static event Action<int> PlayerEntered;

    private void Awake() {
        enter_pivot = transform.GetChild(0);
        exit_pivot = transform.GetChild(1);
        // Requires the entry pivot to have a grandchild at index 0,0 that has a MeshRenderer.
        exitViewPlane = enter_pivot.GetChild(0).GetChild(0).GetComponent<MeshRenderer>();
    }

    public void ChangeEnterLocation(Vector3 globalPos) {
        enter_pivot.position = globalPos;
    }

    public void ChangeExitLocation(Vector3 globalPos) {
        exit_pivot.position = globalPos;
    }

    public void ChangeExitLane(int lane) {
        // Lanes are 100 units apart on x; for example, lane 2 gives (200, 0, 5). The lane must
        // also be a valid index into laneViewMaterials.
        ChangeExitLocation(new Vector3(100*lane, 0.0f, 5));
        exitLane = lane;
        exitViewPlane.material = laneViewMaterials[exitLane];
    }

    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            // The player is inactive while its position is set and is reactivated at the exit.
            other.gameObject.SetActive(false);
            other.transform.position = exit_pivot.position;
            other.gameObject.SetActive(true);

            // Raised directly, so at least one subscriber must exist or this throws.
            PlayerEntered(exitLane);
        }
    }

}
