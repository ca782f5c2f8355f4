/*
 * Powerup effects as states of a PowerupStateMachine. PowerupPickup builds one for its kind and
 * passes it to SetState. Each state reaches the player through machine.GetComponent, so the
 * machine must share its GameObject with HealthSystem and player_1_move_input. Only KillEnemyState
 * and DoubleJumpState take a timer and undo themselves in Exit. The other four pass 0 and keep the
 * empty Exit, so their effect stays.
 */
namespace Powerups {
    /* (PowerupState) A powerup's effect on the player: Enter gives it, Exit takes it back after Timer seconds (0: it stays) */
    public abstract class PowerupState : IPowerupState
    {
        /// <summary>
        /// The effect's length in seconds, fixed at construction. PowerupPickup passes its timer
        /// field, which defaults to 10, to the two timed states.
        /// </summary>
        public int Timer { get; }

        protected PowerupState(int timer)
        {
            Timer = timer;
        }

        public abstract void Enter(PowerupStateMachine machine);

        // The effects need no work each frame
        public void Update(PowerupStateMachine machine)
        {
        }

        // Untimed effects are not taken back
        public virtual void Exit(PowerupStateMachine machine)
        {
        }
    }

    public class KillEnemyState : PowerupState
    {
        public KillEnemyState(int timer) : base(timer) { }

        public override void Enter(PowerupStateMachine machine)
        {
            machine.GetComponent<HealthSystem>().canKillEnemy();
        }

        /// <summary>
        /// Undoes Enter; without it the player would keep the power to kill enemies after the state
        /// ends.
        /// </summary>
        public override void Exit(PowerupStateMachine machine)
        {
            machine.GetComponent<HealthSystem>().canNotKillEnemy();
        }
    }

    public class DoubleJumpState : PowerupState
    {
        public DoubleJumpState(int timer) : base(timer) { }

        public override void Enter(PowerupStateMachine machine)
        {
            machine.GetComponent<player_1_move_input>().hasDoubleJump();
        }

        /// <summary>
        /// Mirrors Enter, so double jump ends together with the state.
        /// </summary>
        public override void Exit(PowerupStateMachine machine)
        {
            machine.GetComponent<player_1_move_input>().hasNoDoubleJump();
        }
    }

    public class WallJumpState : PowerupState
    {
        /// <summary>
        /// A timer of 0 and no Exit override mean wall jump is never taken back.
        /// </summary>
        public WallJumpState() : base(0) { }

        public override void Enter(PowerupStateMachine machine)
        {
            machine.GetComponent<player_1_move_input>().hasWallJump();
        }
    }

    public class HealthState : PowerupState
    {
        public HealthState() : base(0) { }

        public override void Enter(PowerupStateMachine machine)
        {
            machine.GetComponent<HealthSystem>().restoreHealth();
        }
    }

    public class FullHealthState : PowerupState
    {
        public FullHealthState() : base(0) { }

        public override void Enter(PowerupStateMachine machine)
        {
            machine.GetComponent<HealthSystem>().restoreAllHealth();
        }
    }

    public class MaxHealthState : PowerupState
    {
        public MaxHealthState() : base(0) { }

        public override void Enter(PowerupStateMachine machine)
        {
            machine.GetComponent<HealthSystem>().increaseMaxHealth();
        }
    }
}
