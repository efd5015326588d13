// Stand-in for UnityEngine.PlayerPrefs: kept in a JSON file (env PLAYERPREFS, else playerprefs.json), loaded on first use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_Values;

        /// <summary>
        /// Unity keeps prefs in a store of its own per platform; here the path is read on every
        /// access, so Save writes wherever PLAYERPREFS points at that moment, while the values stay
        /// as loaded from the first path seen.
        /// </summary>
        static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.json"; } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                        {
                            foreach (JsonProperty p in Section(doc, "int")) s_Values[p.Name] = p.Value.GetInt32();
                            foreach (JsonProperty p in Section(doc, "float")) s_Values[p.Name] = p.Value.GetSingle();
                            foreach (JsonProperty p in Section(doc, "string")) s_Values[p.Name] = p.Value.GetString();
                        }
                    }
                }
                return s_Values;
            }
        }

        static IEnumerable<JsonProperty> Section(JsonDocument doc, string name)
        {
            return doc.RootElement.TryGetProperty(name, out JsonElement section) ? section.EnumerateObject() : (IEnumerable<JsonProperty>)new JsonProperty[0];
        }

        static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            var file = new Dictionary<string, Dictionary<string, object>> { { "int", new Dictionary<string, object>() }, { "float", new Dictionary<string, object>() }, { "string", new Dictionary<string, object>() } };
            foreach (KeyValuePair<string, object> kv in Values)
            {
                file[kv.Value is int ? "int" : kv.Value is float ? "float" : "string"][kv.Key] = kv.Value;
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
