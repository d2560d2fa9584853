// Engine stand-in: PlayerPrefs, kept in a file in the data folder. Not Unity's code; only what the game's scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Prefs live in a tab-separated text file in the data folder, where Unity uses the platform's
    /// own store. The file is read on first use and read again whenever the data folder changes.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string s_loadedFrom;
        static bool s_dirty;

        static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (s_values == null || s_loadedFrom != file)
                {
                    Load(file);
                }
                return s_values;
            }
        }

        static string FilePath { get { return Path.Combine(Engine.DataFolderOrDefault, "playerprefs.txt"); } }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                s_dirty = true;
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            s_dirty = true;
        }

        public static void Save()
        {
            Dictionary<string, object> values = Values;
            string file = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in values)
            {
                char kind = kv.Value is int ? 'i' : kv.Value is float ? 'f' : 's';
                string text = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(kind).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(text)).Append('\n');
            }
            File.WriteAllText(file, sb.ToString());
            s_dirty = false;
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            s_dirty = true;
        }

        static void Load(string file)
        {
            s_values = new Dictionary<string, object>();
            s_loadedFrom = file;
            s_dirty = false;
            if (!File.Exists(file))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3)
                {
                    continue;
                }
                string key = Uri.UnescapeDataString(p[1]);
                string text = Uri.UnescapeDataString(p[2]);
                if (p[0] == "i")
                {
                    int i;
                    if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    {
                        s_values[key] = i;
                    }
                }
                else if (p[0] == "f")
                {
                    float f;
                    if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
                    {
                        s_values[key] = f;
                    }
                }
                else
                {
                    s_values[key] = text;
                }
            }
        }

        // End of frame: written if anything changed.
        internal static void SaveIfDirty()
        {
            // Unity writes prefs on Save or quit. Here changes are also written at frame end, but
            // only while the data folder is still the one they were loaded from; otherwise they
            // are dropped.
            if (s_dirty && s_values != null && s_loadedFrom == FilePath)
            {
                Save();
            }
        }

        // Forget the in-memory copy; it is read again on next use.
        internal static void Unload()
        {
            SaveIfDirty();
            s_values = null;
            s_loadedFrom = null;
            s_dirty = false;
        }
    }
}
