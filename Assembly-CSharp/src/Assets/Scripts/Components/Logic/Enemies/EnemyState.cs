/*
 * Enemy behaviour states, plus a contract for per-frame updates and switching between states.
 */
using UnityEngine;

public enum EnemyState
{
    Idle = 0,
    Cruise = 1,
    Follow = 2,
    Attack = 3,
}

public interface IEnemyState
{
    void Update();
    void SwitchToState(EnemyState state);
}
