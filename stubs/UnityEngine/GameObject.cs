// Stand-in for Unity (UnityEngine core): GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal SceneData sceneData;   // the root's scene, shared by the whole subtree; null = asset realm (prefab)
    internal bool active = true;

    public GameObject(string name) : this(name, SceneManager.ForNewObject()) { }
    internal GameObject(string name, SceneData scene)
    {
        this.name = name;
        transform = (Transform)Attach(new Transform());
        sceneData = scene;
        scene?.roots.Add(this);
        Engine.objects.Add(this);
    }

    public Transform transform { get; }
    public string tag { get; set; } = "Untagged";
    public Scene scene => new(sceneData);
    public bool activeSelf => active;
    public bool activeInHierarchy
    {
        get
        {
            for (var t = transform; t is not null; t = t.p) if (!t.gameObject.active) return false;
            return true;
        }
    }
    internal bool InLoadedScene => sceneData is { loaded: true };

    public void SetActive(bool value) => Engine.SetActive(this, value);
    public bool CompareTag(string t) => tag == t;

    internal Component Attach(Component c)
    {
        c.go = this;
        components.Add(c);
        Engine.Register(c);
        return c;
    }

    // Awake at once on an active object of a loaded scene.
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        if (type == typeof(Transform) || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            throw new ArgumentException("AddComponent: cannot add " + type.Name);
        var c = Attach((Component)Activator.CreateInstance(type, true));
        if (Engine.deferAwake == 0 && InLoadedScene && activeInHierarchy) Engine.WakeOne(c);
        return c;
    }

    public T GetComponent<T>()
    {
        foreach (var c in components) if (c is T t) return t;
        return default;
    }
    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        var r = new List<T>();
        Collect(this, includeInactive, r, true);
        return r.Count > 0 ? r[0] : default;
    }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var r = new List<T>();
        Collect(this, includeInactive, r, false);
        return r.ToArray();
    }
    // depth first; inactive objects (and their subtrees) are skipped unless includeInactive
    static bool Collect<T>(GameObject g, bool inactive, List<T> into, bool first)
    {
        if (!inactive && !g.activeInHierarchy) return false;
        foreach (var c in g.components)
            if (c is T t) { into.Add(t); if (first) return true; }
        foreach (var k in g.transform.kids)
            if (Collect(k.gameObject, inactive, into, first) && first) return true;
        return false;
    }

    // By name or "A/B/C" path (matched against the end of the hierarchy; a leading '/' anchors at a root). Active objects only.
    public static GameObject Find(string name) => Engine.FindPath(name, false);
    /// <summary>
    /// A tag that matches no object gives null in this stub, even when the tag was never defined,
    /// unlike Unity, which throws for an undefined tag.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => Engine.SceneObjects(false).Find(g => g.tag == tag);
}

public class Component : Object
{
    internal GameObject go;
    internal override Object NameOwner => go;
    public GameObject gameObject => go;
    public Transform transform => go?.transform;
    public string tag { get => go.tag; set => go.tag = value; }
    public bool CompareTag(string t) => go.CompareTag(t);
    public T GetComponent<T>() => go.GetComponent<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

    // engine hook: the component became active (awoken, re-activated or enabled)
    internal virtual void Activated() { }
}

public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;
    public bool enabled
    {
        get => m_Enabled;
        set
        {
            if (m_Enabled == value) return;
            m_Enabled = value;
            // Turning a behaviour off calls no engine hook in this stub, unlike Unity, which sends
            // OnDisable when an enabled behaviour on an active object is disabled.
            if (value && go.activeInHierarchy) Activated();
        }
    }
    public bool isActiveAndEnabled => m_Enabled && go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    internal readonly Msgs msgs;
    public MonoBehaviour() { msgs = Msgs.Of(GetType()); }

    // Runs the routine at once up to its first yield, then each frame after Update; stops with the object.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null) throw new NullReferenceException("routine is null");
        if (!go.activeInHierarchy)
        {
            Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = this };
        c.stack.Push(routine);
        Engine.coroutines.Add(c);
        Engine.StepCoroutine(c);
        return c;
    }

    // By method name, on scaled game time.
    public void Invoke(string methodName, float time) => Engine.invokes.Add(new(this, methodName, Engine.time + time, 0));
    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        Engine.invokes.Add(new(this, methodName, Engine.time + time, repeatRate));
    public void CancelInvoke() => Engine.invokes.ForEach(i => i.cancelled |= i.owner == this);
}
