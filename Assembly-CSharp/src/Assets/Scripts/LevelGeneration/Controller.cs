/*
 * Moves the object from keyboard input every frame. A and D turn it one degree per frame, W moves
 * it speed units along its local right axis, and each Space press pushes its Rigidbody up.
 */
using UnityEngine;

public class Controller : MonoBehaviour
{
    // Start is called before the first frame update
    public float speed;

    void Start()
    {

    }

    void Update()
    {

        float rotation = 0.0f;
        if (Input.GetKey(KeyCode.A))
        {
            rotation = rotation - 1;
        }

        if (Input.GetKey(KeyCode.D))
        {
            rotation = rotation + 1;
        }

        transform.Rotate(new Vector3(0, rotation, 0));

        float yRotation = transform.rotation.eulerAngles.y;

        if (Input.GetKey(KeyCode.W))
        {

            // (cos y, 0, −sin y) is transform.right for a yaw of y degrees; at y = 90 the step is
            // (0, 0, −speed).
            gameObject.transform.position += new Vector3(speed * Mathf.Cos(yRotation * Mathf.Deg2Rad), 0.0f, -speed * Mathf.Sin(yRotation * Mathf.Deg2Rad));

        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            GetComponent<Rigidbody>().AddForce(new Vector3(0, 300, 0));
        }
    }

}
