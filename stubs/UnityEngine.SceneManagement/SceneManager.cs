// Stand-in for the Unity engine's scene manager: the host registers, per scene name, what to create; loading a
// scene (at the start of the next frame) destroys every object not marked DontDestroyOnLoad, builds the new one,
// wakes its objects and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name => sceneName ?? "";
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static (string name, AsyncOperation op)? pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Register(string name, Action build) => builders[name] = build;
        internal static void Reset() { active = default; pending = null; sceneLoaded = null; }

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError($"There is no scene named '{sceneName}' to load");
                return null;
            }
            var op = new AsyncOperation();
            pending = (sceneName, op);
            return op;
        }

        internal static void ProcessPendingLoad()
        {
            if (pending == null) return;
            var (name, op) = pending.Value;
            pending = null;
            foreach (GameObject root in Engine.Roots().ToList())
                if (!root.persistent) Engine.DestroyNow(root);
            Resources.UnloadUnusedAssets();
            active = new Scene(name);
            Engine.BeginDefer();
            try { builders[name](); Mirror.NetworkIdentity.PrepareSceneObjects(active); }
            finally { Engine.EndDefer(); }
            // Unity writes no such log line when a scene loads.
            Debug.Log($"Scene loaded: {name}");
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            op.Complete();
        }
    }
}
