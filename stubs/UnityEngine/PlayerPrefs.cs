// Stand-in for the Unity engine's PlayerPrefs: kept in <Player.DataPath>/PlayerPrefs.json, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;

        private static string FilePath { get { return Path.Combine(Player.DataPath, "PlayerPrefs.json"); } }

        /// <summary>Forgets the values in memory; they are read again from the file on next use.</summary>
        internal static void Reload() { s_Values = null; }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return s_Values;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        foreach (JsonProperty v in p.Value.EnumerateObject())
                        {
                            if (v.Name == "int") s_Values[p.Name] = v.Value.GetInt32();
                            else s_Values[p.Name] = v.Value.GetString();
                        }
                    }
                }
                return s_Values;
            }
        }

        public static void Save()
        {
            Dictionary<string, Dictionary<string, object>> file = new Dictionary<string, Dictionary<string, object>>();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string kind = kv.Value is int ? "int" : "string";
                file[kv.Key] = new Dictionary<string, object> { { kind, kv.Value } };
            }
            Directory.CreateDirectory(Player.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        private static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }
    }
}
