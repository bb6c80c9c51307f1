// Stand-in for the 2D game engine, which can't be had here: Resources read from the Resources folder
// beside the build, and PlayerPrefs kept in a file.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// A .csv or .txt file gives a TextAsset; a prefab path gives an empty template outside the
        /// scene, whose clones get their components when asked for them; anything else gives null.
        /// </summary>
        public static Object Load(string path)
        {
            if (path.StartsWith("Prefabs/"))
            {
                if (!prefabs.TryGetValue(path, out GameObject template))
                {
                    template = new GameObject(Path.GetFileName(path), false);
                    prefabs[path] = template;
                }
                return template;
            }
            foreach (string ext in new[] { ".csv", ".txt" })
            {
                string file = Path.Combine(root, path + ext);
                if (File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            }
            return null;
        }

        /// <summary>
        /// Sprites of path.png, a strip of square cells as high as the image: cell i is named
        /// "file name_i". No file gives an empty array.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string file = Path.Combine(root, path + ".png");
            if (typeof(T) != typeof(Sprite) || !File.Exists(file)) return new T[0];
            byte[] png = File.ReadAllBytes(file);
            int width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            int height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            T[] sprites = new T[width / height];
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i] = (T)(Object)new Sprite { name = Path.GetFileName(path) + "_" + i };
            }
            return sprites;
        }
    }

    /// <summary>Whole numbers by key, read from the file at path when first asked for and written by Save.</summary>
    public static class PlayerPrefs
    {
        private static string file = Path.Combine(AppContext.BaseDirectory, "player.prefs");
        private static Dictionary<string, int> values;

        public static string path
        {
            get => file;
            set
            {
                file = value;
                values = null;
            }
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, int>();
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int eq = line.LastIndexOf('=');
                        if (eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void DeleteKey(string key) => Values.Remove(key);

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in Values) lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(file, lines);
        }
    }
}
