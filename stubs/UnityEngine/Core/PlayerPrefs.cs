// Stand-in for Unity's engine: PlayerPrefs, kept in <Application.persistentDataPath>/PlayerPrefs.json
// (read when first used, written on every change).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static readonly object sync = new object();
        static Store store;

        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    var path = FilePath;
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (sync)
            {
                return Data.ints.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (sync)
            {
                Remove(key);
                Data.ints[key] = value;
                Save();
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (sync)
            {
                return Data.strings.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (sync)
            {
                Remove(key);
                Data.strings[key] = value;
                Save();
            }
        }

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                return Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                Remove(key);
                Save();
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                if (store != null)
                {
                    File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
                }
            }
        }

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
        }

        // Forgets the in-memory copy: the next use reads the file of the current persistentDataPath.
        internal static void Unload()
        {
            lock (sync)
            {
                store = null;
            }
        }
    }
}
