/*
 * Holds the player's active powerup state, forwards each frame to it, and swaps states when the
 * player touches a Powerup-tagged trigger. On pickup it plays a sound, raises the static
 * PowerupCollected event, lights the matching particle child on the Player, spawns a pickup effect
 * and destroys the pickup. SetState exits the old state and enters the new one. For a positive
 * Timer it schedules Reset, which hides every Player particle and clears the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Powerups {
    public class PowerupStateMachine : MonoBehaviour {
        [SerializeField]
        private IPowerupState currentState;
        public static event Action PowerupCollected;
        // Update is called once per frame
        void Update() {
            currentState?.Update(this);
        }
        //powerups
        private void OnTriggerEnter(Collider other) {
            if (other.CompareTag("Powerup")) {
                other.GetComponent<PowerupPickup>().SetMachineState(this);
                // The name is copied as a string before Destroy runs. The matches below need exact
                // names carrying Unity's (Clone) suffix.
                StartCoroutine(MakePickupParticle(other.name));
                FindObjectOfType<AudioManager>().Play("PowerUp");
                PowerupCollected();
                Destroy(other.gameObject);
            }
        }
        public void SetState(IPowerupState state) {
            currentState?.Exit(this);
            currentState = state;
            // CancelInvoke drops any pending Reset from the previous state. With a 5 s state
            // entered at t=0 and another 5 s state at t=3, Reset runs only at t=8.
            CancelInvoke();
            currentState.Enter(this);
            if (state.Timer > 0) {
                Invoke(nameof(Reset), currentState.Timer);
            }
        }
        void Reset() {
            ClearEffect();
            currentState.Exit(this);
            currentState = null;
        }
        private void ClearEffect() {
            ParticleSystem[] pfx = GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<ParticleSystem>(true);
            foreach (ParticleSystem p in pfx) {
                p.gameObject.SetActive(false);
            }
        }
        private IEnumerator MakePickupParticle(string powerUp) {
            AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>("PowerUpPickupPFX");
            yield return handle;
            ParticleSystem[] pfx = GameObject.FindGameObjectWithTag("Player").GetComponentsInChildren<ParticleSystem>(true);
            foreach (var p in pfx) {
                //set kill pfx
                if (powerUp.Equals("Kill Enemy(Clone)") && p.name.Equals("kill")) {
                    p.gameObject.SetActive(true);
                }
                //set doubleJump pfx
                if (powerUp.Equals("Double Jump(Clone)") && p.name.Equals("doubleJump")) {
                    p.gameObject.SetActive(true);
                }
                //wall jump
                if (powerUp.Equals("Wall Jump(Clone)") && p.name.Equals("wallJump")) {
                    p.gameObject.SetActive(true);
                }
            }
            if (handle.Result != null) {
                Instantiate(handle.Result, this.gameObject.transform.position, Quaternion.identity);
            }
        }
    }
}
