using System.Threading.Tasks;
using UnityEngine;
using Random = System.Random;

/* The Lane class handles the 4 starting modules and the one free exit module
 * It places all the other modules and then adds powerups, hazards, collectible, and walls as needed
 */
public class Lane : MonoBehaviour
{
    private GameObject[] moduleObjects;
    private GameObject portalModuleObject;

    public GameObject wall;
    public AddressObjectList powerups;
    public AddressObjectList hazards;
    public Theme theme;

    Random rng = new Random();

    //Creates 4 start modules, then the requested number of modules, then 1 free exit module
    public async Task Generate(int modules, Theme theme)
    {
        this.theme = theme;
        // The slots are 4 start modules, the requested modules, one more start copy and the
        // portal. For example, 5 modules gives 11 slots: 0..3 start, 4..8 generated, 9 start copy,
        // 10 portal.
        this.moduleObjects = new GameObject[4 + modules + 1 + 1];

        var startModule = await theme.startModule.ToGameObject();
        startModule.transform.SetParent(this.transform);
        moduleObjects[0] = startModule;
        int modulesGenerated = 1;

        for (; modulesGenerated < 4; modulesGenerated++)
        {
            // Copied before any content is placed, so each copy gets its own floor, powerups and
            // hazards.
            moduleObjects[modulesGenerated] = Instantiate(startModule, this.transform);
        }

        for (int i = 0; i < modules; i++)
        {
            var module = await theme.GetModule().ToGameObject();
            module.transform.SetParent(this.transform);
            moduleObjects[modulesGenerated++] = module;
        }

        moduleObjects[moduleObjects.Length - 2] = Instantiate(startModule, this.transform);

        this.portalModuleObject = await theme.portalModule.ToGameObject();
        this.portalModuleObject.transform.SetParent(this.transform);
        moduleObjects[moduleObjects.Length - 1] = portalModuleObject;

        for (int i = 0; i < this.moduleObjects.Length; i++)
        {
            var moduleObject = this.moduleObjects[i];
            // Modules are 10 apart along z, starting at -10. With 11 slots, the portal sits at 90.
            moduleObject.transform.localPosition = new Vector3(0, 0, 10 * i - 10);
            PlaceFloor(moduleObject, theme);
            PlaceWall(moduleObject);
            // The awaits run modules one at a time. Each is activated only after its content is
            // placed.
            await PlacePowerups(moduleObject);
            await PlaceHazards(moduleObject);
            PlaceCollectibles(moduleObject, theme);
            moduleObject.SetActive(true);
        }
    }

    //Places floors underneath the modules, and sets the floor height by 0.4 to adjust for height/fit
    private void PlaceFloor(GameObject module, Theme theme)
    {
        var floor = Instantiate(theme.floor, module.transform);
        floor.transform.localPosition = new Vector3(0, 0.4f, 0);
    }

    private void PlaceWall(GameObject module)
    {
        var wallObject = Instantiate(wall, module.transform);
        wallObject.transform.localPosition = new Vector3(5.5f, 0, 0);
    }

    //Assigning powerups to their proper locations on modules
    private async Task PlacePowerups(GameObject module)
    {
        foreach (Transform transform in module.transform)
        {
            // Each PowerupLocation marker is replaced half the time. A marker that is not replaced
            // stays.
            if (transform.tag == "PowerupLocation" && rng.NextDouble() < 0.5)
            {
                if (powerups == null)
                {
                    continue;
                }

                // Destroy takes effect at the end of the frame, so localPosition is still readable
                // below.
                Destroy(transform.gameObject);

                var oldPos = transform.localPosition;
                var powerUpObjects = await powerups.GetGameObjects();
                var index = rng.Next(powerUpObjects.Count);

                var powerup = Instantiate(powerUpObjects[index], module.transform);
                powerup.transform.localPosition = oldPos;
            }
        }
    }

    private async Task PlaceHazards(GameObject module)
    {
        foreach (Transform transform in module.transform)
        {
            if (transform.tag == "HazardInfo")
            {
                // HazardInfo markers are always removed. Three in four get hazards.
                Destroy(transform.gameObject);

                if (rng.NextDouble() < 0.75)
                {
                    if (hazards == null)
                    {
                        continue;
                    }

                    // The marker's scale times 5 in each direction gives the area. For example, a
                    // marker at x 0 with x scale 0.2 spans -1..1 and gets hazards at -0.5 and 0.5.
                    var start = transform.localPosition - transform.localScale * 5;
                    var end = transform.localPosition + transform.localScale * 5;

                    var hazardObjects = await hazards.GetGameObjects();
                    // One hazard type fills the whole area.
                    var index = rng.Next(hazardObjects.Count);

                    for (float x = start.x; x < end.x; x++)
                    {
                        for (float z = start.z; z < end.z; z++)
                        {
                            var hazard = Instantiate(hazardObjects[index], module.transform);
                            hazard.transform.localPosition = new Vector3(x + 0.5f, 0.5f, z + 0.5f);
                        }
                    }
                }
            }
        }
    }

    private void PlaceCollectibles(GameObject module, Theme theme)
    {
        foreach (Transform transform in module.transform)
        {
            if (transform.tag == "CollectibleLocation")
            {
                // An 85% chance of a coin. A marker that gets no coin stays.
                if (rng.NextDouble() < 0.85)
                {
                    var pos = transform.localPosition;
                    Destroy(transform.gameObject);

                    var coin = Instantiate(theme.collectiblePrefab, module.transform);
                    coin.transform.localPosition = pos;
                }
            }
        }
    }

    /* (PlaceExitPortals) Takes the previous and current lane and generates portal locations on the end lane module 
     * It is also called when the laneCount compresses OR expands, and the lane ends up being the final index */
    public void PlaceExitPortals(int currentLane, int laneCount)
    {
        portal_pair[] portalPairs = this.portalModuleObject.GetComponentsInChildren<portal_pair>();

        // Adding laneCount keeps the index non-negative. For example, lane 0 of 3 exits to 2 and
        // 1. The portal module needs at least two portal_pair children.
        portalPairs[0].ChangeExitLane((currentLane - 1 + laneCount) % laneCount);
        portalPairs[1].ChangeExitLane((currentLane + 1 + laneCount) % laneCount);
    }

    /* (DeleteAllModules) Destroys all the modules being used for the lane (i.e. destroys the lane) */
    public async Task DeleteAllModules()
    {
        foreach (GameObject module in moduleObjects)
        {
            DestroyImmediate(module);
            // Yields between destroys, so the work spreads over several frames.
            await Task.Yield();
        }
    }
}
