// Stands in for Unity's script lifecycle: Awake/OnEnable/OnDisable/OnDestroy calls, activation and destruction.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Lifecycle
    {
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> methods = new ConcurrentDictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            return methods.GetOrAdd((type, name), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == key.Item2 && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1);
                    if (m != null) return m;
                }
                return null;
            });
        }


        internal static object Call(object target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
            if (c is Animator animator) EngineLoop.animators.Add(animator);
            return c;
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (!mb.isOn && mb.enabled && !mb.destroyed && mb.go.activeInHierarchy) { mb.isOn = true; Call(mb, "OnEnable"); }
        }

        internal static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb && mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
        }

        internal static void HierarchyActivationChanged(GameObject go, bool before)
        {
            if (go.activeInHierarchy != before) Propagate(go, !before);
        }

        internal static void Propagate(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (active) Activate(c);
                else { Deactivate(c); if (c is MonoBehaviour mb) Coroutine.Stop(mb, x => true); }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy == active) Propagate(child.gameObject, active);
        }

        internal static void Destroy(Object obj)
        {
            // This call tears everything down at once, children first, then the components;
            // Unity's Object.Destroy waits until after the current Update loop, so if this runs
            // straight from a Destroy call, code later in the same frame finds the object already
            // destroyed.
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                go.destroyed = true;
            }
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component comp)
            {
                DestroyComponent(comp);
                comp.go.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                Coroutine.Stop(mb, x => true);
                Invocation.Cancel(mb, null);
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.destroyed = true;
        }
    }
}
