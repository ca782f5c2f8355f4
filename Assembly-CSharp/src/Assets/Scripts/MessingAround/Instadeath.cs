/*
 * Sets the health of any Player-tagged object that collides with this one to zero.
 */
using UnityEngine;

public class Instadeath : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            collision.gameObject.GetComponent<HealthSystem>().SetZeroHealth();
        }
    }
}
