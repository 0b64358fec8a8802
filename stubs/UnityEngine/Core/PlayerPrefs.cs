// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): key/value preferences kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>The preferences live in persistentDataPath/PlayerPrefs.json, written on each change and on
    /// Save.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";

        static Dictionary<string, string> values_;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values_ == null)
                {
                    values_ = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : null;
                    values_ = values_ ?? new Dictionary<string, string>();
                }
                return values_;
            }
        }

        // Reads the file again (after persistentDataPath changed).
        internal static void Reload()
        {
            values_ = null;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            Save();
        }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void Save()
        {
            if (values_ == null)
            {
                return;
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values_));
        }
    }
}
