// Stand-in for Unity (Addressables package): assets registered by the host under an address or label; loads finish on a later frame.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { Succeeded, Failed }

    // A class rather than Unity's struct; yield it in a coroutine, await .Task or add to Completed.
    public sealed class AsyncOperationHandle<TObject> : IOp
    {
        readonly TaskCompletionSource<TObject> tcs = new();
        Action<AsyncOperationHandle<TObject>> completed;
        public TObject Result { get; private set; }
        public AsyncOperationStatus Status { get; private set; }
        public bool IsDone { get; private set; }
        public Task<TObject> Task => tcs.Task;
        bool IOp.Done => IsDone;

        // a handler added after completion runs at once
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (IsDone) Run(value); else completed += value; }
            remove { completed -= value; }
        }

        internal void Finish(TObject result, bool ok)
        {
            Result = result;
            Status = ok ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            IsDone = true;
            var c = completed;
            completed = null;
            if (c != null) foreach (Action<AsyncOperationHandle<TObject>> h in c.GetInvocationList()) Run(h);
            tcs.TrySetResult(result);
        }
        void Run(Action<AsyncOperationHandle<TObject>> h)
        {
            try { h(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        internal static Dictionary<string, List<Object>> registry = new();

        // Result: the first asset of the key, or null (Status Failed, a warning) for an unknown key.
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var h = new AsyncOperationHandle<TObject>();
            Engine.Later(() =>
            {
                var all = Assets<TObject>(key);
                h.Finish(all.Count > 0 ? all[0] : default, all.Count > 0);
            });
            return h;
        }

        // Result: every asset of the key or label (an empty list for an unknown key).
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            var h = new AsyncOperationHandle<IList<TObject>>();
            Engine.Later(() =>
            {
                var all = Assets<TObject>(key);
                if (callback != null) foreach (var a in all) callback(a);
                h.Finish(all, all.Count > 0);
            });
            return h;
        }

        static List<T> Assets<T>(object key)
        {
            var r = new List<T>();
            if (registry.TryGetValue(key?.ToString() ?? "", out var list))
                foreach (var a in list)
                {
                    if (a is T t) r.Add(t);
                    else if (a is GameObject g && g.GetComponent<T>() is T c) r.Add(c);
                }
            if (r.Count == 0) Debug.LogWarning($"Addressables: no {typeof(T).Name} for key '{key}'");
            return r;
        }
    }
}
