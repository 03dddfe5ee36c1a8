// Stands in for what Unity's deserializer gives a scene object: empty lists, "" strings, new [Serializable] objects and blank referenced objects.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Placeholders
    {
        /// <summary>
        /// Unity nests serialized plain classes up to ten levels and leaves an unassigned Object
        /// field null. Here plain classes are made at most six deep, and blank Objects are made
        /// while the depth is below two.
        /// </summary>
        const int MaxObjectDepth = 2, MaxClassDepth = 6;

        [ThreadStatic] static List<Type> filling;

        internal static void Fill(Component c, int depth)
        {
            filling = filling ?? new List<Type>();
            filling.Add(c.GetType());
            try { Fill(c, depth, c.transform); }
            finally { filling.RemoveAt(filling.Count - 1); }
        }

        internal static void Fill(object target, int depth, Transform owner, int classDepth = 0)
        {
            foreach (FieldInfo f in SerializedFields.Of(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                object value = Make(f.FieldType, f.Name, depth, owner, classDepth);
                if (value != null) f.SetValue(target, value);
            }
        }

        static object Make(Type t, string name, int depth, Transform owner, int classDepth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (SerializedFields.IsList(t)) return Activator.CreateInstance(t);
            if (t.IsValueType) return null;
            if (!typeof(Object).IsAssignableFrom(t))
            {
                if (classDepth >= MaxClassDepth || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                object o = Activator.CreateInstance(t, true);
                Fill(o, depth, owner, classDepth + 1);
                return o;
            }
            Object art = Art(t, name);
            if (art != null || depth >= MaxObjectDepth) return art;
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                if (t.IsAbstract) return null;
                ScriptableObject so = ScriptableObject.Create(t, true, depth + 1);
                so.name = name;
                so.Enable();
                return so;
            }
            if (owner == null || filling.Exists(t.IsAssignableFrom) || (t != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract))) return null;
            var go = new GameObject(name);
            go.transform.SetParent(owner, false);
            return t == typeof(GameObject) ? go : (object)go.AddComponent(t, depth + 1);
        }

        internal static Object Art(Type t, string name)
        {
            Object o = null;
            if (t == typeof(Sprite)) o = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else if (t == typeof(Texture2D) || t == typeof(Texture)) o = new Texture2D(4, 4);
            else if (t == typeof(Material)) o = new Material((Shader)null);
            else if (t == typeof(AudioClip)) o = new AudioClip();
            if (o != null) o.name = name;
            return o;
        }
    }
}
