// Stand-in for UnityEngine's PlayerPrefs: a JSON file in Application.persistentDataPath, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps one store of string and int tables, loaded lazily under a lock and read again when the
    /// data path changes; setting a key drops it from both tables first, so each key holds one
    /// type.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
        }

        static readonly object s_Lock = new object();
        static Store s_Store;
        static string s_LoadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        // The store of the current persistentDataPath (read again when the path changed).
        static Store Current
        {
            get
            {
                string path = FilePath;
                if (s_Store == null || s_LoadedFrom != path)
                {
                    s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                    s_LoadedFrom = path;
                }
                return s_Store;
            }
        }

        internal static void Reload()
        {
            lock (s_Lock) s_Store = null;
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Store store = Current;
                File.WriteAllText(s_LoadedFrom, JsonSerializer.Serialize(store));
            }
        }

        static void Set<T>(Func<Store, Dictionary<string, T>> table, string key, T value)
        {
            lock (s_Lock)
            {
                Store store = Current;
                store.Strings.Remove(key);
                store.Ints.Remove(key);
                table(store)[key] = value;
            }
            // Unity writes only on Save or quit; here each set saves.
            Save();
        }

        static T Get<T>(Func<Store, Dictionary<string, T>> table, string key, T defaultValue)
        {
            lock (s_Lock)
            {
                T value;
                return table(Current).TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value) { Set(s => s.Strings, key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(s => s.Ints, key, value); }

        public static string GetString(string key, string defaultValue) { return Get(s => s.Strings, key, defaultValue); }
        public static int GetInt(string key, int defaultValue) { return Get(s => s.Ints, key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Store s = Current;
                return s.Strings.ContainsKey(key) || s.Ints.ContainsKey(key);
            }
        }
    }
}
