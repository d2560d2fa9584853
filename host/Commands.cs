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
        public const string Help = "wait <seconds> | escape | screen | quit";

        public static IEnumerable<string> Run(string command)
        {
            string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = command.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "wait":
                    Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                    return Empty;
                case "escape":
                    Engine.PressKey(KeyCode.Escape);
                    Engine.Frame();
                    return Empty;
                case "screen":
                    return Screen();
                default:
                    return new[] { "unknown command: " + command + " (commands: " + Help + ")" };
            }
        }

        static readonly string[] Empty = new string[0];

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
