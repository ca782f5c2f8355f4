// Stand-in for Unity (UnityEngine core): the frame loop, life cycle messages, coroutines, Invoke, the await context, Time and Input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine;

// A script message found by name whatever its access (0 or 1 parameter), cached per type.
internal sealed class Msg
{
    public MethodInfo m;
    public bool arg;
    static readonly Dictionary<(Type, string, bool), Msg> cache = new();

    public static Msg Find(Type t, string name, bool withArg)
    {
        if (!cache.TryGetValue((t, name, withArg), out var r))
            cache[(t, name, withArg)] = r = Look(t, name, withArg ? 1 : 0) ?? (withArg ? Look(t, name, 0) : null);
        return r;
    }
    static Msg Look(Type t, string name, int argc)
    {
        for (var k = t; k != null && k.Assembly != typeof(Msg).Assembly; k = k.BaseType)
            foreach (var m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) return new Msg { m = m, arg = argc == 1 };
        return null;
    }
}

internal sealed class Msgs
{
    /// <summary>
    /// Only these five messages are looked up and called. Unity also sends OnEnable, OnDisable and
    /// LateUpdate, which scripts never receive in this stub.
    /// </summary>
    public Msg Awake, Start, Update, FixedUpdate, OnDestroy;
    static readonly Dictionary<Type, Msgs> cache = new();
    public static Msgs Of(Type t)
    {
        if (!cache.TryGetValue(t, out var r))
            cache[t] = r = new Msgs
            {
                Awake = Msg.Find(t, "Awake", false), Start = Msg.Find(t, "Start", false), Update = Msg.Find(t, "Update", false),
                FixedUpdate = Msg.Find(t, "FixedUpdate", false), OnDestroy = Msg.Find(t, "OnDestroy", false),
            };
        return r;
    }
}

internal sealed class Invocation
{
    public readonly MonoBehaviour owner;
    public readonly string method;
    public readonly float rate;   // 0: once
    public double due;
    public bool cancelled;
    public Invocation(MonoBehaviour owner, string method, double due, float rate) { this.owner = owner; this.method = method; this.due = due; this.rate = rate; }
}

internal interface IOp { bool Done { get; } }

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new();
    internal object wait;
    internal double until;
    internal int frame;
    internal bool done;
}

/// <summary>
/// Only isDone and progress exist here. Unity's AsyncOperation also offers allowSceneActivation,
/// priority and a completed event.
/// </summary>
public class AsyncOperation : YieldInstruction, IOp
{
    public bool isDone { get; private set; }
    public float progress { get; internal set; }
    bool IOp.Done => isDone;
    internal void Finish() { progress = 1; isDone = true; }
}

// Await continuations posted here run in the frame loop.
internal sealed class FrameContext : SynchronizationContext
{
    readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new();
    internal int running;   // async void methods not yet finished
    internal bool Idle => queue.IsEmpty;

    public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
    public override void Send(SendOrPostCallback d, object state)
    {
        if (Current == this) { d(state); return; }
        using var ev = new ManualResetEventSlim();
        Post(s => { try { d(s); } finally { ev.Set(); } }, state);
        ev.Wait();
    }
    public override void OperationStarted() => Interlocked.Increment(ref running);
    public override void OperationCompleted() => Interlocked.Decrement(ref running);
    public override SynchronizationContext CreateCopy() => this;
    internal void RunQueued()
    {
        for (int n = queue.Count; n > 0 && queue.TryDequeue(out var w); n--)
            Engine.Guard(() => w.Item1(w.Item2));
    }
}

internal static class Engine
{
    internal const float FrameTime = 0.02f;
    // registries of live things; destroyed entries are dropped at the end of a frame
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Component> components = new();
    internal static readonly List<MonoBehaviour> behaviours = new();
    internal static readonly List<Collider> colliders = new();
    internal static readonly List<Rigidbody> rigidbodies = new();
    internal static readonly List<NavMeshAgent> agents = new();
    internal static readonly List<Object> assets = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<Invocation> invokes = new();
    internal static readonly List<(Object obj, double due)> delayed = new();
    internal static List<MonoBehaviour> pendingStart = new();
    internal static List<Object> toDestroy = new();
    internal static List<(int frame, Action done)> later = new();
    internal static FrameContext ctx = new();
    internal static int deferAwake, frame;
    internal static bool compact;
    internal static double time, unscaledTime;
    internal static float timeScale = 1, deltaTime, fixedDeltaTime = FrameTime;

    internal static void Reset()
    {
        foreach (var g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
        assets.ForEach(a => a.destroyed = true);
        foreach (IList l in new IList[] { objects, components, behaviours, colliders, rigidbodies, agents, assets, coroutines, invokes, delayed, pendingStart, toDestroy, later })
            l.Clear();
        ctx = new FrameContext();
        deferAwake = frame = 0;
        time = unscaledTime = deltaTime = 0;
        timeScale = 1;
        fixedDeltaTime = FrameTime;
    }

    internal static void Register(Component c)
    {
        if (c is Transform) return;
        components.Add(c);
        if (c is MonoBehaviour b) behaviours.Add(b);
        if (c is Collider col) colliders.Add(col);
        if (c is Rigidbody rb) rigidbodies.Add(rb);
        if (c is NavMeshAgent a) agents.Add(a);
    }

    internal static void Guard(Action a)
    {
        try { a?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
    }

    // Runs host code as engine code: the await context is current, exceptions are logged.
    internal static void Run(Action a)
    {
        var prev = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(ctx);
        try { Guard(a); }
        finally { SynchronizationContext.SetSynchronizationContext(prev); }
    }

    internal static void Call(Object target, Msg m, object arg = null)
    {
        if (m == null) return;
        try
        {
            var r = m.m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.arg ? new[] { arg } : null, null);
            if (r is IEnumerator e && target is MonoBehaviour b) b.StartCoroutine(e);   // IEnumerator Start()
        }
        catch (Exception e) { Debug.LogException(e); }
    }

    // Sends a message (OnTriggerEnter, ...) to every awoken script of an object.
    internal static void Send(GameObject g, string name, object arg)
    {
        if (g == null) return;
        foreach (var c in g.components.ToArray())
            if (c is MonoBehaviour { awoken: true, destroyed: false } b) Call(b, Msg.Find(b.GetType(), name, true), arg);
    }

    static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.InLoadedScene && b.gameObject.activeInHierarchy;

    // Awake for the never-awoken scripts in the active part of a subtree; activation also calls the Activated hook.
    internal static void Wake(GameObject g, bool activation)
    {
        if (deferAwake == 0 && g.InLoadedScene && g.activeInHierarchy) WakeTree(g, activation);
    }
    static void WakeTree(GameObject g, bool activation)
    {
        if (!g.active || g.destroyed) return;
        foreach (var c in g.components.ToArray())
            if (!c.destroyed && (c is MonoBehaviour b ? !b.awoken : activation)) WakeOne(c);
            else if (activation) c.Activated();
        foreach (var k in g.transform.kids.ToArray()) WakeTree(k.gameObject, activation);
    }
    internal static void WakeOne(Component c)
    {
        if (c is MonoBehaviour { awoken: false } b)
        {
            b.awoken = true;
            pendingStart.Add(b);
            Call(b, b.msgs.Awake);
        }
        if (!c.destroyed) c.Activated();
    }

    internal static void SetActive(GameObject g, bool value)
    {
        if (g.active == value) return;
        bool was = g.activeInHierarchy;
        g.active = value;
        if (value && !was) Wake(g, true);
        if (!value && was) coroutines.ForEach(c => c.done |= !c.owner.gameObject.activeInHierarchy);   // deactivation stops coroutines
    }

    internal static void SetScene(GameObject g, SceneData s)
    {
        if (g.sceneData == s) return;
        g.sceneData = s;
        foreach (var k in g.transform.kids) SetScene(k.gameObject, s);
    }

    // Objects of the loaded scenes in hierarchy order (inactive subtrees skipped unless inactiveToo).
    internal static List<GameObject> SceneObjects(bool inactiveToo)
    {
        var r = new List<GameObject>();
        void Add(GameObject g)
        {
            if (!inactiveToo && !g.active) return;
            r.Add(g);
            foreach (var k in g.transform.kids) Add(k.gameObject);
        }
        foreach (var s in SceneManager.loaded.ToArray()) foreach (var g in s.roots.ToArray()) Add(g);
        return r;
    }

    internal static GameObject FindPath(string path, bool inactiveToo)
    {
        var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        return parts.Length == 0 ? null : SceneObjects(inactiveToo).Find(g =>
        {
            var t = g.transform;
            int i = parts.Length - 1;
            for (; i >= 0 && t is not null && t.gameObject.name == parts[i]; i--) t = t.p;
            return i < 0 && (t is null || !path.StartsWith("/"));
        });
    }

    // Objects of a type in loaded scenes (active ones only unless inactiveToo).
    internal static List<Object> Find(Type type, bool inactiveToo, bool first)
    {
        var r = new List<Object>();
        if (type == typeof(GameObject) || type == typeof(Transform))
            foreach (var g in SceneObjects(inactiveToo)) r.Add(type == typeof(GameObject) ? g : g.transform);
        else
        {
            IList list = typeof(MonoBehaviour).IsAssignableFrom(type) ? behaviours : components;
            foreach (Component c in list)
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.InLoadedScene && (inactiveToo || c.gameObject.activeInHierarchy))
                {
                    r.Add(c);
                    if (first) break;
                }
        }
        if (first && r.Count > 1) r.RemoveRange(1, r.Count - 1);
        return r;
    }

    internal static Object[] ToArray(List<Object> l, Type type)
    {
        var a = Array.CreateInstance(type, l.Count);
        for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
        return (Object[])a;
    }

    internal static void Destroy(Object o, float t)
    {
        if (o == null) return;
        if (t > 0) delayed.Add((o, time + t));
        else toDestroy.Add(o);
    }

    // OnDestroy for the awoken scripts, then the object (with its children and components) is gone.
    internal static void DestroyNow(Object o)
    {
        if (o == null) return;
        if (o is GameObject g)
        {
            CallOnDestroy(g);
            if (g.destroyed) return;
            if (g.transform.p is { } p) p.kids.Remove(g.transform);
            else g.sceneData?.roots.Remove(g);
            MarkDestroyed(g);
        }
        else if (o is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
        else if (o is Component c)
        {
            if (c is MonoBehaviour { awoken: true } b) Call(b, b.msgs.OnDestroy);
            c.gameObject.components.Remove(c);
        }
        o.destroyed = compact = true;
    }
    static void CallOnDestroy(GameObject g)
    {
        foreach (var c in g.components.ToArray())
            if (c is MonoBehaviour { awoken: true, destroyed: false } b) Call(b, b.msgs.OnDestroy);
        foreach (var k in g.transform.kids.ToArray()) CallOnDestroy(k.gameObject);
    }
    static void MarkDestroyed(GameObject g)
    {
        g.destroyed = true;
        g.components.ForEach(c => c.destroyed = true);
        foreach (var k in g.transform.kids) MarkDestroyed(k.gameObject);
    }

    // Steps a coroutine to its next yield; a nested IEnumerator runs to its end first.
    internal static void StepCoroutine(Coroutine c)
    {
        c.frame = frame;
        while (!c.done)
        {
            var top = c.stack.Peek();
            bool moved = false;
            try { moved = top.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); c.done = true; }
            if (c.done) return;
            if (!moved)
            {
                c.stack.Pop();
                c.done = c.stack.Count == 0;
                continue;
            }
            if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
            c.wait = top.Current;
            if (c.wait is WaitForSeconds w) c.until = time + w.seconds;
            return;
        }
    }
    static bool Ready(Coroutine c) => c.wait switch
    {
        WaitForSeconds => time >= c.until - 1e-6,
        IOp op => op.Done,
        Coroutine other => other.done,
        _ => true,   // null and anything else: next frame
    };

    // One frame: Start, FixedUpdate (unless paused), Update, agents, camera follow, coroutines, invokes, await continuations,
    // Addressables completions, trigger contacts, then destroys and scene loads.
    internal static void Step()
    {
        var prev = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(ctx);
        try
        {
            frame++;
            // Each frame advances exactly 0.02 s of unscaled time and 0.02 × timeScale of
            // deltaTime. In Unity, both follow the real frame duration.
            unscaledTime += FrameTime;
            deltaTime = FrameTime * timeScale;
            time += deltaTime;
            Input.NextFrame();
            RunStarts();
            if (timeScale > 0)
            {
                // FixedUpdate and the body step run once per frame with the scaled frame
                // deltaTime. Unity runs them zero or more times per frame, each step
                // fixedDeltaTime long. At timeScale 0.5, Unity steps 0.02 s every other frame,
                // while this stub steps 0.01 s every frame.
                ForBehaviours(true);
                Physics.StepBodies(deltaTime);
            }
            ForBehaviours(false);
            NavMeshAgent.MoveAll(deltaTime);
            Cinemachine.CinemachineTransposer.FollowAll();
            RunCoroutines();
            RunInvokes();
            ctx.RunQueued();
            RunLater();
            // Trigger messages are sent after Update and coroutines here. Unity sends them within
            // the fixed step, before Update.
            Physics.Contacts();
            EndOfFrame();
        }
        finally { SynchronizationContext.SetSynchronizationContext(prev); }
    }

    static void RunStarts()
    {
        var waiting = new List<MonoBehaviour>();
        while (pendingStart.Count > 0)
        {
            var list = pendingStart;
            pendingStart = new();
            foreach (var b in list)
                if (!b.destroyed && !Live(b)) waiting.Add(b);
                else if (!b.destroyed) { b.started = true; Call(b, b.msgs.Start); }
        }
        pendingStart = waiting;
    }

    static void ForBehaviours(bool fixedUpdate)
    {
        for (int i = 0, n = behaviours.Count; i < n; i++)
        {
            var b = behaviours[i];
            var m = fixedUpdate ? b.msgs.FixedUpdate : b.msgs.Update;
            if (m != null && b.started && Live(b)) Call(b, m);
        }
    }

    static void RunCoroutines()
    {
        for (int i = 0, n = coroutines.Count; i < n; i++)
        {
            var c = coroutines[i];
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true;
            else if (!c.done && c.frame != frame && Ready(c)) StepCoroutine(c);
        }
        coroutines.RemoveAll(c => c.done);
    }

    static void RunInvokes()
    {
        for (int i = 0, n = invokes.Count; i < n; i++)
        {
            var v = invokes[i];
            v.cancelled |= v.owner.destroyed;
            if (v.cancelled || time < v.due - 1e-6) continue;
            v.due += v.rate;
            v.cancelled = v.rate <= 0;
            var m = Msg.Find(v.owner.GetType(), v.method, false);
            if (m == null) Debug.LogError($"Trying to Invoke method: {v.owner.GetType().Name}.{v.method} couldn't be called.");
            Call(v.owner, m);
        }
        invokes.RemoveAll(v => v.cancelled);
        for (int i = delayed.Count - 1; i >= 0; i--)
            if (time >= delayed[i].due - 1e-6) { toDestroy.Add(delayed[i].obj); delayed.RemoveAt(i); }
    }

    // Completions (Addressables) queued in an earlier frame.
    internal static void Later(Action done) => later.Add((frame, done));
    static void RunLater()
    {
        var list = later;
        later = list.FindAll(l => l.frame >= frame);
        foreach (var l in list) if (l.frame < frame) Guard(l.done);
    }

    static void EndOfFrame()
    {
        while (toDestroy.Count > 0)
        {
            var list = toDestroy;
            toDestroy = new();
            list.ForEach(DestroyNow);
        }
        SceneManager.EndOfFrame();
        if (!compact) return;
        compact = false;
        objects.RemoveAll(o => o.destroyed);
        components.RemoveAll(o => o.destroyed);
        behaviours.RemoveAll(o => o.destroyed);
        colliders.RemoveAll(o => o.destroyed);
        rigidbodies.RemoveAll(o => o.destroyed);
        agents.RemoveAll(o => o.destroyed);
    }
}

public static class Time
{
    public static float time => (float)Engine.time;
    public static float deltaTime => Engine.deltaTime;
    /// <summary>
    /// The value is only stored and returned, since the frame step never reads it. In Unity it sets
    /// the length of each fixed step.
    /// </summary>
    public static float fixedDeltaTime { get => Engine.fixedDeltaTime; set => Engine.fixedDeltaTime = value; }
    public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = Math.Max(0, value); }
}

// Fed by the host (UnityHost.SetKey/SetButton/SetAxis/SetMouse); "down" = held now but not in the previous frame.
public static class Input
{
    internal static readonly HashSet<KeyCode> keys = new(), keysPrev = new(), keysDown = new();
    internal static readonly HashSet<string> buttons = new(), buttonsPrev = new(), buttonsDown = new();
    internal static readonly Dictionary<string, float> axes = new();
    internal static bool mouse;

    public static Vector3 mousePosition { get; internal set; }
    public static bool GetKey(KeyCode key) => keys.Contains(key);
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    public static bool GetButton(string buttonName) => buttons.Contains(buttonName);
    public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
    /// <summary>
    /// Only button 0 is tracked. Unity's GetMouseButton also reports the right (1) and middle (2)
    /// buttons.
    /// </summary>
    public static bool GetMouseButton(int button) => button == 0 && mouse;

    internal static void NextFrame()
    {
        Edge(keys, keysPrev, keysDown);
        Edge(buttons, buttonsPrev, buttonsDown);
    }
    static void Edge<T>(HashSet<T> held, HashSet<T> prev, HashSet<T> down)
    {
        down.Clear();
        down.UnionWith(held);
        down.ExceptWith(prev);
        prev.Clear();
        prev.UnionWith(held);
    }
    internal static void Reset()
    {
        foreach (var s in new[] { keys, keysPrev, keysDown }) s.Clear();
        foreach (var s in new[] { buttons, buttonsPrev, buttonsDown }) s.Clear();
        axes.Clear();
        mouse = false;
        mousePosition = Vector3.zero;
    }
}

public enum KeyCode
{
    Escape = 27, Space = 32, A = 97, D = 100, O = 111, P = 112, W = 119,
}
