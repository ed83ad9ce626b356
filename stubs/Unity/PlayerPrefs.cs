// Stand-in for Unity's UnityEngine.PlayerPrefs: the prefs live in a JSON file, PlayerPrefs.json under
// Application.persistentDataPath, read at first use and written by Save(), so a next start sees them.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                    loadedFrom = path;
                }
                return values;
            }
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;

        public static int GetInt(string key) => GetInt(key, 0);
        /// <summary>
        /// Values are stored as text, so a number set by SetString reads back through GetInt, and a
        /// SetInt value reads back through GetString. Unity returns the default on a type mismatch.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();

        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }
    }
}
