/*
 * Builds module objects from JSON data. Each ModuleItem names an Addressables prefab that is
 * placed once, or repeated on a grid from position to endPosition by step, then scaled to a fixed
 * size or by a factor and rotated. ToGameObject loads each item's prefab in turn and places the
 * copies under a new root that stays inactive, so the caller decides when it appears.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using System.Threading.Tasks;
using System.IO;
using System;

[Serializable]
public class ModuleItem
{
    public string address;
    public Vector3 position;
    public bool isRepeat;
    public Vector3 endPosition;
    public Vector3 step;
    public Vector3 scale;
    public bool isFixedSize;
    public Vector3 size;
    public Vector3 rotation;
}

[Serializable]
public class Module
{
    public string name;
    public List<ModuleItem> moduleItems;

    public async Task<GameObject> ToGameObject()
    {
        GameObject moduleObject = new GameObject(name);
        moduleObject.SetActive(false);

        foreach(ModuleItem moduleItem in moduleItems)
        {
            GameObject itemObject = await Addressables.LoadAssetAsync<GameObject>(moduleItem.address).Task;
            OnLoadDone(itemObject, moduleObject, moduleItem);
        }

        return moduleObject;
    }

    private void OnLoadDone(GameObject itemObject, GameObject moduleObject, ModuleItem moduleItem) 
    {
        // A single item becomes a one-cell grid: with the end equal to the start, each loop runs
        // once. This writes into the item itself.
        if (!moduleItem.isRepeat)
        {
            moduleItem.endPosition = moduleItem.position;
            moduleItem.step = Vector3.one;
        }
        //Instantiate


        for (float i = moduleItem.position.x; i <= moduleItem.endPosition.x; i = i + (moduleItem.step.x))
        {
            for (float j = moduleItem.position.y; j <= moduleItem.endPosition.y; j = j + (moduleItem.step.y))
            {
                for (float k = moduleItem.position.z; k <= moduleItem.endPosition.z; k = k + (moduleItem.step.z))
                {
                    GameObject gameObject = UnityEngine.Object.Instantiate(itemObject);

                    gameObject.transform.localPosition = new Vector3(i, j, k);

                    if (moduleItem.isFixedSize)
                    {
                        Renderer renderer = gameObject.GetComponent<Renderer>();
                        if(renderer == null)
                        renderer = gameObject.transform.GetChild(0).gameObject.GetComponent<Renderer>();
                        Vector3 rendererSize = renderer.bounds.size;
                        // Scales each axis so the bounds match size: a size of 2 over bounds of 4
                        // gives 0.5. When the root has no renderer, the first child's renderer is
                        // used.
                        gameObject.transform.localScale = new Vector3(moduleItem.size.x / rendererSize.x, moduleItem.size.y / rendererSize.y, moduleItem.size.z / rendererSize.z);
                    }
                    else
                    {
                        gameObject.transform.localScale = moduleItem.scale;
                    }

                    // joins the inactive module once sized: an inactive renderer has empty bounds
                    gameObject.transform.SetParent(moduleObject.transform);


                    // Rotation is applied after parenting, as Euler angles about the copy's own
                    // axes.
                    gameObject.transform.Rotate(moduleItem.rotation, Space.Self);
                }

            }
        }
    }

    public static Module DeserializeJsonFile(string path)
    {
        string jsonString = File.ReadAllText(path);
        return JsonUtility.FromJson<Module>(jsonString);
    }
}

public class ModuleSerializer : MonoBehaviour
{
}
