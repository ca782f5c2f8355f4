/*
 * Counts a collectible when this object's trigger touches one. It adds one to the saved coin
 * total, plays a sound and a particle effect, removes the collectible and raises
 * CollectibleCollected for listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class Collector : MonoBehaviour
{
    public static event System.Action CollectibleCollected;

    void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Collectible"))
        {
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 1);

            // The coroutine runs on this object, so destroying the collectible on the next line
            // does not stop it; the effect appears at the collector's position.
            StartCoroutine(MakePickupParticle());
            Destroy(collider.gameObject);

            FindObjectOfType<AudioManager>().Play("Collect");
            
            CollectibleCollected();
        }
    }

    private IEnumerator MakePickupParticle()
    {


        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>("CoinPickupPFX");
        yield return handle;

        if (handle.Result != null)
        {
            Instantiate(handle.Result, gameObject.transform.position, Quaternion.identity);
        }
    }
}
