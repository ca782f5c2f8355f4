// Stand-in for Unity (UnityEngine core): box colliders, CharacterController, Rigidbody, raycasts and contact messages.
// No real solver: every collider is an axis-aligned box; movers go axis by axis (y, x, z) and stop at solid boxes.
using System;
using System.Collections.Generic;
using UnityEngine.AI;

namespace UnityEngine;

[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

public class Collider : Component
{
    [SerializeField] bool m_Enabled = true;
    public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    public bool isTrigger;
    internal virtual Bounds LocalBox => new(Vector3.zero, Vector3.one);
    Bounds box, local;
    int seen = -1;
    // cached while neither the transform nor the local box changes
    public Bounds bounds
    {
        get
        {
            var l = LocalBox;
            if (seen != transform.Version || !l.center.Equals(local.center) || !l.extents.Equals(local.extents))
                (box, local, seen) = (Physics.WorldBox(transform, l), l, transform.Version);
            return box;
        }
    }
    // the nearest Rigidbody in the parents (self included)
    public Rigidbody attachedRigidbody
    {
        get
        {
            for (var t = transform; t is not null && Engine.rigidbodies.Count > 0; t = t.p)
                if (t.GetComponent<Rigidbody>() is { } rb) return rb;
            return null;
        }
    }
    internal bool Usable => m_Enabled && !destroyed && go.activeInHierarchy && go.InLoadedScene;
    internal bool Solid => !isTrigger && Usable;
}

public class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;
    internal override Bounds LocalBox => new(center, size);
}

// Its box is 2r x height x 2r around center.
public class CharacterController : Collider
{
    public Vector3 center;
    public float height = 2, radius = 0.5f;
    internal int depth;
    public bool isGrounded { get; internal set; }
    internal override Bounds LocalBox => new(center, new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius));
    public CollisionFlags Move(Vector3 motion) => Physics.MoveController(this, motion);
}

public class Rigidbody : Component
{
    public float mass = 1;
    public bool useGravity = true, isKinematic;
    public Vector3 velocity;
    internal Vector3 pending;   // velocity change at the next physics step
    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => pending += mode switch
    {
        ForceMode.Force => force / mass * Time.fixedDeltaTime,
        ForceMode.Acceleration => force * Time.fixedDeltaTime,
        ForceMode.Impulse => force / mass,
        _ => force,
    };
}

public struct RaycastHit
{
    public Vector3 point, normal;
    public float distance;
    public Collider collider;
}

public class ControllerColliderHit
{
    public CharacterController controller;
    public Collider collider;
    public Vector3 point, normal;
    public GameObject gameObject => collider?.gameObject;
}

// What the receiver of OnCollisionEnter hit: the other side.
public class Collision
{
    public Collider collider;
    public GameObject gameObject => collider?.gameObject;
}

public static class Physics
{
    const float Eps = 1e-4f;
    static readonly int[] Axes = { 1, 0, 2 };
    // contacts of movers (this frame, previous frame) and trigger overlaps
    static HashSet<(int, int)> touching = new(), touched = new();
    static Dictionary<(int, int), (Collider body, Collider trigger)> inside = new();
    public static Vector3 gravity = new(0, -9.81f, 0);

    internal static void Reset()
    {
        touching.Clear(); touched.Clear(); inside.Clear();
        gravity = new(0, -9.81f, 0);
    }

    // World AABB of a local box (exact for 90-degree turns, enclosing otherwise).
    internal static Bounds WorldBox(Transform t, Bounds local)
    {
        var m = t.World;
        var e = local.extents;
        return new Bounds(t.TransformPoint(local.center), 2 * new Vector3(
            Math.Abs(m.M11) * e.x + Math.Abs(m.M21) * e.y + Math.Abs(m.M31) * e.z,
            Math.Abs(m.M12) * e.x + Math.Abs(m.M22) * e.y + Math.Abs(m.M32) * e.z,
            Math.Abs(m.M13) * e.x + Math.Abs(m.M23) * e.y + Math.Abs(m.M33) * e.z));
    }

    static bool Overlap(Bounds a, Bounds b, int skipAxis = -1)
    {
        for (int i = 0; i < 3; i++)
            if (i != skipAxis && (a.min[i] >= b.max[i] - Eps || b.min[i] >= a.max[i] - Eps)) return false;
        return true;
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity) =>
        Raycast(origin, direction, out _, maxDistance);

    // Against solid colliders only (triggers skipped); a box the ray starts inside is ignored.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
    {
        hitInfo = default;
        var d = direction.normalized;
        bool hit = false;
        foreach (var c in Engine.colliders)
            if (d != Vector3.zero && !c.isTrigger && c.enabled && RayBox(origin, d, c.bounds, out float t, out var normal) && t <= maxDistance && c.Solid)
            {
                maxDistance = t;
                hitInfo = new RaycastHit { point = origin + d * t, normal = normal, distance = t, collider = c };
                hit = true;
            }
        return hit;
    }

    static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float tmin, out Vector3 normal)
    {
        tmin = 0;
        normal = default;
        float tmax = float.PositiveInfinity;
        Vector3 mn = b.min, mx = b.max;
        bool inside = true;
        for (int i = 0; i < 3; i++)
        {
            inside &= o[i] > mn[i] && o[i] < mx[i];
            if (Math.Abs(d[i]) < 1e-9f)
            {
                if (o[i] < mn[i] || o[i] > mx[i]) return false;
                continue;
            }
            float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > tmin) { tmin = t1; normal = default; normal[i] = d[i] > 0 ? -1 : 1; }
            tmax = Math.Min(tmax, t2);
            if (tmin > tmax) return false;
        }
        return !inside && tmax > 0;   // a ray leaving a box it starts on does not hit it
    }

    // How far a box may move along one axis before a solid collider (outside the mover's own hierarchy) stops it.
    static float Sweep(Collider self, Bounds box, int axis, float d, out Collider hit)
    {
        hit = null;
        float best = Math.Abs(d);
        foreach (var c in Engine.colliders)
        {
            if (c.isTrigger || !c.enabled) continue;
            var b = c.bounds;
            if (!Overlap(box, b, axis) || !c.Solid || c.transform.IsChildOf(self.transform)) continue;
            float gap = d > 0 ? b.min[axis] - box.max[axis] : box.min[axis] - b.max[axis];
            // boxes behind or overlapping do not block; a controller's skin (0.08) still meets a box that moved into it
            if (gap >= (self is CharacterController ? -0.08f : -Eps) && gap < best) { best = Math.Max(gap, 0); hit = c; }
        }
        return Math.Sign(d) * best;
    }

    // Moves y, x, z; each block sends OnControllerColliderHit to the mover and OnCollisionEnter (contact start) to the other.
    internal static CollisionFlags MoveController(CharacterController cc, Vector3 motion)
    {
        if (!cc.Usable) return CollisionFlags.None;
        // overlap recovery: sunk into a solid box whose top is below its middle, the controller is lifted onto it
        foreach (var c in Engine.colliders)
            if (c.Solid && !c.transform.IsChildOf(cc.transform) && Overlap(cc.bounds, c.bounds) && c.bounds.max.y < cc.bounds.center.y)
                cc.transform.position += new Vector3(0, c.bounds.max.y - cc.bounds.min.y, 0);
        var flags = CollisionFlags.None;
        var hits = new List<ControllerColliderHit>();
        foreach (int axis in Axes)
        {
            float d = motion[axis];
            if (Math.Abs(d) < 1e-7f) continue;
            var box = cc.bounds;
            var pos = cc.transform.position;
            pos[axis] += Sweep(cc, box, axis, d, out var col);
            cc.transform.position = pos;
            if (col == null) continue;
            flags |= axis != 1 ? CollisionFlags.Sides : d < 0 ? CollisionFlags.Below : CollisionFlags.Above;
            Bounds b = col.bounds;
            Vector3 point = default, normal = default;
            for (int i = 0; i < 3; i++) point[i] = Math.Clamp(box.center[i], b.min[i], b.max[i]);
            point[axis] = d > 0 ? b.min[axis] : b.max[axis];
            normal[axis] = d > 0 ? -1 : 1;
            hits.Add(new ControllerColliderHit { controller = cc, collider = col, point = point, normal = normal });
        }
        if (cc.depth < 4)   // Move called from a hit handler
        {
            cc.depth++;
            foreach (var h in hits)
            {
                Engine.Send(cc.gameObject, "OnControllerColliderHit", h);
                if (Touch(cc, h.collider)) Engine.Send(h.collider.gameObject, "OnCollisionEnter", new Collision { collider = cc });
            }
            cc.depth--;
        }
        cc.isGrounded = (flags & CollisionFlags.Below) != 0;
        return flags;
    }

    // true when this contact starts now (not touching in the previous frame)
    static bool Touch(Collider a, Collider b)
    {
        var key = (a.GetInstanceID(), b.GetInstanceID());
        return touched.Add(key) && !touching.Contains(key);
    }

    // Rigidbody integration (gravity, forces), blocked like the controller; OnCollisionEnter to both sides.
    internal static void StepBodies(float dt)
    {
        foreach (var rb in Engine.rigidbodies.ToArray())
        {
            if (rb.destroyed || !rb.gameObject.activeInHierarchy || !rb.gameObject.InLoadedScene) continue;
            var dv = rb.pending;
            rb.pending = Vector3.zero;
            if (rb.isKinematic) continue;
            rb.velocity += dv + (rb.useGravity ? gravity * dt : Vector3.zero);
            var col = rb.GetComponent<Collider>();
            foreach (int axis in Axes)
            {
                float d = rb.velocity[axis] * dt;
                if (Math.Abs(d) < 1e-7f) continue;
                Collider hit = null;
                var pos = rb.transform.position;
                pos[axis] += col != null && col.Usable ? Sweep(col, col.bounds, axis, d, out hit) : d;
                rb.transform.position = pos;
                if (hit == null) continue;
                var v = rb.velocity;
                v[axis] = 0;
                rb.velocity = v;
                if (!Touch(col, hit)) continue;
                Engine.Send(rb.gameObject, "OnCollisionEnter", new Collision { collider = hit });
                Engine.Send(hit.gameObject, "OnCollisionEnter", new Collision { collider = col });
            }
        }
    }

    // Trigger enter/exit between moving bodies (CharacterController, Rigidbody, NavMeshAgent) and trigger colliders.
    internal static void Contacts()
    {
        (touching, touched) = (touched, touching);
        touched.Clear();
        var bodies = new List<(Collider c, Bounds b)>();
        var triggers = new List<(Collider c, Bounds b)>();
        foreach (var c in Engine.colliders)
        {
            if (!c.Usable) continue;
            if (c.isTrigger) triggers.Add((c, c.bounds));
            if (c is CharacterController || c.GetComponent<NavMeshAgent>() != null || c.attachedRigidbody != null) bodies.Add((c, c.bounds));
        }
        var now = new Dictionary<(int, int), (Collider, Collider)>();
        foreach (var (body, bb) in bodies)
            foreach (var (trig, tb) in triggers)
            {
                if (trig.gameObject == body.gameObject || !Overlap(bb, tb)) continue;
                var rb = trig.attachedRigidbody;
                if (rb != null && rb == body.attachedRigidbody) continue;
                int a = body.GetInstanceID(), b = trig.GetInstanceID();
                var key = a < b ? (a, b) : (b, a);
                if (!now.TryAdd(key, (body, trig)) || inside.ContainsKey(key)) continue;
                if (body.Usable && trig.Usable) SendTrigger("OnTriggerEnter", body, trig);
            }
        foreach (var kv in inside)
            if (!now.ContainsKey(kv.Key) && kv.Value.body.Usable && kv.Value.trigger.Usable) SendTrigger("OnTriggerExit", kv.Value.body, kv.Value.trigger);
        inside = now;
    }

    // The trigger's object (and its rigidbody's) gets the body's collider; the body's object (and its rigidbody's) gets the trigger.
    static void SendTrigger(string msg, Collider body, Collider trigger)
    {
        foreach (var (self, other) in new[] { (trigger, body), (body, trigger) })
        {
            Engine.Send(self.gameObject, msg, other);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) Engine.Send(rb.gameObject, msg, other);
        }
    }
}
