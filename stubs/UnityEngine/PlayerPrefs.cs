// Stand-in for UnityEngine.PlayerPrefs: typed values kept in a file of the persistentDataPath folder,
// written by Save() and at quit, read at start.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        /// <summary>
        /// Unity keeps PlayerPrefs in a store that depends on the platform, such as the registry on
        /// Windows or a plist on macOS; this stub keeps every type in one tab-separated text file.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs");

        internal static void Reset() => values = null;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return values;
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] parts = line.Split('\t', 3);
                    if (parts.Length < 3) continue;
                    string value = parts[2].Replace("\\n", "\n");
                    values[parts[1]] = parts[0] switch
                    {
                        "int" => int.Parse(value, CultureInfo.InvariantCulture),
                        "float" => float.Parse(value, CultureInfo.InvariantCulture),
                        _ => (object)value
                    };
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                lines.Add(type + "\t" + pair.Key + "\t" + System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture).Replace("\n", "\\n"));
            }
            File.WriteAllLines(FilePath, lines);
        }
    }
}
