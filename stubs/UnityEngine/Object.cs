// Stand-in for Unity (UnityEngine core): Object (identity, destroy, instantiate, find), ScriptableObject, Resources, attributes.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    static int nextId;
    readonly int id = ++nextId;
    internal bool destroyed;
    internal string m_Name = "";

    internal virtual Object NameOwner => this;
    public string name { get => NameOwner.m_Name; set => NameOwner.m_Name = value ?? ""; }
    public int GetInstanceID() => id;
    public override string ToString() => $"{name} ({GetType().FullName})";
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => id;

    // A destroyed object equals null, as in Unity.
    public static bool operator ==(Object a, Object b)
    {
        bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o is { destroyed: false };

    public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);
    public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

    public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
        (T)Clone(original, null, (position, rotation));

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    public static Object FindObjectOfType(Type type)
    {
        var all = Engine.Find(type, false, true);
        return all.Count > 0 ? all[0] : null;
    }
    public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
    public static Object[] FindObjectsOfType(Type type) => Engine.ToArray(Engine.Find(type, false, false), type);

    // Copies a hierarchy (or a ScriptableObject): serialised fields copied, references inside the copy re-pointed.
    // The root "X(Clone)" goes under the parent (local pose kept) or into the active scene; Awake runs after the copy.
    static Object Clone(Object original, Transform parent, (Vector3 pos, Quaternion rot)? pose)
    {
        if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        if (original is ScriptableObject so)
        {
            var c = ScriptableObject.CreateInstance(so.GetType());
            Ser.CopyFields(so, c, null);
            c.name = so.name + "(Clone)";
            return c;
        }
        var src = original as GameObject ?? (original as Component)?.gameObject
            ?? throw new NotSupportedException("Instantiate of " + original.GetType().Name);
        var map = new Dictionary<Object, Object>();
        GameObject root;
        Engine.deferAwake++;
        try
        {
            root = CopyTree(src, null, map);
            foreach (var kv in map)
                if (kv.Key is Component sc && sc is not Transform) Ser.CopyFields(sc, kv.Value, map);
            root.name = src.name + "(Clone)";
            var t = root.transform;
            if (parent is not null) t.SetParent(parent, false);
            else
            {
                var s = SceneManager.ForNewObject();
                s.roots.Add(root);
                Engine.SetScene(root, s);
            }
            if (pose is { } p) { t.position = p.pos; t.rotation = p.rot; }
        }
        finally { Engine.deferAwake--; }
        Engine.Wake(root, false);
        return original is Component oc ? map[oc] : root;
    }

    static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
    {
        var g = new GameObject(src.name, (SceneData)null) { tag = src.tag, active = src.active };
        g.transform.CopyLocal(src.transform);
        map[src] = g;
        map[src.transform] = g.transform;
        if (parent is not null) { g.transform.p = parent; parent.kids.Add(g.transform); }
        foreach (var c in src.components)
            if (c is not Transform && !c.destroyed) map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType(), true));
        foreach (var k in src.transform.kids) CopyTree(k.gameObject, g.transform, map);
        return g;
    }
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    public static ScriptableObject CreateInstance(Type type)
    {
        var so = (ScriptableObject)Activator.CreateInstance(type, true);
        Engine.assets.Add(so);
        // Only Awake is sent here, unlike Unity, which also sends OnEnable to a newly created
        // ScriptableObject.
        Engine.Call(so, Msg.Find(type, "Awake", false));
        return so;
    }
}

public static class Resources
{
    // Scene objects (inactive ones too) first, then assets (prefabs, ScriptableObjects).
    public static T[] FindObjectsOfTypeAll<T>() where T : Object
    {
        var r = Engine.Find(typeof(T), true, false);
        foreach (var g in Engine.objects)
            if (!g.destroyed && g.sceneData == null)
            {
                if (g is T) r.Add(g);
                foreach (var c in g.components) if (c is T) r.Add(c);
            }
        foreach (var a in Engine.assets) if (!a.destroyed && a is T) r.Add(a);
        return (T[])Engine.ToArray(r, typeof(T));
    }
}

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute
{
    public readonly float min, max;
    public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class CreateAssetMenuAttribute : Attribute
{
    public string menuName { get; set; }
}
