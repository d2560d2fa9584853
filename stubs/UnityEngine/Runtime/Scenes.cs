// Engine stand-in: scene loading through the builders the host registered. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Maps scene names to builder actions registered by the host. A LoadLevel request runs in
    /// ProcessPending after Player.DestroyScene. An additive load runs on the first ProcessPending
    /// of a later frame and marks its AsyncOperation done even when the name is unknown. Exceptions
    /// from a builder are logged, and a LoadLevel asked for while a scene is being built is
    /// refused.
    /// </summary>
    internal static class Scenes
    {
        static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
        static string s_pending;
        static readonly List<Additive> s_additive = new List<Additive>();

        sealed class Additive
        {
            public string Name;
            public AsyncOperation Op;
            public int Frame;
        }

        internal static string LoadedName = string.Empty;

        internal static void Register(string name, Action build)
        {
            int i = IndexOf(name);
            if (i >= 0)
            {
                s_scenes[i] = new KeyValuePair<string, Action>(name, build);
            }
            else
            {
                s_scenes.Add(new KeyValuePair<string, Action>(name, build));
            }
        }

        internal static int IndexOf(string name)
        {
            return s_scenes.FindIndex(s => s.Key == name);
        }

        internal static string NameOf(int index)
        {
            return index >= 0 && index < s_scenes.Count ? s_scenes[index].Key : "#" + index;
        }

        internal static void Request(string name)
        {
            s_pending = name;
        }

        internal static AsyncOperation RequestAdditive(string name)
        {
            AsyncOperation op = new AsyncOperation();
            s_additive.Add(new Additive { Name = name, Op = op, Frame = Time.frameCount });
            return op;
        }

        // End of frame: a requested LoadLevel, then additive loads asked for on an earlier frame.
        internal static void ProcessPending()
        {
            if (s_pending != null)
            {
                string name = s_pending;
                s_pending = null;
                Load(name);
            }
            foreach (Additive a in s_additive.ToArray())
            {
                if (a.Frame < Time.frameCount)
                {
                    s_additive.Remove(a);
                    int i = IndexOf(a.Name);
                    if (i < 0)
                    {
                        Debug.LogError("Level '" + a.Name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                    }
                    else
                    {
                        Build(s_scenes[i].Value);
                    }
                    a.Op.m_done = true;
                }
            }
        }

        // Destroys what is not kept, builds the scene, then wakes what the builder made.
        internal static void Load(string name)
        {
            int i = IndexOf(name);
            if (i < 0)
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (Player.Building)
            {
                Debug.LogError("LoadLevel('" + name + "') while a scene is being built is ignored.");
                return;
            }
            Player.DestroyScene(false);
            LoadedName = name;
            Build(s_scenes[i].Value);
        }

        static void Build(Action build)
        {
            if (Player.Building)
            {
                build();
                return;
            }
            Player.Building = true;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Player.Building = false;
            }
            Player.FlushPending();
        }

        internal static void Reset()
        {
            s_scenes.Clear();
            s_additive.Clear();
            s_pending = null;
            LoadedName = string.Empty;
        }
    }
}
