// Stands in for Unity's Instantiate: copies a GameObject hierarchy (or an asset), remapping references inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Enable();
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            Transform t = clone.transform;
            if (parent != null) t.SetParent(parent, worldPositionStays);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            if (clone.activeInHierarchy) Lifecycle.Propagate(clone, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            if (!source.activeSelf) clone.SetActive(false);
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.transform.CopyFrom(source.transform);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components)
                if (c && !(c is Transform)) map[c] = Lifecycle.Attach(clone, c.GetType());
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.transform.parentTransform = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        static IEnumerable<FieldInfo> FieldsToCopy(Type type)
        {
            if (type.Assembly != typeof(Object).Assembly) return SerializedFields.Of(type).Concat(typeof(Behaviour).IsAssignableFrom(type) ? EnabledField : Array.Empty<FieldInfo>());
            var fields = new List<FieldInfo>();
            for (Type t = type; t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                if (t != typeof(MonoBehaviour)) fields.AddRange(t.GetFields(Declared).Where(f => !f.IsLiteral && !f.IsInitOnly));
            return fields;
        }

        static readonly FieldInfo[] EnabledField = { typeof(Behaviour).GetField("isEnabled", BindingFlags.Instance | BindingFlags.NonPublic) };

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            IEnumerable<FieldInfo> fields = source is Object ? FieldsToCopy(source.GetType()) : SerializedFields.Of(source.GetType());
            foreach (FieldInfo f in fields) f.SetValue(target, CopyValue(f.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is Delegate) return value;
            if (SerializedFields.IsList(t) || value is IDictionary)
            {
                object copy = Activator.CreateInstance(t);
                if (value is IDictionary d) foreach (DictionaryEntry e in d) ((IDictionary)copy)[e.Key] = CopyValue(e.Value, map);
                else foreach (object item in (IList)value) ((IList)copy).Add(CopyValue(item, map));
                return copy;
            }
            if (!SerializedFields.IsSerializableType(t)) return value;
            object n = Activator.CreateInstance(t, true);
            CopyFields(value, n, map);
            return n;
        }
    }
}
