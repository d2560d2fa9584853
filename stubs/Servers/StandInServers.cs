// Stands in for the outside servers the game's code names, all at once: starts each stand-in server on
// 127.0.0.1 and gives the host map (host name -> "127.0.0.1:port") for the engine stand-in's WWW.
using System;
using System.Collections.Generic;
using System.IO;

namespace Servers
{
	public static class StandInServers
	{
		static readonly List<Listener> s_Listeners = new List<Listener>();

		/// <summary>
		/// dataFolder keeps each server's state file, so a later run sees it.
		/// </summary>
		public static IDictionary<string, string> Start(string dataFolder)
		{
			Stop();
			Directory.CreateDirectory(dataFolder);
			Files.Folder = dataFolder;
			Package.LoadKey();
			ChallengeServer.Seed();
			AdRewardServer.Seed();
			EngageServer.Seed();
			string challenge = Listen(ChallengeServer.Handle);
			string rewards = Listen(AdRewardServer.Handle);
			string graph = Listen(GraphServer.Handle);
			string collect = Listen(CollectServer.Handle);
			string engage = Listen(EngageServer.Handle);
			Dictionary<string, string> hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			hosts["www.challenge-server.example"] = challenge; // database_access.rootURL
			hosts["www.game-server.example"] = rewards;        // FlurryRewardsDBAccess.rootURL
			hosts["graph.facebook.com"] = graph;               // Facebook_FC
			hosts["dev.collect.renbezo.net"] = collect;        // Analytics: debug builds
			hosts["dev.engage.renbezo.net"] = engage;
			hosts["tgssr.collect.renbezo.net"] = collect;      // Analytics: release builds
			hosts["tgssr.engage.renbezo.net"] = engage;
			return hosts;
		}

		public static void Stop()
		{
			foreach (Listener listener in s_Listeners)
			{
				listener.Stop();
			}
			s_Listeners.Clear();
		}

		static string Listen(Func<Request, Reply> handler)
		{
			Listener listener = new Listener(handler);
			s_Listeners.Add(listener);
			return listener.Address;
		}
	}
}
