using UnityEngine;

/// <summary>
/// Idle state: it only sets the idle animation and does nothing per frame. A request for Idle keeps
/// this instance, because the switch has no Idle case.
/// </summary>
public class EnemyIdleState : IEnemyState
{
    private EnemyController enemyController;

    public EnemyIdleState(EnemyController enemyController)
    {
        this.enemyController = enemyController;
        // Set animation to idle state
        enemyController.animator.SetInteger("State", 1);

    }

    public void SwitchToState(EnemyState state)
    {

        switch(state)
        {
            case EnemyState.Cruise:
                enemyController.state = new EnemyCruiseState(enemyController);
                break;
            case EnemyState.Follow:
                enemyController.state = new EnemyFollowState(enemyController);
                break;
            case EnemyState.Attack:
                // The attack state returns to Idle when it finishes.
                enemyController.state = new EnemyAttackState(enemyController, EnemyState.Idle);
                break;
        }
    }

    public void Update() 
    {
    }
}
