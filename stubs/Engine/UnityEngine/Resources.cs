// Stands in for UnityEngine.ScriptableObject and UnityEngine.Resources: assets come from Resources/<path>.json next to the program, prefabs from what the scene builder registers in EngineLoop.Prefabs; art comes back blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = Create(type, true);
            so.Enable();
            return so;
        }

        internal static ScriptableObject Create(Type type, bool fill, int depth = 0)
        {
            // As Unity does, a type with no parameterless constructor (CatBioItem) is made without one: only the base's runs.
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            var so = (ScriptableObject)(ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type));
            if (ctor == null) typeof(ScriptableObject).GetConstructor(Type.EmptyTypes).Invoke(so, null);
            so.name = "";
            if (fill) Placeholders.Fill(so, depth, null);
            return so;
        }

        internal void Enable()
        {
            Lifecycle.Call(this, "Awake");
            Lifecycle.Call(this, "OnEnable");
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue((path, systemTypeInstance), out Object cached) && cached) return cached;
            Object result = null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && File.Exists(file))
            {
                // As an asset names its script: a field that holds a base class gets the asset's own class.
                Type script = ScriptOf(File.ReadAllText(file), systemTypeInstance);
                ScriptableObject so = ScriptableObject.Create(script, true);
                JsonConvert.PopulateObject(File.ReadAllText(file), so, UnityContractResolver.Settings);
                so.name = Path.GetFileName(path);
                so.Enable();
                result = so;
            }
            else if (systemTypeInstance == typeof(TextAsset))
            {
                result = File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
            }
            else if (EngineLoop.Prefabs.TryGetValue(path, out GameObject prefab) && prefab)
            {
                result = systemTypeInstance == typeof(GameObject) ? prefab : prefab.GetComponent(systemTypeInstance);
            }
            else if (typeof(Component).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract && File.Exists(file))
            {
                // A prefab: an object with that component (or the subclass that the file names), its fields from the file.
                Component c = new GameObject(Path.GetFileName(path)).AddComponent(ScriptOf(File.ReadAllText(file), systemTypeInstance));
                JsonConvert.PopulateObject(File.ReadAllText(file), c, UnityContractResolver.Settings);
                result = c;
            }
            else result = Placeholders.Art(systemTypeInstance, Path.GetFileName(path));
            if (result) loaded[(path, systemTypeInstance)] = result;
            return result;
        }

        static Type ScriptOf(string json, Type baseType)
        {
            string script = (string)Newtonsoft.Json.Linq.JObject.Parse(json)["m_Script"];
            if (script == null) return baseType;
            return baseType.Assembly.GetType(script) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).First(t => t != null);
        }

        public static void UnloadAsset(Object assetToUnload) { }

        internal static void Reset() { loaded.Clear(); }
    }
}
