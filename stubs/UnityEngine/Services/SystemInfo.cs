// Engine stand-in: SystemInfo (a stable device id kept in the data folder). Not Unity's code; only what the game's scripts use.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// The id is a random GUID stored in the data folder, not one taken from the device.
    /// </summary>
    public static class SystemInfo
    {
        static string s_id;
        static string s_idFolder;

        public static string deviceUniqueIdentifier
        {
            get
            {
                string folder = Engine.DataFolderOrDefault;
                if (s_id != null && s_idFolder == folder)
                {
                    return s_id;
                }
                string file = Path.Combine(folder, "device-id.txt");
                string id = File.Exists(file) ? File.ReadAllText(file).Trim() : null;
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(file, id);
                }
                s_id = id;
                s_idFolder = folder;
                return id;
            }
        }


        internal static void Reset() { s_id = null; }
    }
}
