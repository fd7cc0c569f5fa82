// Stand-in for Unity's PlayerPrefs: ints, floats and strings kept in one JSON file between runs.
// The path is set by the host (--prefs) or a test; changes are written at the end of each frame.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store = new Store();
        static string path;
        static bool dirty;

        /// <summary>Points the save at a file and reads what it holds; a missing file is an empty save.</summary>
        public static void SetPath(string file)
        {
            path = file;
            store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
            dirty = false;
        }

        public static int GetInt(string key, int defaultValue = 0) { return store.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return store.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return store.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key); }

        public static void SetInt(string key, int value) { Remove(key); store.ints[key] = value; dirty = true; }
        public static void SetFloat(string key, float value) { Remove(key); store.floats[key] = value; dirty = true; }
        public static void SetString(string key, string value) { Remove(key); store.strings[key] = value; dirty = true; }
        public static void DeleteKey(string key) { Remove(key); dirty = true; }
        public static void DeleteAll() { store = new Store(); dirty = true; }
        public static void Save() { dirty = true; Flush(); }

        static void Remove(string key) { store.ints.Remove(key); store.floats.Remove(key); store.strings.Remove(key); }

        internal static void Flush()
        {
            if (!dirty || path == null) return;
            File.WriteAllText(path, JsonSerializer.Serialize(store));
            dirty = false;
        }
    }
}
