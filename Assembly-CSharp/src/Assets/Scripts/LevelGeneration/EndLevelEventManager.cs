/*
 * Ends a level when the player reaches this trigger: it pauses time, plays the win sound and
 * raises RaiseLevelEnd. Update then waits until InGameMenu.continueToNext is set, raises the event
 * a second time, unpauses and removes this object. isEnd is a static flag that other code can
 * read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class EndLevelEventManager : MonoBehaviour
{
    public static event System.EventHandler<LevelEndEventArgs> RaiseLevelEnd;
    public static bool isEnd;

    Collider finishPoint;

    void Start()
    {
        isEnd = false;
        StartCoroutine(MakeClearParticle());
    }

    private void Update()
    {
        // Update still runs while Time.timeScale is 0, so this polling works during the pause.
        if (finishPoint != null && InGameMenu.continueToNext)
        {

            RaiseLevelEnd?.Invoke(this, new LevelEndEventArgs(finishPoint.gameObject));

            // Destroy takes effect at the end of the frame, so the resets below still run.
            Destroy(gameObject);
            InGameMenu.continueToNext = false;

            finishPoint = null;
            Time.timeScale = 1;
        }
    }

    private void OnTriggerEnter(Collider other)
    {

        if (other.gameObject.CompareTag("Player"))
        {
            Cursor.visible = true;

            FindObjectOfType<AudioManager>().Play("Win");

            isEnd = true;
            Time.timeScale = 0;
            finishPoint = other;
            RaiseLevelEnd(this, new LevelEndEventArgs(other.gameObject));
        }
    }

    private IEnumerator MakeClearParticle()
    {


        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>("LevelClearPFX");
        yield return handle;

        if (handle.Result != null)
        {
            Instantiate(handle.Result, gameObject.transform.position, Quaternion.identity);
        }
    }

    public class LevelEndEventArgs : System.EventArgs
    {
        public GameObject playerGameObject;
        /// <summary>
        /// Not set by the constructor; it stays 0 unless a sender or subscriber assigns it.
        /// </summary>
        public float completionTime;

        public LevelEndEventArgs(GameObject playerGameObject)
        {
            this.playerGameObject = playerGameObject;
        }
    }

}
