// Stand-in for Unity (UnityEngine.SceneManagement): a build list of scenes whose setup (from the host) creates their objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single = 0, Additive = 1 }

internal sealed class SceneData
{
    public string name;
    public int index;
    public bool loaded = true;
    public readonly List<GameObject> roots = new();
}

public struct Scene
{
    internal readonly SceneData d;
    internal Scene(SceneData d) { this.d = d; }
    public string name => d?.name;
    public int buildIndex => d?.index ?? -1;
    public bool IsValid() => d != null && d.loaded;
    public override string ToString() => name ?? "(invalid scene)";
}

public static class SceneManager
{
    sealed class Op
    {
        public int index = -1, steps;
        public LoadSceneMode mode;
        public SceneData unload;
        public AsyncOperation op;
    }

    internal static List<(string name, Action setup)> build = new();
    internal static List<SceneData> loaded = new();
    internal static SceneData active, settingUp;
    static List<Op> ops = new();
    internal static bool Pending => ops.Count > 0;

    public static event Action<Scene, LoadSceneMode> sceneLoaded;
    public static event Action<Scene> sceneUnloaded;

    public static Scene GetActiveScene() => new Scene(active);
    public static Scene GetSceneByName(string name) => new Scene(loaded.Find(s => s.name == name));

    // Loads happen at the end of the frame (Single unloads every loaded scene first).
    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(IndexOf(sceneName), mode, false);
    public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(Check(sceneBuildIndex), mode, false);
    // progress rises 0.3, 0.6, 0.9 over three frames, then the scene loads and isDone
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(IndexOf(sceneName), mode, true);

    public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
    public static AsyncOperation UnloadSceneAsync(Scene scene)
    {
        if (!scene.IsValid()) { Debug.LogError("Scene to unload is invalid"); return null; }
        if (loaded.Count < 2) { Debug.LogWarning("Unloading the last loaded scene is not supported"); return null; }
        var op = new Op { unload = scene.d, op = new AsyncOperation() };
        ops.Add(op);
        return op.op;
    }

    public static void MoveGameObjectToScene(GameObject go, Scene scene)
    {
        // A child object or an invalid scene only logs an error and returns here, where Unity
        // throws an ArgumentException instead.
        if (go.transform.parent is not null || !scene.IsValid()) { Debug.LogError("MoveGameObjectToScene: needs a root object and a loaded scene"); return; }
        go.sceneData?.roots.Remove(go);
        scene.d.roots.Add(go);
        Engine.SetScene(go, scene.d);
        Engine.Wake(go, false);
    }

    static int IndexOf(string name)
    {
        int i = build.FindIndex(b => b.name == name);
        if (i < 0) Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
        return i;
    }
    static int Check(int index)
    {
        if (index >= 0 && index < build.Count) return index;
        Debug.LogError($"Cannot load scene: Invalid scene with build index: {index}");
        return -1;
    }
    static AsyncOperation Queue(int index, LoadSceneMode mode, bool async)
    {
        if (index < 0) return null;
        var op = new Op { index = index, mode = mode, op = async ? new AsyncOperation() : null };
        ops.Add(op);
        return op.op;
    }

    internal static void EndOfFrame()
    {
        if (ops.Count == 0) return;
        var list = ops;
        ops = new();
        var keep = new List<Op>();
        foreach (var op in list)
        {
            if (op.unload != null) Unload(op.unload);
            else if (op.op != null && op.steps < 3) { op.op.progress = 0.3f * ++op.steps; keep.Add(op); continue; }
            else Load(op.index, op.mode);
            op.op?.Finish();
        }
        ops.InsertRange(0, keep);
    }

    // Builds the scene now: the host's setup, then Awake for its active objects.
    internal static void Load(int index, LoadSceneMode mode)
    {
        var (name, setup) = build[index];
        if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) Unload(s);
        var scene = new SceneData { name = name, index = index };
        loaded.Add(scene);
        if (mode == LoadSceneMode.Single || active == null) active = scene;
        settingUp = scene;
        Engine.deferAwake++;
        Engine.Guard(setup);
        settingUp = null;
        Engine.deferAwake--;
        foreach (var g in scene.roots.ToArray()) Engine.Wake(g, false);
        Engine.Guard(() => sceneLoaded?.Invoke(new Scene(scene), mode));
    }

    internal static void Unload(SceneData s)
    {
        if (!s.loaded) return;
        foreach (var g in s.roots.ToArray()) Engine.DestroyNow(g);
        s.loaded = false;
        loaded.Remove(s);
        if (active == s) active = loaded.Count > 0 ? loaded[0] : null;
        Engine.Guard(() => sceneUnloaded?.Invoke(new Scene(s)));
    }

    // Where a new object goes: the scene being set up, else the active one (an "Untitled" scene if none is loaded).
    internal static SceneData ForNewObject()
    {
        if (settingUp != null) return settingUp;
        if (active == null) loaded.Add(active = new SceneData { name = "Untitled", index = -1 });
        return active;
    }

    internal static void Reset()
    {
        build = new();
        loaded = new();
        active = settingUp = null;
        ops = new();
        sceneLoaded = null;
        sceneUnloaded = null;
    }
}
