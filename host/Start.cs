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
            Engine.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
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
