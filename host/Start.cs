// The start's setup, shared by the console program and the tests: the engine stand-in's folders
// and settings, the stand-in servers and the scene builders.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class Start
    {
        /// <summary>The phone's screen: landscape 16:9.</summary>
        public const int ScreenWidth = 1280;
        public const int ScreenHeight = 720;

        public static void Setup(string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            Engine.Reset();
            Engine.ResourcesFolder = ResourcesFolder(dataFolder);
            Engine.DataFolder = dataFolder;
            Engine.SetScreen(ScreenWidth, ScreenHeight);
            // Every server host the code names is answered by a stand-in on this machine.
            Engine.HostMap.Clear();
            foreach (var entry in Servers.StandInServers.Start(dataFolder))
            {
                Engine.HostMap[entry.Key] = entry.Value;
            }
            Scenes.Register();
        }

        /// <summary>The shipped data files; where the data folder has a Resources folder, a copy
        /// in which its files replace the shipped ones of the same name (e.g. a config that names a
        /// newer version).</summary>
        static string ResourcesFolder(string dataFolder)
        {
            string shipped = Path.Combine(AppContext.BaseDirectory, "Resources");
            string own = Path.Combine(dataFolder, "Resources");
            if (!Directory.Exists(own))
            {
                return shipped;
            }
            string merged = Path.Combine(dataFolder, "merged-resources");
            foreach (string root in new[] { shipped, own })
            {
                foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                {
                    string to = Path.Combine(merged, Path.GetRelativePath(root, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(to));
                    File.Copy(file, to, true);
                }
            }
            return merged;
        }

        /// <summary>Scene 0, as the phone loads it.</summary>
        public static void Boot()
        {
            Engine.LoadLevel(Scenes.AndroidBootup);
        }

        public static void Stop()
        {
            Engine.Reset();
            Servers.StandInServers.Stop();
        }
    }
}
