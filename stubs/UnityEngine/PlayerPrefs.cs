// Stands in for the Unity engine: PlayerPrefs, kept in a file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.txt";

        static readonly object s_Lock = new object();
        static Dictionary<string, string> s_Values;
        static string s_LoadedFrom;

        // The file of the current persistentDataPath; read again when that path changes.
        static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                if (s_Values == null || s_LoadedFrom != path)
                {
                    s_Values = Load(path);
                    s_LoadedFrom = path;
                }
                return s_Values;
            }
        }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_Lock)
            {
                string v;
                return Values.TryGetValue(key, out v) ? v : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
                return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                // A removed key is also written to the file at once, where Unity waits for Save or
                // quit.
                if (Values.Remove(key))
                    Write();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
                Write();
        }

        static void Set(string key, string value)
        {
            lock (s_Lock)
            {
                Values[key] = value;
                // Each change writes the whole file straight away, unlike Unity, which keeps
                // changes in memory and writes them on Save or when the application quits.
                Write();
            }
        }

        // One line per key: key and value, tab-separated and escaped.
        static void Write()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in s_Values)
            {
                sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
            File.WriteAllText(s_LoadedFrom, sb.ToString(), Encoding.UTF8);
        }

        static Dictionary<string, string> Load(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (!File.Exists(path))
                return values;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 2)
                    values[Unescape(parts[0])] = Unescape(parts[1]);
            }
            return values;
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
