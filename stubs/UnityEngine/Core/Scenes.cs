// Stand-in for Unity's scenes and Addressables scene loading (UnityEngine.SceneManagement, UnityEngine.AddressableAssets,
// UnityEngine.ResourceManagement): scenes hold the objects a host-registered builder makes, so the game's code can run
// without the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Not a Unity API: what each scene key holds, registered by the host (kept across EngineLoop.Reset).</summary>
    public static class SceneCatalog
    {
        private static readonly Dictionary<string, Action<Scene>> builders = new Dictionary<string, Action<Scene>>();

        public static void Register(string key, Action<Scene> builder) => builders[key] = builder;
        public static bool Contains(string key) => builders.ContainsKey(key);

        /// <summary>Loads a scene at once (additively, made active): for the host's first scene and the tests.</summary>
        public static Scene Load(string key)
        {
            var data = new SceneData(key);
            if (!Build(data)) throw new ArgumentException($"No scene registered under '{key}'.");
            SceneManager.active = data;
            return new Scene(data);
        }

        /// <summary>Runs the builder with the scene as landing scene; Awake/OnEnable come after it has finished.</summary>
        internal static bool Build(SceneData data)
        {
            if (!builders.TryGetValue(data.name, out var builder)) return false;
            SceneManager.loaded.Add(data);
            data.loaded = true;
            var previous = SceneManager.landing;
            SceneManager.landing = data;
            Lifecycle.deferDepth++;
            try
            {
                builder(new Scene(data));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                SceneManager.landing = previous;
                Lifecycle.deferDepth--;
            }
            Lifecycle.FlushDeferred();
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        private static int lastHandle;
        internal readonly int handle = ++lastHandle;
        internal readonly string name;
        internal bool loaded, unloaded;
        internal AsyncOperation activation;
        internal SceneData(string name) => this.name = name;
    }

    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) => this.data = data;

        public string name => data?.name;
        public int handle => data?.handle ?? 0;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null && !data.unloaded;

        public GameObject[] GetRootGameObjects()
        {
            // An invalid or unloaded scene gives an empty array in this stub, while Unity throws
            // an ArgumentException.
            var roots = new List<GameObject>();
            foreach (var g in Lifecycle.gameObjects)
                if (!g.destroyed && data != null && g.sceneData == data && g.transform.parent == null) roots.Add(g);
            return roots.ToArray();
        }

        public bool Equals(Scene other) => data == other.data;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public class SceneManager
    {
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active, landing;

        static SceneManager() => Clear();

        /// <summary>Where new GameObjects land: the scene being built, else the active scene.</summary>
        internal static SceneData Landing => landing ?? active;

        public static int sceneCount => loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
        public static Scene GetActiveScene() => new Scene(active);

        public static Scene GetSceneByName(string name)
        {
            foreach (var s in loaded)
                if (s.name == name) return new Scene(s);
            return default;
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                Debug.LogError($"SceneManager.SetActiveScene failed; scene '{scene.name}' is not loaded.");
                return false;
            }
            active = scene.data;
            return true;
        }

        /// <summary>Destroys the named scene's objects during the next frame.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // An unknown or unloaded name still gets an operation here that finishes next frame;
            // Unity returns null for a scene that is not loaded.
            var data = GetSceneByName(sceneName).data;
            var op = new AsyncOperation();
            EngineLoop.Schedule(() =>
            {
                if (data != null && !data.unloaded) Unload(data);
                op.Finish();
            });
            return op;
        }

        internal static void Unload(SceneData data)
        {
            foreach (var g in new Scene(data).GetRootGameObjects()) Lifecycle.DestroyNow(g);
            data.loaded = false;
            data.unloaded = true;
            loaded.Remove(data);
            // Unloading the last loaded scene leaves a fresh empty "Main" scene in this stub,
            // while Unity refuses to unload the last loaded scene.
            if (active == data) active = loaded.Count > 0 ? loaded[0] : Fresh();
        }

        private static SceneData Fresh()
        {
            var main = new SceneData("Main") { loaded = true };
            loaded.Add(main);
            return main;
        }

        internal static void Clear()
        {
            foreach (var s in loaded) { s.loaded = false; s.unloaded = true; }
            loaded.Clear();
            landing = null;
            active = Fresh();
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class Op
    {
        internal object result;
        internal bool done, released;
        internal readonly List<(Delegate key, Action call)> completed = new List<(Delegate, Action)>();

        internal void Complete(object value)
        {
            result = value;
            done = true;
            // As in Unity, Completed callbacks run after the loaded objects have had their Start.
            EngineLoop.completions.Add(() =>
            {
                foreach (var c in completed.ToArray()) c.call();
                completed.Clear();
            });
        }

        internal void Add(Delegate key, Action call)
        {
            if (done) call();
            else completed.Add((key, call));
        }

        internal void Remove(Delegate key) => completed.RemoveAll(c => c.key == key);
    }

    /// <summary>Yieldable in a coroutine: it waits while the operation runs.</summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly Op op;
        internal AsyncOperationHandle(Op op) => this.op = op;

        public bool IsDone => op != null && op.done;
        public bool IsValid() => op != null && !op.released;
        /// <summary>As in Unity, reading the result of an invalid (never started or released) handle throws.</summary>
        public TObject Result => !IsValid() ? throw new Exception("Attempting to use an invalid operation handle")
            : op.result is TObject r ? r : default;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var self = this; op.Add(value, () => value(self)); }
            remove => op?.Remove(value);
        }

        public object Current => null;
        public bool MoveNext() => !IsDone;
        public void Reset() { }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal readonly Op op;
        internal AsyncOperationHandle(Op op) => this.op = op;

        public bool IsDone => op != null && op.done;

        public event Action<AsyncOperationHandle> Completed
        {
            add { var self = this; op.Add(value, () => value(self)); }
            remove => op?.Remove(value);
        }

        public object Current => null;
        public bool MoveNext() => !IsDone;
        public void Reset() { }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal SceneData data;
        public Scene Scene => new Scene(data);

        /// <summary>Builds a scene loaded with activateOnLoad false; done during the next frame.</summary>
        public AsyncOperation ActivateAsync()
        {
            var d = data;
            if (d == null || d.loaded || d.unloaded)
            {
                var finished = new AsyncOperation();
                finished.Finish();
                return finished;
            }
            if (d.activation != null) return d.activation;
            var op = d.activation = new AsyncOperation();
            EngineLoop.Schedule(() =>
            {
                if (!d.unloaded) SceneCatalog.Build(d);
                op.Finish();
            });
            return op;
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] private string m_AssetGUID = "";

        public AssetReference() { }
        public AssetReference(string key) => m_AssetGUID = key;

        public virtual object RuntimeKey => m_AssetGUID;
        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    public static class Addressables
    {
        public static AsyncOperationHandle InitializeAsync()
        {
            var op = new Op();
            EngineLoop.Schedule(() => op.Complete(null));
            return new AsyncOperationHandle(op);
        }

        /// <summary>Loads the scene the catalog holds under the key during the next frame; an unknown key fails with an error.</summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single,
            bool activateOnLoad = true, int priority = 100)
        {
            // priority is ignored in this stub, while Addressables passes it on to the scene load.
            if (key is AssetReference r) key = r.RuntimeKey;
            var name = key?.ToString() ?? "";
            var op = new Op();
            EngineLoop.Schedule(() =>
            {
                if (!SceneCatalog.Contains(name))
                {
                    Debug.LogError($"InvalidKeyException: No Location found for Key={name}");
                    op.Complete(default(SceneInstance));
                    return;
                }
                if (loadMode == LoadSceneMode.Single)
                    foreach (var s in SceneManager.loaded.ToArray()) SceneManager.Unload(s);
                var data = new SceneData(name);
                if (activateOnLoad) SceneCatalog.Build(data);
                if (loadMode == LoadSceneMode.Single && activateOnLoad) SceneManager.active = data;
                op.Complete(new SceneInstance { data = data });
            });
            return new AsyncOperationHandle<SceneInstance>(op);
        }

        /// <summary>Destroys the scene's objects during the next frame; autoReleaseHandle invalidates the load handle.</summary>
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
        {
            var op = new Op();
            var load = handle.op;
            if (!handle.IsValid())
            {
                Debug.LogError("Addressables.UnloadSceneAsync: the scene handle is not valid.");
                op.Complete(default(SceneInstance));
                return new AsyncOperationHandle<SceneInstance>(op);
            }
            EngineLoop.Schedule(() =>
            {
                var instance = handle.Result;
                if (instance.data != null && !instance.data.unloaded) SceneManager.Unload(instance.data);
                if (autoReleaseHandle) load.released = true;
                op.Complete(instance);
            });
            return new AsyncOperationHandle<SceneInstance>(op);
        }
    }
}
