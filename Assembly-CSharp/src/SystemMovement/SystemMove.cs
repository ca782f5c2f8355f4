/*
 * Slides this object forward in local space at a scale that StartMove sets and each portal_pair
 * warp raises by percentIncrease, capped at maxSpeed; until StartMove the scale is zero.
 */
using UnityEngine;

public class SystemMove : MonoBehaviour {
    public float speedScale = 1f;
    public float percentIncrease;
    public float maxSpeed;
    float actualSpeedScale;
    void Awake() {
        portal_pair.PlayerEntered += OnPlayerWarped;
    }

    void OnDestroy() {
        portal_pair.PlayerEntered -= OnPlayerWarped;
    }

    void OnPlayerWarped(int lane) {
        // Growth compounds: a scale of 2 with 0.1 becomes 2.2, then 2.42.
        actualSpeedScale *= 1 + percentIncrease;
        actualSpeedScale = Mathf.Min(actualSpeedScale, maxSpeed);
    }
    public void StartMove() {
        actualSpeedScale = speedScale;
    }
    // Update is called once per frame
    void Update() {
        transform.localPosition += Vector3.forward * Time.deltaTime * actualSpeedScale;
    }
}
