/*
 * Patrol state: it walks the NavMeshAgent around the enemy's followPath queue, moving each reached
 * waypoint to the back so the route loops.
 */
using UnityEngine;

public class EnemyCruiseState : IEnemyState
{
    private EnemyController enemyController;
    private const float DestinationError = 1f;

    public EnemyCruiseState(EnemyController enemyController)
    {
        this.enemyController = enemyController;

        // Set animation to cruise state
        enemyController.animator.SetInteger("State", 2);

        // Set starting point as destination
        enemyController.navMeshAgent.destination = enemyController.followPath.Peek();
    }

    public void SwitchToState(EnemyState state)
    {
        switch (state)
        {
            case EnemyState.Idle:
                enemyController.state = new EnemyIdleState(enemyController);
                break;
            case EnemyState.Follow:
                enemyController.state = new EnemyFollowState(enemyController);
                break;
            case EnemyState.Attack:
                // The attack state remembers Cruise so it can return here when it is done.
                enemyController.state = new EnemyAttackState(enemyController, EnemyState.Cruise);
                break;
            case EnemyState.Cruise:
                break;
        }
    }

    public void Update() 
    {
    

        // Within one unit of the front waypoint, that waypoint moves to the back. Example: A, B, C
        // becomes B, C, A, and the agent heads for B. With a single waypoint the enemy stays put.
        if ((enemyController.followPath.Peek() - enemyController.transform.position).magnitude < DestinationError)
        {
            enemyController.followPath.Enqueue(enemyController.followPath.Dequeue());
            enemyController.navMeshAgent.destination = enemyController.followPath.Peek();

        }
        
    }
}
