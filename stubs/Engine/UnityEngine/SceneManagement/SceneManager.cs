// Stands in for UnityEngine.SceneManagement: scenes registered by the host with a builder, loaded in the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> pending = new List<(int, LoadSceneMode, AsyncOperation)>();
        /// <summary>
        /// Unity always reports the scene it started with. Here, until the first load, the active
        /// scene has an empty name and build index -1.
        /// </summary>
        static Scene active = new Scene { name = "", buildIndex = -1 };
        static bool initialized;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings { get { return scenes.Count; } }

        public static void RegisterScene(int buildIndex, string name, Action build) { scenes[buildIndex] = (name, build); }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { Queue(sceneBuildIndex, mode); }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Queue(IndexOf(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(sceneBuildIndex, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Queue(IndexOf(sceneName), mode); }

        static int IndexOf(string name)
        {
            foreach (var s in scenes) if (s.Value.name == name) return s.Key;
            return -1;
        }

        static AsyncOperation Queue(int index, LoadSceneMode mode)
        {
            if (!scenes.ContainsKey(index))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation { progress = 0.9f };
            pending.Add((index, mode, op));
            return op;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0 && pending[0].op.allowSceneActivation)
            {
                var (index, mode, op) = pending[0];
                pending.RemoveAt(0);
                Load(index, mode);
                op.Complete();
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            // Only BeforeSceneLoad and AfterSceneLoad methods run here, once around the first
            // scene loaded. Unity also runs its SubsystemRegistration, AfterAssembliesLoaded and
            // BeforeSplashScreen methods before that, which this stub never calls.
            if (!initialized) RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            if (mode == LoadSceneMode.Single)
                foreach (GameObject go in EngineLoop.objects.ToArray())
                    if (go && go.transform.parent == null && !go.keepOnLoad) Lifecycle.Destroy(go);
            var (name, build) = scenes[index];
            var scene = new Scene { name = name, buildIndex = index };
            if (mode == LoadSceneMode.Single) active = scene;
            Lifecycle.Guard(() => build?.Invoke());
            if (sceneLoaded != null) Lifecycle.Guard(() => sceneLoaded(scene, mode));
            if (!initialized) { initialized = true; RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad); }
        }

        static void RunInitializers(RuntimeInitializeLoadType when)
        {
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            var methods = new List<MethodInfo>();
            while (queue.Count > 0)
            {
                Assembly asm = queue.Dequeue();
                string n = asm.GetName().Name;
                if (!seen.Add(n) || n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib") continue;
                foreach (AssemblyName r in asm.GetReferencedAssemblies())
                    if (!seen.Contains(r.Name)) try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a && a.loadType == when)
                            methods.Add(m);
            }
            foreach (MethodInfo m in methods) Lifecycle.Guard(() => m.Invoke(null, null));
        }

        internal static void Reset()
        {
            scenes.Clear();
            pending.Clear();
            active = new Scene { name = "", buildIndex = -1 };
            initialized = false;
            sceneLoaded = null;
        }
    }
}
