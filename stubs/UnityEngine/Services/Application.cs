// Engine stand-in: Application (platform, folders, level loading, OpenURL/Quit records). Not Unity's code; only what the game's scripts use.
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, reports fixed values (Android, playing, reachable by local network, genuine),
    /// puts folders under the host's data folder and records OpenURL instead of opening the URL.
    /// </summary>
    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static bool genuine { get { return true; } }
        public static bool genuineCheckAvailable { get { return true; } }

        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }

        static string Folder(string name)
        {
            string path = Path.Combine(Engine.DataFolderOrDefault, name);
            Directory.CreateDirectory(path);
            return path;
        }


        // Takes effect at the end of the current frame.
        public static void LoadLevel(string name) { Scenes.Request(name); }
        public static void LoadLevel(int index) { Scenes.Request(Scenes.NameOf(index)); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Scenes.RequestAdditive(name); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Scenes.RequestAdditive(Scenes.NameOf(index)); }

        public static void OpenURL(string url) { Records.OpenUrl(url); }
        public static void Quit() { Records.Quit(); }
    }
}
