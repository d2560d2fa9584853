// Host-facing side of the plugin stand-ins: what the plugins were asked to send out (posts, app
// requests, deletes, ad calls), one line each, for the host to print; and the shared plumbing.
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
	public static class Recorded
	{
		static readonly List<string> s_Lines = new List<string>();

		public static IReadOnlyList<string> Lines { get { return s_Lines; } }

		internal static void Add(string format, params object[] args)
		{
			s_Lines.Add(string.Format(format, args));
		}
	}

	internal static class Plugin
	{
		/// <summary>
		/// Runs an answer on a later frame, as the real plugin's callback would come.
		/// </summary>
		internal static void Later(Action action)
		{
			UnityEngine.StandIn.Engine.Later(action);
		}

		/// <summary>
		/// The engine stand-in's data folder (persistentDataPath is its "persistent" child).
		/// </summary>
		internal static string DataFolder
		{
			get { return Path.GetDirectoryName(UnityEngine.Application.persistentDataPath); }
		}
	}
}
