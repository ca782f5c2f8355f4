/*
 * Chase state: it steers the NavMeshAgent toward the controller's target, and repaths only after
 * the target has moved more than one unit from the last destination set.
 */
using UnityEngine;

public class EnemyFollowState : IEnemyState
{
    private const float DestinationUpdateDistance = 1.0f;
    private const float AttackDistance = 0.5f;
    private EnemyController enemyController;
    /// <summary>
    /// Starts as the zero vector, so the first update sets a destination unless the target is
    /// within one unit of the origin.
    /// </summary>
    private Vector3 currentDestination;


    public EnemyFollowState(EnemyController enemyController)
    {
        this.enemyController = enemyController;

        // Set animation to follow state
        enemyController.animator.SetInteger("State", 2);

    }

    public void SwitchToState(EnemyState state)
    {
        switch (state)
        {
            case EnemyState.Idle:
                enemyController.state = new EnemyIdleState(enemyController);
                break;
            case EnemyState.Cruise:
                enemyController.state = new EnemyCruiseState(enemyController);
                break;
            case EnemyState.Attack:
                enemyController.state = new EnemyAttackState(enemyController, EnemyState.Follow);
                break;
            // Already following, so the current instance and its destination are kept.
            case EnemyState.Follow:
                break;
        }
    }

    public void Update()
    {
        // A null target leaves the agent heading for its last destination.
        if (enemyController.target != null)
        {
            if (Vector3.Distance(currentDestination, enemyController.target.transform.position) > DestinationUpdateDistance)
            {
                currentDestination = enemyController.target.transform.position;
                enemyController.navMeshAgent.destination = currentDestination;
            }
        }
    }
}
