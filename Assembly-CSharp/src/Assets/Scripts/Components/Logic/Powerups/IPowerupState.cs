/*
 * State contract for PowerupStateMachine: each state exposes a timer and receives the machine on
 * enter, update and exit.
 */
using UnityEngine;

namespace Powerups {
    public interface IPowerupState
    {
        int Timer { get; }
        void Enter(PowerupStateMachine machine);
        void Update(PowerupStateMachine machine);
        void Exit(PowerupStateMachine machine);
    }
}
