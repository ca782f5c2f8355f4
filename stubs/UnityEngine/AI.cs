// Stand-in for Unity (UnityEngine.AI, AI Navigation package): NavMeshSurface and a NavMeshAgent that walks straight lines.
namespace UnityEngine.AI;

// Only records that a nav mesh was built (UnityHost.NavMeshBuilt); agents do not wait for it.
public class NavMeshSurface : MonoBehaviour
{
    internal static bool built;
    public void BuildNavMesh() => built = true;
}

// Each frame (after Update) moves straight towards its destination at speed (in 3D, through anything), facing the way it goes.
public class NavMeshAgent : Behaviour
{
    public float speed = 3.5f;
    Vector3 target;
    bool path;

    public Vector3 destination { get => path ? target : transform.position; set => (target, path) = (value, true); }
    public bool pathPending => false;
    // straight-line distance to the destination; 0 without one (after Warp)
    public float remainingDistance => path ? Vector3.Distance(transform.position, target) : 0;
    public bool Warp(Vector3 newPosition)
    {
        transform.position = newPosition;
        path = false;
        return true;
    }

    void Tick(float dt)
    {
        var to = target - transform.position;
        float dist = to.magnitude;
        if (!path || dt <= 0 || dist < 1e-5f) return;
        var move = dist <= speed * dt ? to : to / dist * (speed * dt);
        transform.position += move;
        if (move.x * move.x + move.z * move.z > 1e-8f) transform.rotation = Quaternion.LookRotation(new Vector3(move.x, 0, move.z));
    }

    internal static void MoveAll(float dt)
    {
        foreach (var a in Engine.agents.ToArray())
            if (!a.destroyed && a.isActiveAndEnabled && a.gameObject.InLoadedScene) a.Tick(dt);
    }
}
