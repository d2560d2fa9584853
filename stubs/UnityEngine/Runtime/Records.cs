// Engine stand-in: what the game asked of the phone (URLs opened, quit, movies played). Not Unity's code.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Keeps requested URLs, movies and the quit flag in memory and writes each to the log; Reset
    /// clears them.
    /// </summary>
    internal static class Records
    {
        internal static readonly List<string> Urls = new List<string>();
        internal static readonly List<string> Movies = new List<string>();
        internal static bool QuitRequested;

        internal static void OpenUrl(string url)
        {
            Urls.Add(url);
            Engine.WriteLog("[Application.OpenURL] " + url);
        }

        internal static void Quit()
        {
            QuitRequested = true;
            Engine.WriteLog("[Application.Quit]");
            Engine.RaiseQuit();
        }

        internal static void Movie(string path)
        {
            Movies.Add(path);
            Engine.WriteLog("[Handheld.PlayFullScreenMovie] " + path);
        }

        internal static void Reset()
        {
            Urls.Clear();
            Movies.Clear();
            QuitRequested = false;
        }
    }
}
