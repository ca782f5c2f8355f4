// Stand-in for Unity: the host API (not Unity's) with which a program plays Unity's part:
// register scenes, prefabs and Addressables, run frames, feed input, press UI handlers, read texts.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine.AddressableAssets;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class UnityHost
{
    public const float FrameTime = Engine.FrameTime;

    // Where Debug lines go.
    public static Action<string> Log = Console.WriteLine;

    // Appends a scene to the build list (build index = order of registration). The setup creates the scene's
    // objects (new GameObject, AddComponent, wiring); Awake runs after it returns, Start on the next frame.
    public static void AddScene(string name, Action setup) => SceneManager.build.Add((name, setup));

    // A prefab: a GameObject in no scene (never updated, no Awake). Give a parent to build its children.
    public static GameObject Prefab(string name, Transform parent = null)
    {
        var g = new GameObject(name, (SceneData)null);
        if (parent is not null) g.transform.SetParent(parent, false);
        return g;
    }

    // Registers assets under an address or a label; several calls for one key append.
    public static void AddAddressable(string key, params Object[] assets)
    {
        if (!Addressables.registry.TryGetValue(key, out var list)) Addressables.registry[key] = list = new();
        list.AddRange(assets);
    }

    // True once some NavMeshSurface.BuildNavMesh() ran (agents move either way).
    public static bool NavMeshBuilt => NavMeshSurface.built;

    // A fresh engine: no scenes, objects, assets or Addressables; time 0; input, PlayerPrefs and settings back to defaults.
    // SceneManager.sceneLoaded/sceneUnloaded handlers are dropped too. Old objects compare equal to null.
    public static void Reset()
    {
        Engine.Reset();
        SceneManager.Reset();
        Physics.Reset();
        Input.Reset();
        Addressables.registry.Clear();
        PlayerPrefs.DeleteAll();
        Application.quitRequested = false;
        Cursor.visible = true;
        RenderSettings.Reset();
        Screen.Reset();
        QualitySettings.Reset();
        NavMeshSurface.built = false;
    }

    // One frame of FrameTime unscaled seconds.
    public static void Step() => Engine.Step();

    public static void Run(float seconds)
    {
        for (int i = Frames(seconds); i > 0; i--) Engine.Step();
    }

    // Runs frames until the condition holds (checked after each frame) or maxSeconds of frames have run.
    // While async void methods wait on something outside the engine (Task.Delay, HTTP) and nothing else is
    // queued, each frame waits up to FrameTime of real time for their continuation.
    public static bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        if (condition()) return true;
        for (int i = Frames(maxSeconds); i > 0; i--)
        {
            Engine.Step();
            if (condition()) return true;
            if (Engine.ctx.running > 0 && Engine.ctx.Idle && Engine.later.Count == 0 && !SceneManager.Pending)
            {
                var sw = Stopwatch.StartNew();
                while (Engine.ctx.Idle && sw.Elapsed.TotalSeconds < FrameTime) Thread.Sleep(1);
            }
        }
        return false;
    }
    static int Frames(float seconds) => (int)Math.Ceiling(seconds / FrameTime - 1e-4);

    // Input: held before a frame = "down" in that frame only, held until released.
    public static void SetKey(KeyCode key, bool held) => _ = held ? Input.keys.Add(key) : Input.keys.Remove(key);
    public static void SetButton(string name, bool held) => _ = held ? Input.buttons.Add(name) : Input.buttons.Remove(name);
    public static void SetAxis(string name, float value) => Input.axes[name] = value;
    public static void SetMouse(Vector3 position, bool leftHeld)
    {
        Input.mousePosition = position;
        Input.mouse = leftHeld;
    }

    // As a button's onClick: the first public method of that name on the target's scripts, with the argument
    // converted to its parameter (string, int, float, bool). Works on inactive objects too. False if no such method.
    public static bool Click(GameObject target, string method, string argument = null)
    {
        foreach (var c in target.components)
            foreach (var m in c is MonoBehaviour ? c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public) : new MethodInfo[0])
            {
                var ps = m.GetParameters();
                if (m.Name != method || ps.Length > 1 || m.DeclaringType.Assembly == typeof(UnityHost).Assembly) continue;
                Engine.Run(() => m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, ps.Length == 0 ? null
                    : new[] { Convert.ChangeType(argument ?? "", ps[0].ParameterType, CultureInfo.InvariantCulture) }, null));
                return true;
            }
        return false;
    }

    // The active Text and TextMeshProUGUI components of the loaded scenes, in hierarchy order.
    public static IEnumerable<(GameObject obj, string text)> Texts()
    {
        foreach (var g in Engine.SceneObjects(false))
            foreach (var c in g.components)
                if (c is UI.Text t) yield return (g, t.text);
                else if (c is TMPro.TextMeshProUGUI tm) yield return (g, tm.text);
    }

    // Like GameObject.Find (name or "A/B/C" path) but also finds inactive objects of the loaded scenes.
    public static GameObject FindAny(string path) => Engine.FindPath(path, true);
}
