// Stand-in for Unity (UnityEngine core): Debug, Application, PlayerPrefs, Screen, QualitySettings, RenderSettings, Cursor,
// Animator, ParticleSystem, Renderer, Material, Camera.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine;

// Lines go to UnityHost.Log; warnings and errors are prefixed.
public static class Debug
{
    static void Write(string s) => UnityHost.Log?.Invoke(s);
    static string Str(object o) => o?.ToString() ?? "Null";
    public static void Log(object message) => Write(Str(message));
    public static void LogWarning(object message) => Write("Warning: " + Str(message));
    public static void LogError(object message) => Write("Error: " + Str(message));
    public static void LogException(Exception exception) => Write("Error: " + exception);
}

public static class Application
{
    public static bool quitRequested;   // set by Quit(); nothing exits
    // UNITY_PERSISTENT_DATA_PATH if set, else <temp>/InfiniteDungeons (created)
    public static string persistentDataPath
    {
        get
        {
            var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "InfiniteDungeons");
            Directory.CreateDirectory(p);
            return p;
        }
    }
    public static void Quit() => quitRequested = true;
}

// In memory only.
public static class PlayerPrefs
{
    internal static readonly Dictionary<string, object> values = new();
    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
    public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    public static void SetInt(string key, int value) => values[key] = value;
    public static void SetString(string key, string value) => values[key] = value;
    public static void DeleteAll() => values.Clear();
}

public record struct Resolution
{
    public int width, height;
}

public static class Screen
{
    public static Resolution[] resolutions => new Resolution[] { new() { width = 1280, height = 720 }, new() { width = 1920, height = 1080 }, new() { width = 2560, height = 1440 } };
    public static Resolution currentResolution { get; private set; } = new() { width = 1920, height = 1080 };
    public static bool fullScreen { get; set; } = true;
    public static int width => currentResolution.width;
    public static int height => currentResolution.height;
    public static void SetResolution(int width, int height, bool fullscreen)
    {
        // The new size is applied at once, so Screen.width and Screen.height change immediately,
        // unlike Unity, which applies a resolution change at the end of the frame.
        currentResolution = new Resolution { width = width, height = height };
        fullScreen = fullscreen;
    }
    internal static void Reset() => SetResolution(1920, 1080, true);
}

public static class QualitySettings
{
    static int level = 3;
    /// <summary>
    /// This stub ignores applyExpensiveChanges and clamps the index to a fixed range of 0 to 5,
    /// while Unity's levels are the project's own quality list.
    /// </summary>
    public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Math.Clamp(index, 0, 5);
    public static int GetQualityLevel() => level;
    internal static void Reset() => level = 3;
}

public static class RenderSettings
{
    public static Material skybox;
    public static bool fog;
    public static Color fogColor = Color.gray;
    public static float fogDensity = 0.01f;
    internal static void Reset() { skybox = null; fog = false; fogColor = Color.gray; fogDensity = 0.01f; }
}

public static class Cursor
{
    public static bool visible = true;
}

// Parameters only (no state machine); names map to ids with StringToHash.
public class Animator : Behaviour
{
    readonly Dictionary<int, float> values = new();
    public static int StringToHash(string name)
    {
        unchecked
        {
            int h = (int)2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            return h;
        }
    }
    float Get(int id) => values.TryGetValue(id, out var v) ? v : 0;
    public void SetInteger(string name, int value) => values[StringToHash(name)] = value;
    public int GetInteger(string name) => (int)Get(StringToHash(name));
    public void SetBool(string name, bool value) => values[StringToHash(name)] = value ? 1 : 0;
    public void SetBool(int id, bool value) => values[id] = value ? 1 : 0;
    public bool GetBool(string name) => Get(StringToHash(name)) != 0;
    public void SetTrigger(int id) => SetBool(id, true);
}

public class ParticleSystem : Component
{
}

public class Material : Object
{
    public Material(string name) { this.name = name; }
}

// bounds: a unit box scaled by the transform (as a unit mesh would be); empty while inactive in the hierarchy, as in Unity.
public class Renderer : Component
{
    public Material material;
    public Bounds bounds => gameObject.activeInHierarchy ? Physics.WorldBox(transform, new Bounds(Vector3.zero, Vector3.one)) : new Bounds(Vector3.zero, Vector3.zero);
}

public class MeshRenderer : Renderer { }

public class Camera : Behaviour
{
    public float fieldOfView = 60;
    // the first enabled, active camera tagged "MainCamera" in the loaded scenes
    public static Camera main
    {
        get
        {
            foreach (var c in Engine.components)
                if (c is Camera cam && !cam.destroyed && cam.CompareTag("MainCamera") && cam.isActiveAndEnabled && cam.gameObject.InLoadedScene)
                    return cam;
            return null;
        }
    }
    // perspective ray from the camera's transform through a screen pixel (Screen.width x Screen.height)
    public Ray ScreenPointToRay(Vector3 pos)
    {
        float t = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
        var d = new Vector3((2 * pos.x / Screen.width - 1) * t * aspect, (2 * pos.y / Screen.height - 1) * t, 1);
        return new Ray(transform.position, transform.rotation * d);
    }
}
