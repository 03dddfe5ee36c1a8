// This stand-in's own frame driver: the host and the tests run frames, reset the engine and post work to the frame loop here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly List<(int generation, Action action)> posted = new List<(int, Action)>();
        static int generation;

        // The prefabs that a scene's builder puts in the Resources folder, by path.
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        public static event Action<float> Ticked;
        public static event Action Resetting;

        public static void Post(Action action)
        {
            lock (posted) posted.Add((generation, action));
        }

        internal static void ScheduleDestroy(Object obj, float delay) { pendingDestroys.Add((obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj) { Lifecycle.Destroy(obj); }

        public static void Tick(float deltaTime)
        {
            Time.Advance(deltaTime);
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (!b.isOn || b.started || b.destroyed) continue;
                b.started = true;
                if (Lifecycle.Call(b, "Start") is IEnumerator routine && b.isOn) b.StartCoroutine(routine);
            }
            CallAll("Update");
            Invocation.Run();
            Coroutine.Pass(false);
            foreach (Animator animator in animators.ToArray()) animator.Advance(deltaTime);
            CallAll("LateUpdate");
            (int, Action)[] work;
            lock (posted) { work = posted.ToArray(); posted.Clear(); }
            foreach ((int gen, Action action) in work)
                if (gen == generation) Lifecycle.Guard(action);
            Ticked?.Invoke(deltaTime);
            Coroutine.Pass(true);
            SceneManager.ProcessPending();
            foreach (var d in pendingDestroys.Where(d => d.time <= Time.time).ToList())
            {
                pendingDestroys.Remove(d);
                if (d.obj) Lifecycle.Destroy(d.obj);
            }
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            animators.RemoveAll(a => a.destroyed);
            Input.EndFrame();
            PlayerPrefs.Flush();
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.isOn && b.started && !b.destroyed) Lifecycle.Call(b, message);
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.destroyed) continue;
                Lifecycle.Call(b, "OnApplicationPause", paused);
                Lifecycle.Call(b, "OnApplicationFocus", !paused);
            }
        }

        internal static void SendToAll(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.destroyed) Lifecycle.Call(b, message);
        }

        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (GameObject go in objects.ToArray())
                if (go && go.transform.parent == null) Lifecycle.Guard(() => Lifecycle.Destroy(go));
            objects.Clear();
            behaviours.Clear();
            animators.Clear();
            pendingDestroys.Clear();
            lock (posted) { posted.Clear(); generation++; }
            Coroutine.Clear();
            Invocation.Clear();
            Time.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reload();
            Application.Reset();
            Input.EndFrame();
            Resources.Reset();
            RenderTexture.active = null;
        }
    }
}
