// Stand-in for UnityEngine.PlayerPrefs: kept in PlayerPrefs.json under Application.persistentDataPath
// (read when that folder changes, written on every change).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps preferences as kind-tagged strings in a JSON file under the persistent data folder,
    /// reloading them whenever that folder path changes; every setter and every successful delete
    /// goes through Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        static string _folder;

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null || _folder != Application.persistentDataPath)
                {
                    _folder = Application.persistentDataPath;
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        static string FilePath { get { return Path.Combine(_folder, "PlayerPrefs.json"); } }

        // Each value is kept with its kind in front ("i:" or "s:"), so a Get of another kind gives the default.
        static string Get(string key, char kind)
        {
            string v;
            return Values.TryGetValue(key, out v) && v[0] == kind ? v.Substring(2) : null;
        }

        static void Set(string key, char kind, string value)
        {
            Values[key] = kind + ":" + value;
            // This writes the file on every set, unlike Unity, which keeps changes in memory until
            // Save is called or the application quits.
            Save();
        }

        public static int GetInt(string key)
        {
            string v = Get(key, 'i');
            return v == null ? 0 : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key)
        {
            return Get(key, 's') ?? "";
        }

        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, 's', value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) Save();
        }

        public static void Save()
        {
            Dictionary<string, string> values = Values;
            Directory.CreateDirectory(_folder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }
    }
}
