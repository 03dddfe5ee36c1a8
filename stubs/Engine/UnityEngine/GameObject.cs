// Stands in for UnityEngine.GameObject: components, activation and the lifecycle calls it triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        bool active = true;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object here gets a RectTransform, while Unity gives a plain Transform to
            // objects that are not built as UI.
            var t = new RectTransform();
            t.go = this;
            this.components.Add(t);
            EngineLoop.objects.Add(this);
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any layer and any tag string are taken here; Unity rejects a layer outside 0 to 31 and
        /// throws on a tag that is not defined.
        /// </summary>
        public int layer { get; set; }
        public string tag { get { return tagName; } set { tagName = value; } }
        public bool CompareTag(string tag) { return tagName == tag; }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                    if (!t.gameObject.active) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            Lifecycle.HierarchyActivationChanged(this, before);
        }

        /// <summary>
        /// A name containing '/' is matched whole here, whereas Unity reads it as a path down the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return EngineLoop.objects.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) { return AddComponent(type, 0); }

        internal Component AddComponent(Type type, int depth)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (needed != null && typeof(Component).IsAssignableFrom(needed) && !needed.IsAbstract && GetComponent(needed) == null) AddComponent(needed, depth);
            Component c = Lifecycle.Attach(this, type);
            Placeholders.Fill(c, depth);
            if (activeInHierarchy) Lifecycle.Activate(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => c && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => c && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeSelf) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parentTransform)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && (includeInactive || t.gameObject.activeInHierarchy)) return c;
            }
            return default(T);
        }
    }
}
