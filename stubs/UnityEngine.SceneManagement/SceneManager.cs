// Stand-in for UnityEngine.SceneManagement: scenes are built by code that the start registers under the
// scene's name; LoadSceneAsync replaces every root not kept by DontDestroyOnLoad on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene is a class here, so two scenes are the same only when they are the same object;
    /// Unity's Scene is a struct compared by its handle.
    /// </summary>
    public class Scene
    {
        internal readonly List<GameObject> roots = new List<GameObject>();

        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public bool isLoaded { get; internal set; } = true;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Scene dontDestroy = new Scene("DontDestroyOnLoad");
        static Scene active;
        static Scene loading;
        static readonly List<(string name, AsyncOperation operation)> pending = new List<(string, AsyncOperation)>();

        /// <summary>Stand-in for a scene file: the code that builds the scene of that name.</summary>
        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        public static Scene GetActiveScene() => active ?? new Scene("");

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // An unregistered name throws here, whereas Unity logs an error and returns null for a
            // scene that is not in the build.
            if (!builders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
            var operation = new AsyncOperation();
            pending.Add((sceneName, operation));
            return operation;
        }

        internal static void ProcessPendingLoads()
        {
            var loads = pending.ToArray();
            pending.Clear();
            foreach (var (name, operation) in loads)
            {
                Load(name);
                operation.isDone = true;
            }
        }

        internal static void Load(string name)
        {
            if (active != null)
            {
                foreach (GameObject root in active.roots.ToArray()) Object.Destroy(root);
                Engine.ProcessDestroyQueue();
                active.isLoaded = false;
            }
            var scene = new Scene(name);
            loading = scene;
            Engine.building = true;
            try
            {
                builders[name]();
            }
            finally
            {
                Engine.building = false;
                loading = null;
            }
            active = scene;
            foreach (GameObject root in scene.roots.ToArray()) root.Wake();
        }

        internal static void Clear()
        {
            active = null;
            loading = null;
            pending.Clear();
            dontDestroy.roots.Clear();
        }

        internal static Scene ActiveOrLoading() => loading ?? active;

        internal static void AddRoot(GameObject go, Scene scene)
        {
            SetScene(go, scene);
            if (scene != null && !scene.roots.Contains(go)) scene.roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            go.scene?.roots.Remove(go);
        }

        internal static void SetScene(GameObject go, Scene scene)
        {
            go.scene = scene;
            foreach (Transform child in go.transform.children) SetScene(child.gameObject, scene);
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            RemoveRoot(root);
            AddRoot(root, dontDestroy);
        }

        /// <summary>Every object of the loaded scenes, in hierarchy order: the active scene, then DontDestroyOnLoad.</summary>
        internal static IEnumerable<GameObject> AllLoadedObjects()
        {
            foreach (Scene scene in new[] { active, dontDestroy })
            {
                if (scene == null) continue;
                foreach (GameObject root in scene.roots.ToArray())
                {
                    foreach (GameObject go in Walk(root)) yield return go;
                }
            }
        }

        internal static IEnumerable<(GameObject go, int depth)> Hierarchy()
        {
            foreach (Scene scene in new[] { active, dontDestroy })
            {
                if (scene == null) continue;
                foreach (GameObject root in scene.roots.ToArray())
                {
                    foreach (var item in WalkDepth(root, 0)) yield return item;
                }
            }
        }

        static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject g in Walk(child.gameObject)) yield return g;
            }
        }

        static IEnumerable<(GameObject, int)> WalkDepth(GameObject go, int depth)
        {
            yield return (go, depth);
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (var g in WalkDepth(child.gameObject, depth + 1)) yield return g;
            }
        }
    }
}
