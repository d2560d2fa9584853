// The start's record of what happened on the phone between two screen prints: the game's log,
// objects switched on and off, scene loads, the music that starts, and what the plugin stand-ins
// were asked to send out.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class ScreenRecord
    {
        static readonly List<string> s_Events = new List<string>();
        static HashSet<GameObject> s_Active = new HashSet<GameObject>();
        static string s_Scene;
        static string s_LastLine;
        static int s_Repeats;
        static int s_Recorded;
        static string s_Music;

        public static void Attach()
        {
            Engine.Log += Add;
            Engine.FrameEnded += OnFrameEnded;
        }

        /// <summary>The events since the last call.</summary>
        public static List<string> Take()
        {
            // What the plugins were asked to send out (posts, requests, purchases, ad calls), after the log.
            for (; s_Recorded < StandIn.Recorded.Lines.Count; s_Recorded++)
            {
                Add("plugin: " + StandIn.Recorded.Lines[s_Recorded]);
            }
            Flush();
            List<string> events = new List<string>(s_Events);
            s_Events.Clear();
            return events;
        }

        static void Add(string line)
        {
            if (line == s_LastLine)
            {
                s_Repeats++;
                return;
            }
            Flush();
            s_LastLine = line;
            s_Events.Add(line);
        }

        static void Flush()
        {
            if (s_Repeats > 0)
            {
                s_Events.Add("  (the line above " + s_Repeats + " times more)");
            }
            s_Repeats = 0;
            s_LastLine = null;
        }

        static void OnFrameEnded()
        {
            if (Engine.LoadedLevelName != s_Scene)
            {
                s_Scene = Engine.LoadedLevelName;
                Add("[scene " + s_Scene + " loaded at " + Time.time.ToString("F2") + " s]");
            }
            HashSet<GameObject> active = new HashSet<GameObject>(Engine.AllObjects.Where(go => go.active));
            foreach (GameObject go in active.Where(go => !s_Active.Contains(go) && go.transform.parent != null && go.transform.parent.gameObject.active))
            {
                Add("[" + Path(go) + " on at " + Time.time.ToString("F2") + " s]");
            }
            foreach (GameObject go in s_Active.Where(go => go != null && !go.active && (go.transform.parent == null || go.transform.parent.gameObject.active)))
            {
                Add("[" + Path(go) + " off at " + Time.time.ToString("F2") + " s]");
            }
            s_Active = active;
            // The music player's track while its audio source plays.
            string music = MusicPlayer.comp != null && MusicPlayer.comp.GetComponent<AudioSource>().isPlaying ? MusicPlayer.comp.currentTrack.ToString() : null;
            if (music != s_Music && music != null)
            {
                Add("[music " + music + " starts at " + Time.time.ToString("F2") + " s]");
            }
            s_Music = music;
        }

        static string Path(GameObject go)
        {
            return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
        }
    }
}
