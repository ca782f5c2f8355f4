/*
 * Drives an enemy through a swappable state object. Each frame Update switches to attack when a
 * Player-tagged target is within one unit, counts down a timed enemy's lifetime, and passes the
 * frame to the current state unless a smoke effect is playing. States replace themselves through
 * SwitchToState and read animator, navMeshAgent, followPath and target from here. Being jumped on
 * plays a sound, raises EnemyDefeated and destroys the enemy once its death effect loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using UnityEngine.ResourceManagement.AsyncOperations;

public class EnemyController : MonoBehaviour
{
    private const float AttackDistance = 1.0f;
    /// <summary>
    /// Replaced by the states themselves when they switch; Awake starts it as idle.
    /// </summary>
    public IEnemyState state;

    public Animator animator { get; private set; }

    public GameObject target;

    /// <summary>
    /// Cruise waypoints, visited in order and cycled; it must not be empty, since the cruise state
    /// peeks at it.
    /// </summary>
    public Queue<Vector3> followPath;

    public NavMeshAgent navMeshAgent { get; private set; }

    public static event System.Action EnemyDefeated;

    private float time = 5;
    private bool active = true;
    private bool timedEnemy;

    void Awake()
    {
        animator = GetComponent<Animator>();
        navMeshAgent = GetComponent<NavMeshAgent>();
        followPath = new Queue<Vector3>();
        // Enqueue initial position of enemy so if there is no presupplied cruise path, the enemy will not go anywhere
        followPath.Enqueue(gameObject.transform.position);

        state = new EnemyIdleState(this);
    }

    public void SetTime(float time)
    {
        this.time = time;
        timedEnemy = true;
    }

    void Update() 
    {
        if (target != null)
        {
            if (Vector3.Distance(this.transform.position, target.transform.position) <= AttackDistance && target.CompareTag("Player"))
            {
                // Called every frame while the target is in range. The attack state ignores repeat
                // requests, so a new attack starts only after the previous one has handed back.
                Attack();
            }
        }


        // Stay in timed state before despawning
        if (timedEnemy)
        {
            time -= Time.deltaTime;

            // Once the timer reaches 0 this runs every frame and starts a new smoke coroutine each
            // time, until the object is destroyed when the timer reaches −1.
            if(time <= 0)
            {
                Idle();
                StartCoroutine(SmokeEffect(EnemyState.Idle));
                state.Update();
            }

            if(time <= -1f)
            {
                Destroy(this.gameObject);
            }
        }

        // active is false while SmokeEffect plays, which pauses the state machine until the smoke
        // switches to the requested state.
        if (active)
        {
            state.Update();
        }
    }

    IEnumerator AttackDelay()
    {
        yield return new WaitForSeconds(0.5f);
        state.SwitchToState(EnemyState.Follow);
    }

    private void Idle()
    {
        state.SwitchToState(EnemyState.Idle);
    }

    private void Follow()
    {
        state.SwitchToState(EnemyState.Follow);
    }

    /// <summary>
    /// The target is set before the switch so the new follow state has something to chase.
    /// </summary>
    private void Follow(GameObject target)
    {
        this.target = target;
        Follow();
    }

    private void Cruise()
    {
        state.SwitchToState(EnemyState.Cruise);
    }

    private void Cruise(Queue<Vector3> followPath)
    {
        this.followPath = followPath;
        Cruise();
    }

    private void Attack()
    {
        state.SwitchToState(EnemyState.Attack);
    }

    public void JumpedOn()
    {

        FindObjectOfType<AudioManager>().Play("DieEnemy");

        StartCoroutine(MakeDeathParticle());
        EnemyDefeated?.Invoke();
    }

    private IEnumerator MakeDeathParticle()
    {


        AsyncOperationHandle<GameObject> handle = Addressables.LoadAssetAsync<GameObject>("DeathPFX");
        yield return handle;

        if (handle.Result != null)
        {
            Instantiate(handle.Result, gameObject.transform.position, Quaternion.identity);
        }

        // Destruction waits for the effect to load, so that this coroutine, which runs on this
        // object, can place the effect first.
        Destroy(gameObject);
    }

    // Used to obsure objective spawn events
    public IEnumerator SmokeEffect(EnemyState nextState)
    {
        active = false;

        ParticleSystem[] particleChildren = GetComponentsInChildren<ParticleSystem>(true);

        ParticleSystem smoke = null;

        foreach (ParticleSystem particle in particleChildren)
        {
            if (particle.name.Equals("FX_Smoke_Black_Small_01"))
            {
                smoke = particle;
            }
        }

        smoke.gameObject.SetActive(true);

        yield return new WaitForSeconds(1.0f);

        smoke.gameObject.SetActive(false);

        state.SwitchToState(nextState);

        active = true;
    }
}
