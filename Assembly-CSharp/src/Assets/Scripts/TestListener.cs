/*
 * Logs a message when the level-end event fires, subscribing in Start and unsubscribing in
 * OnDestroy so the event stops calling a destroyed component.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
    public class TestListener : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            EndLevelEventManager.RaiseLevelEnd += HandleLevelEndEvent;
        }

        void OnDestroy()
        {
            EndLevelEventManager.RaiseLevelEnd -= HandleLevelEndEvent;
        }

        private void HandleLevelEndEvent(object sender, EventArgs e)
        {
            Debug.Log("End level");
        }
    }
}
