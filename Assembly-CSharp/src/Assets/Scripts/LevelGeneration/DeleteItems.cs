/*
 * Destroys any object that collides with this object or enters its trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeleteItems : MonoBehaviour
{
    public float speedScale = 0.1f;

 

    private void OnCollisionEnter(Collision collision)
    {

        Destroy(collision.gameObject);
    }

    private void OnTriggerEnter(Collider collision)
    {

        Destroy(collision.gameObject);
    }
}
