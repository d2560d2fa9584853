// Engine stand-in: Resources (text assets read from the host's resources folder) and TextAsset. Not Unity's code; only what the game's scripts use.
using System;
using System.IO;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Only text assets exist. Load looks for the path under the host's resources folder with five
    /// extensions in turn. A request for any other asset type gives null, and so does a path that
    /// matches no file.
    /// </summary>
    public class TextAsset : Object
    {
        string m_text;
        byte[] m_bytes;

        public TextAsset()
            : this(string.Empty) { }

        public TextAsset(string text)
        {
            m_text = text ?? string.Empty;
        }

        internal static TextAsset FromBytes(string name, byte[] bytes)
        {
            TextAsset t = new TextAsset(Decode(bytes));
            t.m_bytes = bytes;
            t.name = name;
            return t;
        }

        public string text { get { return m_text; } }
        public byte[] bytes { get { return m_bytes ?? Encoding.UTF8.GetBytes(m_text); } }

        public override string ToString() { return m_text; }

        // UTF-8 (a BOM is dropped); UTF-16 when it has a BOM.
        internal static string Decode(byte[] bytes)
        {
            using (StreamReader r = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
            {
                return r.ReadToEnd();
            }
        }
    }

    public static class Resources
    {
        static readonly string[] s_extensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };

        // Only text assets exist here; anything missing is null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance != null && !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            return LoadText(path);
        }

        public static Object Load(string path) { return LoadText(path); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }


        static TextAsset LoadText(string path)
        {
            string root = Engine.ResourcesFolder;
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(path))
            {
                return null;
            }
            foreach (string ext in s_extensions)
            {
                string file = Path.Combine(root, path.Replace('\\', '/') + ext);
                if (File.Exists(file))
                {
                    string name = path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
                    return TextAsset.FromBytes(name, File.ReadAllBytes(file));
                }
            }
            return null;
        }
    }
}
