// Stands in for UnityEngine.PlayerPrefs: a JSON file "PlayerPrefs.json" in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static Store store;
        static string loadedFrom;
        static bool dirty;

        static Store Data
        {
            get
            {
                string folder = Application.persistentDataPath;
                // Unity's prefs storage does not depend on Application.persistentDataPath. Here,
                // when that folder changes, unsaved values are first written to the old folder and
                // then the new folder's file is read.
                if (store == null || loadedFrom != folder)
                {
                    if (store != null) Flush();
                    string file = Path.Combine(folder, "PlayerPrefs.json");
                    store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
                    loadedFrom = folder;
                }
                return store;
            }
        }

        static void Remove(string key) { Data.ints.Remove(key); store.floats.Remove(key); store.strings.Remove(key); }

        public static void SetInt(string key, int value) { lock (gate) { Remove(key); store.ints[key] = value; dirty = true; } }
        public static void SetFloat(string key, float value) { lock (gate) { Remove(key); store.floats[key] = value; dirty = true; } }
        public static void SetString(string key, string value) { lock (gate) { Remove(key); store.strings[key] = value ?? ""; dirty = true; } }

        public static int GetInt(string key, int defaultValue = 0) { lock (gate) return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { lock (gate) return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { lock (gate) return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static bool HasKey(string key) { lock (gate) return Data.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { Remove(key); dirty = true; } }
        public static void DeleteAll() { lock (gate) { Data.ints.Clear(); store.floats.Clear(); store.strings.Clear(); dirty = true; } }

        public static void Save() { lock (gate) { dirty = true; Flush(); } }

        internal static void Flush()
        {
            lock (gate)
            {
                if (!dirty || store == null) return;
                Directory.CreateDirectory(loadedFrom);
                string file = Path.Combine(loadedFrom, "PlayerPrefs.json");
                File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(store, Formatting.Indented));
                File.Move(file + ".tmp", file, true);
                dirty = false;
            }
        }

        internal static void Reload() { lock (gate) { Flush(); store = null; } }
    }
}
