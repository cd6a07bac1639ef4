// Stand-in for Unity's PlayerPrefs: int/float/string values kept in memory and persisted as JSON to
// "<Application.persistentDataPath>/PlayerPrefs.json" by Save() (and when the application quits); read back lazily on first
// use after the data folder is set.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class PlayerPrefsException : System.Exception
    {
        public PlayerPrefsException(string _error) : base(_error) { }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, object>();
                    string path = FilePath;
                    if (File.Exists(path))
                    {
                        foreach (KeyValuePair<string, JToken> p in JObject.Parse(File.ReadAllText(path)))
                        {
                            JToken v = p.Value;
                            s_values[p.Key] = v.Type == JTokenType.Integer ? (object)v.Value<int>() : (v.Type == JTokenType.Float ? (object)v.Value<float>() : v.Value<string>());
                        }
                    }
                }
                return s_values;
            }
        }

        /// <summary>Forgets the in-memory values (they are read again from the file on next use).</summary>
        internal static void ClearCache() { s_values = null; }

        /// <summary>
        /// This stub never throws PlayerPrefsException and has no size limit, unlike Unity on the
        /// web, which throws when its storage space would be exceeded.
        /// </summary>
        public static void SetInt(string _key, int _value) { Values[_key] = _value; }
        public static void SetFloat(string _key, float _value) { Values[_key] = _value; }
        public static void SetString(string _key, string _value) { Values[_key] = _value ?? ""; }

        public static int GetInt(string _key) { return GetInt(_key, 0); }
        public static int GetInt(string _key, int _defaultValue) { object v; return Values.TryGetValue(_key, out v) && v is int ? (int)v : _defaultValue; }
        public static float GetFloat(string _key) { return GetFloat(_key, 0f); }
        public static float GetFloat(string _key, float _defaultValue) { object v; return Values.TryGetValue(_key, out v) && v is float ? (float)v : _defaultValue; }
        public static string GetString(string _key) { return GetString(_key, ""); }
        public static string GetString(string _key, string _defaultValue) { object v; return Values.TryGetValue(_key, out v) && v is string ? (string)v : _defaultValue; }

        public static bool HasKey(string _key) { return Values.ContainsKey(_key); }
        public static void DeleteKey(string _key) { Values.Remove(_key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            if (s_values == null) { return; }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_values, Formatting.Indented));
        }
    }
}
