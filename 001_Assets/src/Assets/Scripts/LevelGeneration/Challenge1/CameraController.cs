using UnityEngine;

public class CameraController : MonoBehaviour
{
    GameObject camera1;
    GameObject camera2;
    int enemiesInRange;

    // Start is called before the first frame update
    void Start()
    {
        camera1 = transform.GetChild(0).gameObject;
        camera2 = transform.GetChild(1).gameObject;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            enemiesInRange++;
            Debug.Log("Enemy entered zone");
        }

        if(enemiesInRange >= 1)
        {
            camera2.SetActive(true);
            camera1.SetActive(false);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            enemiesInRange--;
            Debug.Log("Enemy left zone");
        }

        if (enemiesInRange < 1)
        {
            camera1.SetActive(true);
            camera2.SetActive(false);
        }
    }
}
