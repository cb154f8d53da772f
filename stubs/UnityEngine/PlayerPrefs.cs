// Stand-in for the Unity engine's PlayerPrefs: kept in a file (PLAYERPREFS_FILE, by default
// ~/.local/share/unity3d/PlayerPrefs.txt), so that what one run saves the next run reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> prefs;
        private static string loadedFrom;

        private static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
            ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "PlayerPrefs.txt");

        // Each line: key, "int" or "string", value, separated by tabs.
        private static Dictionary<string, object> Prefs
        {
            get
            {
                if (loadedFrom != Path)
                {
                    loadedFrom = Path;
                    prefs = new Dictionary<string, object>();
                    foreach (var line in File.Exists(Path) ? File.ReadAllLines(Path) : new string[0])
                    {
                        var parts = line.Split('\t');
                        prefs[parts[0]] = parts[1] == "int" ? int.Parse(parts[2]) : parts[2];
                    }
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Prefs.TryGetValue(key, out var value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Prefs.TryGetValue(key, out var value) && value is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
        }

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
        }

        /// <summary>
        /// Only this call writes the file; Unity also saves PlayerPrefs on its own when the
        /// application quits, which this stub never does.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
            File.WriteAllLines(Path, Prefs.Select(p => p.Key + "\t" + (p.Value is int ? "int" : "string") + "\t" + p.Value));
        }
    }
}
