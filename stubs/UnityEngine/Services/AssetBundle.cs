// Engine stand-in: AssetBundle (a bundle file is a zip of text assets, <name>.txt) and Caching (a record in the data folder). Not Unity's code; only what the game's scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Reads a zip held in memory into entries keyed by path, ignoring case. Load looks for
    /// name.txt, then name, then any entry with that file name, and returns only TextAssets, unlike
    /// Unity, which loads any asset type. Unload ignores its argument.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        internal AssetBundle(byte[] bytes, string source)
        {
            name = source == null ? string.Empty : Path.GetFileName(source);
            if (bytes == null)
            {
                return;
            }
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/"))
                        {
                            continue;
                        }
                        using (Stream s = e.Open())
                        {
                            MemoryStream ms = new MemoryStream();
                            s.CopyTo(ms);
                            m_entries[e.FullName.Replace('\\', '/')] = ms.ToArray();
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                // not a zip: nothing loads from it
            }
        }


        public bool Contains(string name) { return Find(name) != null; }

        // A TextAsset from the entry <name>.txt (or <name> itself); null if absent.
        public Object Load(string name, Type type)
        {
            if (type != null && !type.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            string key = Find(name);
            return key == null ? null : TextAsset.FromBytes(name, m_entries[key]);
        }

        public Object Load(string name) { return Load(name, typeof(TextAsset)); }
        public Object LoadAsset(string name, Type type) { return Load(name, type); }

        public void Unload(bool unloadAllLoadedObjects)
        {
            m_destroyed = true;
        }

        string Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (string candidate in new[] { name + ".txt", name })
            {
                if (m_entries.ContainsKey(candidate))
                {
                    return candidate;
                }
            }
            foreach (string key in m_entries.Keys)
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(key), name, StringComparison.OrdinalIgnoreCase))
                {
                    return key;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Cached versions are lines of version, tab and URL in a text file in the data folder, added
    /// only through MarkCached; ready and enabled are always true.
    /// </summary>
    public static class Caching
    {
        static HashSet<string> s_cached;
        static string s_folder;

        public static bool ready { get { return true; } }
        public static bool enabled { get { return true; } }

        public static bool IsVersionCached(string url, int version)
        {
            return Record.Contains(version + "\t" + url);
        }

        public static bool CleanCache()
        {
            Record.Clear();
            Save();
            return true;
        }

        internal static void MarkCached(string url, int version)
        {
            if (Record.Add(version + "\t" + url))
            {
                Save();
            }
        }

        static string FilePath { get { return Path.Combine(Engine.DataFolderOrDefault, "caching.txt"); } }

        static HashSet<string> Record
        {
            get
            {
                if (s_cached == null || s_folder != Engine.DataFolderOrDefault)
                {
                    s_folder = Engine.DataFolderOrDefault;
                    s_cached = new HashSet<string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            if (line.Length > 0)
                            {
                                s_cached.Add(line);
                            }
                        }
                    }
                }
                return s_cached;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(s_folder);
            File.WriteAllLines(FilePath, s_cached);
        }

        internal static void Reset() { s_cached = null; }
    }
}
