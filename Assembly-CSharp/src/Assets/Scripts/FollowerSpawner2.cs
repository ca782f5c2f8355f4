/*
 * Spawns one follower enemy on a timer at scene start and again after each level end. GenerateMaze
 * waits one second and rebuilds the NavMesh on the object tagged NavMesh. Two seconds later it
 * loads the Enemy-labelled assets through Addressables. The callback instantiates the first asset
 * under this spawner, aims it at the Player and warps it to (35, 1.3, 60). ResetLevel, bound to
 * the static level-end event, reruns the chain and returns the player to (40, 1, 50).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Assets.Scripts
{
    public class FollowerSpawner2 : MonoBehaviour
    {
        private System.Random rand;
        public GameObject navMeshPlane;
        // Start is called before the first frame update
        void Start()
        {
            GenerateMaze();
            EndLevelEventManager.RaiseLevelEnd += ResetLevel;
        }
        void OnDestroy()
        {
            // The level-end event is static, so leaving this handler attached would keep calling a
            // destroyed component.
            EndLevelEventManager.RaiseLevelEnd -= ResetLevel;
        }
        public void GenerateMaze()
        {
            StartCoroutine(GenerateNavMesh());
        }
        IEnumerator GenerateNavMesh()
        {
            yield return new WaitForSeconds(1f);
            // Baking comes first because Warp can only place the new agent on an existing NavMesh.
            GameObject.FindGameObjectWithTag("NavMesh").GetComponent<NavMeshSurface>().BuildNavMesh();
            PlaceEnemy(0);
        }

        void PlaceEnemy(int count)
        {
            // Timing from GenerateMaze is the 1 s wait plus these 2 s, so the enemy appears about
            // 3 s later, plus load time.
            StartCoroutine(PlaceFollower(1, 2f));
        }

        void EnemyLoadDone(AsyncOperationHandle<IList<GameObject>> obj, EnemyState state, Transform start = null, Transform end = null)
        {

            GameObject enemy = Instantiate(obj.Result[0]); //requires the label for the prefab be part of the target groups
            enemy.transform.SetParent(transform);
            if (state == EnemyState.Cruise)
            {
                var controller = enemy.GetComponent<EnemyController>();
                controller.target = GameObject.FindGameObjectWithTag("Player");
                Queue<Vector3> cruisePath = new Queue<Vector3>();
                cruisePath.Enqueue(start.position);
                cruisePath.Enqueue(end.position);
                controller.followPath = cruisePath;
                controller.navMeshAgent.Warp(end.position);
                controller.state.SwitchToState(EnemyState.Cruise);
                return;
            }
            if (state == EnemyState.Follow)
            {
                var controller = enemy.GetComponent<EnemyController>();
                controller.target = GameObject.FindGameObjectWithTag("Player");
                controller.state.SwitchToState(EnemyState.Follow);
                controller.navMeshAgent.Warp(new Vector3(35, 1.3f, 60));
            }
        }
        IEnumerator PlaceFollower(int numEnemies, float delay)
        {
            yield return new WaitForSeconds(delay);
            Addressables.LoadAssetsAsync<GameObject>("Enemy", null).Completed += (handle) =>
            {
                EnemyLoadDone(handle, EnemyState.Follow);
            };
        }
        void ResetLevel(object sender, EndLevelEventManager.LevelEndEventArgs e)
        {
            GenerateMaze();
            
            var characterController = e.playerGameObject.GetComponent<CharacterController>();
            // Disabling the CharacterController keeps it from overriding the direct position write
            // that follows.
            characterController.enabled = false;
            characterController.transform.position = new Vector3(40, 1, 50);
            characterController.enabled = true;
        }

    }
}
