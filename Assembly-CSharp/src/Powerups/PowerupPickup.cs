using UnityEngine;

namespace Powerups {
    public enum PowerupKind { KillEnemy, DoubleJump, WallJump, Health, FullHealth, MaxHealth }

    // Sits on each powerup object ("Kill Enemy", "Double Jump", "Wall Jump", "Health", "Full Health", "Max Health")
    public class PowerupPickup : MonoBehaviour {
        public PowerupKind kind;
        // seconds the kill enemy and double jump powerups last
        public int timer = 10;

        //gives the player's machine the state of this powerup's kind
        public void SetMachineState(PowerupStateMachine machine) {
            // MaxHealth, and any value without its own case, falls to the last arm. Only the kill
            // enemy and double jump states get timer.
            machine.SetState(kind switch {
                PowerupKind.KillEnemy => new KillEnemyState(timer),
                PowerupKind.DoubleJump => new DoubleJumpState(timer),
                PowerupKind.WallJump => new WallJumpState(),
                PowerupKind.Health => new HealthState(),
                PowerupKind.FullHealth => new FullHealthState(),
                _ => new MaxHealthState(),
            });
        }
    }
}
