// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement, and Addressables'
// scene loading): scenes are registered by name with the code that builds their content; a load
// destroys what was not kept with DontDestroyOnLoad, builds the new content and fires sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Holds the scenes as pairs of name and build action, indexed by the order they were first
    /// registered. A load request is queued as an AsyncOperation, and ProcessLoads runs each queued
    /// load whose allowSceneActivation is set. A Single load destroys every root object not kept on
    /// load, then builds the scene with its index as the active handle. An Additive load then
    /// restores the previous handle.
    /// </summary>
    internal static class SceneRegistry
    {
        internal const int KeptHandle = -1;
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> pending = new List<(int, LoadSceneMode, AsyncOperation)>();
        internal static int activeSceneHandle;

        internal static void Reset() { scenes.Clear(); pending.Clear(); activeSceneHandle = 0; }

        internal static void Register(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
        }

        internal static int Count => scenes.Count;
        internal static int IndexOf(string name)
        {
            int i = scenes.FindIndex(s => s.name == name || s.name.EndsWith("/" + name));
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return i;
        }
        internal static string NameOf(int index) => index >= 0 && index < scenes.Count ? scenes[index].name : "";

        internal static Scene SceneOf(GameObject go) => go.transform.root.gameObject.keptOnLoad ? new Scene(KeptHandle) : new Scene(go.sceneHandle);

        internal static AsyncOperation Queue(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
            var op = new AsyncOperation();
            pending.Add((index, mode, op));
            return op;
        }

        internal static void ProcessLoads()
        {
            foreach (var p in pending.ToList())
            {
                if (!p.op.allowSceneActivation) continue;
                pending.Remove(p);
                Load(p.index, p.mode);
                p.op.Complete();
            }
        }

        /// <summary>Loads at once: what the engine does between two frames.</summary>
        internal static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var go in EngineHost.LiveObjects().Where(g => g.transform.parent == null && !g.keptOnLoad).ToList())
                    EngineHost.DestroyNow(go);
            int prev = activeSceneHandle;
            activeSceneHandle = index;
            EngineHost.Build(scenes[index].build);
            if (mode == LoadSceneMode.Additive) activeSceneHandle = prev;
            SceneManager.RaiseLoaded(new Scene(index), mode);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => handle == SceneRegistry.KeptHandle ? "DontDestroyOnLoad" : SceneRegistry.NameOf(handle);
        public int buildIndex => handle == SceneRegistry.KeptHandle ? -1 : handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        public static Scene GetActiveScene() => new Scene(SceneRegistry.activeSceneHandle);
        public static void LoadScene(string name) => SceneRegistry.Queue(SceneRegistry.IndexOf(name), LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => SceneRegistry.Queue(SceneRegistry.IndexOf(name), mode);
        public static void LoadScene(int index) => SceneRegistry.Queue(index, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name) => SceneRegistry.Queue(SceneRegistry.IndexOf(name), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int index) => SceneRegistry.Queue(index, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => SceneRegistry.Queue(SceneRegistry.IndexOf(name), mode);
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        internal int index;
        internal LoadSceneMode mode;
        public AsyncOperation ActivateAsync() => SceneRegistry.Queue(index, mode);
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        internal T result;
        /// <summary>
        /// This is always true in this stub, while in Addressables it becomes true only once the
        /// operation completes. Here the scene is only queued, and it is built later when the
        /// queued load runs.
        /// </summary>
        public bool IsDone => true;
        public T Result => result;
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;
    using UnityEngine.ResourceManagement.ResourceProviders;

    public static class Addressables
    {
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            var inst = new SceneInstance { index = SceneRegistry.IndexOf(key.ToString()), mode = loadMode };
            if (activateOnLoad) inst.ActivateAsync();
            return new AsyncOperationHandle<SceneInstance> { result = inst };
        }
    }
}
