/*
 * Attack state of the enemy state machine. It sets the attack animation, ignores further attack
 * requests, and after a fixed number of updates hands control back to the state it was created
 * from.
 */
using UnityEngine;

public class EnemyAttackState : IEnemyState
{
    private EnemyController enemyController;
    private EnemyState previousState;

    private const int AttackFrames = 10;
    private int currentFrames = 0;

    public EnemyAttackState(EnemyController enemyController, EnemyState previousState)
    {
        this.enemyController = enemyController;
        this.previousState = previousState;
        
        // Set animation to attack state
        enemyController.animator.SetInteger("State", 3);
    }
    
    public void SwitchToState(EnemyState state)
    {
        switch (state)
        {
            case EnemyState.Cruise:
                enemyController.state = new EnemyCruiseState(enemyController);
                break;
            case EnemyState.Follow:
                enemyController.state = new EnemyFollowState(enemyController);
                break;
            case EnemyState.Idle:
                enemyController.state = new EnemyIdleState(enemyController);
                break;
        }
    }

    public void Update()
    {

        // Wait a set amount of frames then switch back to the previous state
        if (currentFrames == AttackFrames)
        {
            // Update runs with currentFrames at 0 through 10, so the switch happens on the
            // eleventh call.
            SwitchToState(previousState);
        }
        currentFrames++;
    }
}
