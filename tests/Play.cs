// Test helper: the game as the host starts it, from a clean slate each time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
    /// <summary>
    /// Each test starts its game through Fresh, so no test sees the static state, log or saved data
    /// of another.
    /// </summary>
    static class Play
    {
        // The game scripts' static fields as they first were: restored before each game, as Unity's domain reload does.
        static readonly List<(FieldInfo field, object value)> firstValues = typeof(InGameMenu).Assembly.GetTypes()
            .Where(type => !type.IsGenericTypeDefinition)
            .SelectMany(type =>
            {
                // Runs each type's static initializers first, so the values recorded are the
                // initialized ones.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                return type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            })
            .Where(field => !field.IsLiteral && !field.IsInitOnly)
            .Select(field => (field, field.GetValue(null)))
            .ToList();

        // Debug lines and scene changes of the current game
        public static readonly List<string> Log = new List<string>();

        /* (Fresh) A fresh engine with the host's scenes and prefabs, an empty data folder, and the scene loaded if named */
        public static void Fresh(string scene = null)
        {
            foreach (var (field, value) in firstValues)
            {
                // This includes static events, so handlers added by an earlier game are dropped
                // here.
                field.SetValue(null, value);
            }
            UnityHost.Reset();
            Log.Clear();
            UnityHost.Log = Log.Add;
            // A new random folder on every call, so data saved by an earlier game is never found.
            string folder = Path.Combine(Path.GetTempPath(), "InfiniteDungeonsTests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            // Relative paths then resolve against the test output folder, wherever the runner was
            // started.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Game.Scenes.Setup();
            if (scene != null)
            {
                SceneManager.LoadScene(scene);
                // SceneManager.LoadScene completes only on the next frame; this step makes the
                // scene's objects exist on return.
                UnityHost.Step();
            }
        }

        /* (Command) Runs host commands, one a line */
        public static void Command(params string[] lines)
        {
            foreach (string line in lines)
            {
                Game.Program.Execute(line);
            }
        }

        public static GameObject Find(string path) => UnityHost.FindAny(path);

        public static GameObject Player => GameObject.FindGameObjectWithTag("Player");

        /* (StaleHandlers) Handlers of the level end and player death events whose script is destroyed */
        public static IEnumerable<object> StaleHandlers() =>
            new[] { typeof(EndLevelEventManager).GetField("RaiseLevelEnd", BindingFlags.Static | BindingFlags.NonPublic),
                typeof(HealthSystem).GetField("PlayerDied", BindingFlags.Static | BindingFlags.NonPublic) }
            .SelectMany(field => ((Delegate)field.GetValue(null))?.GetInvocationList() ?? new Delegate[0])
            .Select(handler => handler.Target)
            .Where(target => target is UnityEngine.Object script && script == null);
    }
}
