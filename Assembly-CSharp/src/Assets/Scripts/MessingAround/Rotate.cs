using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float speed;

    // Update is called once per frame
    void Update()
    {
        // speed is in degrees per second about local X. Scaling by deltaTime keeps it independent
        // of frame rate.
        Vector3 rotation = Vector3.right * Time.deltaTime * speed;
        transform.Rotate(rotation);
    }
}
