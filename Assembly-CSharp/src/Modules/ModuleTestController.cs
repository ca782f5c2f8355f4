using UnityEngine;

public class ModuleTestController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
       // Loads one fixed module file once at start.
       Module.DeserializeJsonFile("Assets/Modules/1.json");
    }

    // Update is called once per frame
    void Update()
    {
    }



}
