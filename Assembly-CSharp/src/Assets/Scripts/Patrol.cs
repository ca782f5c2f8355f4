/*
 * Drives a NavMesh agent around a loop of transforms, moving to the next point on arrival, and
 * plays an attack animation when Space is pressed.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts {
    class Patrol : MonoBehaviour
    {
        public Transform[] points = new Transform[0];
        int destPoint = 0;
        int attackHash = Animator.StringToHash("Attack");
        NavMeshAgent agent;
        Animator anim;

        public void SetPath(Transform[] points)
        {
            this.points = points;
        }

        /// <summary>
        /// Must run before Update, which uses agent, and needs a non-empty points array plus
        /// Animator and NavMeshAgent components. The first destination is the warp point itself, so
        /// the agent arrives at once and moves on to points[1].
        /// </summary>
        public void StartEnemy()
        {
            anim = this.GetComponent<Animator>();
            anim.SetBool("Move", true);
            agent = this.GetComponent<NavMeshAgent>();
            agent.Warp(points[0].position);
            NextPoint();
        }

        void NextPoint()
        {
            if (points.Length == 0)
                return;

            agent.destination = points[destPoint].position;

            // Wraps around: with three points the order is 0, 1, 2, 0.
            destPoint = (destPoint + 1) % points.Length;
        }

        // Update is called once per frame
        void Update()
        {
            // Choose the next destination point when the agent gets
            // close to the current one.
            if (!agent.pathPending && agent.remainingDistance < 0.5f) 
            {
                NextPoint();
            }
            // Uses the cached attackHash rather than looking up the trigger name each press.
            if (Input.GetKeyDown(KeyCode.Space)) 
            {
                Attack();
            }


        }

        void Attack() 
        {
            anim.SetTrigger(attackHash);
        }
    }
}
