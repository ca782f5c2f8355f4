// Stand-in for Unity (UnityEngine core): Transform hierarchy; world pose composed through the parents with System.Numerics.
using System.Collections;
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine;

public enum Space { World = 0, Self = 1 }

public class Transform : Component, IEnumerable
{
    internal Transform p;
    internal readonly List<Transform> kids = new();
    Vector3 lp, ls = Vector3.one;
    Quaternion lr = Quaternion.identity;
    // cached world pose; a dirty node has only dirty descendants
    bool dirty = true;
    int version;   // bumped when the world pose is recomputed
    N.Matrix4x4 m;
    Quaternion wr;
    Vector3 ws;

    internal Transform() { }

    void Dirty()
    {
        if (dirty) return;
        dirty = true;
        foreach (var k in kids) k.Dirty();
    }
    void ForceDirty()
    {
        dirty = true;
        foreach (var k in kids) k.ForceDirty();
    }
    void Clean()
    {
        if (!dirty) return;
        var local = N.Matrix4x4.CreateScale(ls.Num) * N.Matrix4x4.CreateFromQuaternion(lr.Num) * N.Matrix4x4.CreateTranslation(lp.Num);
        if (p is null) { m = local; wr = lr; ws = ls; }
        else { p.Clean(); m = local * p.m; wr = p.wr * lr; ws = Vector3.Scale(p.ws, ls); }
        dirty = false;
        version++;
    }
    internal N.Matrix4x4 World { get { Clean(); return m; } }
    internal int Version { get { Clean(); return version; } }
    internal void CopyLocal(Transform t) { lp = t.lp; lr = t.lr; ls = t.ls; dirty = true; }

    public Transform parent { get => p; set => SetParent(value, true); }
    public int childCount => kids.Count;
    public Transform GetChild(int index) => kids[index];
    /// <summary>
    /// Iterating over a copy means children added or removed during the loop are not seen, whereas
    /// Unity's enumerator reads the live child list by index.
    /// </summary>
    public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();   // a snapshot
    public bool IsChildOf(Transform t)
    {
        for (var x = this; x is not null; x = x.p) if (ReferenceEquals(x, t)) return true;
        return false;
    }

    public Vector3 localPosition { get => lp; set { lp = value; Dirty(); } }
    public Quaternion localRotation { get => lr; set { lr = value; Dirty(); } }
    public Vector3 localScale { get => ls; set { ls = value; Dirty(); } }

    public Vector3 position
    {
        get { Clean(); return Vector3.From(m.Translation); }
        set => localPosition = p is null ? value : p.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get { Clean(); return wr; }
        set => localRotation = p is null ? value : Quaternion.Inverse(p.rotation) * value;
    }
    public Vector3 lossyScale { get { Clean(); return ws; } }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

    public Vector3 TransformPoint(Vector3 v) => Vector3.From(N.Vector3.Transform(v.Num, World));
    public Vector3 InverseTransformPoint(Vector3 v) =>
        N.Matrix4x4.Invert(World, out var inv) ? Vector3.From(N.Vector3.Transform(v.Num, inv)) : v - position;
    public Vector3 TransformDirection(Vector3 d) => rotation * d;

    public void Translate(Vector3 t, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? TransformDirection(t) : t;
    public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
    public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
    {
        var q = Quaternion.Euler(eulers);
        if (relativeTo == Space.Self) localRotation = (lr * q).Normalized;
        else rotation = (q * rotation).Normalized;
    }
    public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
    public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
    public void LookAt(Vector3 worldPosition, Vector3 worldUp)
    {
        var d = worldPosition - position;
        if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
    }

    public void SetParent(Transform parent) => SetParent(parent, true);
    // Parenting moves the subtree into the new root's scene (or into the asset realm).
    public void SetParent(Transform parent, bool worldPositionStays)
    {
        if (ReferenceEquals(parent, p)) return;
        if (parent is not null && parent.IsChildOf(this))
        {
            Debug.LogError("SetParent: a transform cannot be parented to itself or its child");
            return;
        }
        Vector3 wp = default, wsc = default;
        Quaternion wq = default;
        if (worldPositionStays) { wp = position; wq = rotation; wsc = lossyScale; }
        var g = gameObject;
        if (p is not null) p.kids.Remove(this);
        else g.sceneData?.roots.Remove(g);
        p = parent;
        var scene = parent is null ? g.sceneData : parent.gameObject.sceneData;
        if (parent is null) scene?.roots.Add(g);
        else parent.kids.Add(this);
        Engine.SetScene(g, scene);
        ForceDirty();
        if (worldPositionStays)
        {
            position = wp;
            rotation = wq;
            var ps = parent is null ? Vector3.one : parent.lossyScale;
            localScale = new Vector3(Div(wsc.x, ps.x), Div(wsc.y, ps.y), Div(wsc.z, ps.z));
        }
        Engine.Wake(g, false);
    }
    static float Div(float a, float b) => b == 0 ? a : a / b;
}
