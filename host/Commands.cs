// The start's input commands, a line each, so that a person or a script can play.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
    public static class Commands
    {
        public const string Help = "wait <seconds> | screen | tap <text or name> | drag <text or name> <dx> <dy> | escape | tilt <x> <y> <z> | answer <button> | type <text> | touch <x> <y> | place <object> <x> <y> <z> [<vx> <vy> <vz>] | trigger <trigger> <other> [enter|stay|exit] | collide <a> <b> [<x> <y> <z>] | quit";

        public static IEnumerable<string> Run(string command)
        {
            string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = command.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "wait":
                    Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                    return Empty;
                case "tap":
                    return Tap(rest);
                case "drag":
                    {
                        // The last two words are the move in pixels; the rest names the control.
                        string target = string.Join(" ", words.Skip(1).Take(words.Length - 3));
                        bool dragged = NuiScreen.Drag(target, Number(words[words.Length - 2]), Number(words[words.Length - 1]), 10);
                        return dragged ? Empty : new[] { "nothing to drag shows \"" + target + "\"" };
                    }
                case "tilt":
                    Engine.Acceleration = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                    Engine.Frame();
                    return Empty;
                case "answer":
                    if (!StandIn.NativeDialogs.Answer(rest))
                    {
                        return new[] { "no open dialog has a button \"" + rest + "\"" };
                    }
                    Engine.Run(0.1f);
                    return Empty;
                case "type":
                    Engine.SetGuiText(rest);
                    Engine.Frame();
                    return Empty;
                case "escape":
                    Engine.PressKey(KeyCode.Escape);
                    Engine.Frame();
                    return Empty;
                case "screen":
                    return Screen();
                case "touch":
                    {
                        // A tap at a point of the screen as the print gives it (Nui units from the centre).
                        Vector2 at = new Vector2(Number(words[1]) + Start.ScreenWidth / 2, Number(words[2]) + Start.ScreenHeight / 2);
                        NuiScreen.DragAt(at, 0, 0, 0);
                        Engine.Run(0.1f);
                        return Empty;
                    }
                case "place":
                case "trigger":
                case "collide":
                    return Physics(words);
                default:
                    return new[] { "unknown command: " + command + " (commands: " + Help + ")" };
            }
        }

        static readonly string[] Empty = new string[0];

        static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        /// <summary>A tap on the control that shows the text (or has the name), or on the OnGUI
        /// button with that text; then the frames for the game to answer it.</summary>
        static IEnumerable<string> Tap(string target)
        {
            if (!NuiScreen.Tap(target))
            {
                if (!Engine.GuiItems.Any(item => item.Text == target))
                {
                    return new[] { "nothing on screen shows \"" + target + "\"" };
                }
                Engine.TapGuiButton(target);
                Engine.Frame();
            }
            Engine.Run(0.1f);
            return Empty;
        }

        /// <summary>What the physics engine would do or send: an object set at a place (and speed),
        /// a trigger entered (stayed in, left) by another object, two objects colliding (at the first
        /// one's place, or the point given); then the frames for the game to answer it.</summary>
        static IEnumerable<string> Physics(string[] words)
        {
            GameObject a = Object(words.Length > 1 ? words[1] : "");
            GameObject b = words[0] != "place" && words.Length > 2 ? Object(words[2]) : a;
            if (a == null || b == null)
            {
                return new[] { "no object is named \"" + (a == null ? words.ElementAtOrDefault(1) : words[2]) + "\"" };
            }
            if (words[0] == "place")
            {
                a.transform.position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
                if (words.Length > 7 && a.GetComponent<Rigidbody>() != null)
                {
                    a.GetComponent<Rigidbody>().velocity = new Vector3(Number(words[5]), Number(words[6]), Number(words[7]));
                }
            }
            else if (words[0] == "trigger")
            {
                Engine.SendTrigger(a.GetComponentInChildren<Collider>(), b.GetComponentInChildren<Collider>(), words.Length > 3 ? words[3] : "enter");
            }
            else
            {
                Engine.SendCollision(a, b, "enter", words.Length > 5 ? new Vector3(Number(words[3]), Number(words[4]), Number(words[5])) : a.transform.position);
            }
            Engine.Run(0.1f);
            return Empty;
        }

        /// <summary>The object of that name, an active one first.</summary>
        static GameObject Object(string name)
        {
            return Engine.AllObjects.Where(go => go.name == name).OrderBy(go => go.activeInHierarchy ? 0 : 1).FirstOrDefault();
        }

        /// <summary>What the phone's screen shows now.</summary>
        public static List<string> Screen()
        {
            List<string> lines = new List<string>();
            lines.Add("== screen at " + Time.time.ToString("F2", CultureInfo.InvariantCulture) + " s, scene " + Engine.LoadedLevelName);
            List<string> events = ScreenRecord.Take();
            if (events.Count > 0)
            {
                lines.Add("-- since the last print:");
                lines.AddRange(events.Select(e => "  " + e));
            }
            lines.Add("-- on screen:");
            lines.AddRange(NuiScreen.Describe());
            foreach (string line in Engine.GuiLines)
            {
                lines.Add("gui " + line);
            }
            foreach (string dialog in StandIn.NativeDialogs.Open)
            {
                lines.Add("native dialog " + dialog);
            }
            foreach (string movie in Engine.MoviesPlayed)
            {
                lines.Add("movie played: " + movie);
            }
            foreach (string url in Engine.OpenedUrls)
            {
                lines.Add("url opened: " + url);
            }
            return lines;
        }
    }
}
