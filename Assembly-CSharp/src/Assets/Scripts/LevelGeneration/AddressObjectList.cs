/*
 * Loads every GameObject asset under the configured Addressables address or label on the first
 * call, then returns that same cached list to each later caller. It is a ScriptableObject asset,
 * so the cache lives as long as the loaded asset does.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

[CreateAssetMenu(menuName = "Addressable Object List")]
public class AddressObjectList : ScriptableObject
{
    public string address;

    private IList<GameObject> objects;

    public async Task<IList<GameObject>> GetGameObjects()
    {

        if (objects == null)
        {
            AsyncOperationHandle<IList<GameObject>> opHandle = Addressables.LoadAssetsAsync<GameObject>(address, null);

            objects = await opHandle.Task;
        }

        return objects;
    }

}
