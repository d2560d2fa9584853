// Stands in for the Facebook Graph host (graph.facebook.com) as Facebook_FC calls it directly:
// /{id} answers JSON with the person's "name", /{id}/picture a tiny blank PNG. Names come from the
// social-user.json that the Facebook stand-in reads, then from the challenge server's players.
using System;
using System.Collections;
using System.IO;

namespace Servers
{
	public static class GraphServer
	{
		// A 1x1 transparent PNG.
		static readonly byte[] s_Picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

		internal static Hashtable SocialUser()
		{
			string path = global::StandIn.SocialUser.FilePath;
			return (File.Exists(path) ? File.ReadAllText(path).hashtableFromJson() : null) ?? new Hashtable();
		}

		public static string NameOf(string id)
		{
			Hashtable user = SocialUser();
			if (Package.Id(user["id"]) == id)
			{
				return (string)user["name"];
			}
			foreach (Hashtable friend in (user["friends"] as ArrayList ?? new ArrayList()))
			{
				if (Package.Id(friend["id"]) == id)
				{
					return (string)friend["name"];
				}
			}
			Hashtable player = ChallengeServer.Players[id] as Hashtable;
			return player == null ? null : (player["first_name"] + " " + player["last_name"]).Trim();
		}

		internal static Reply Handle(Request request)
		{
			if (request.Path.Length == 2 && request.Path[1] == "picture")
			{
				return new Reply { ContentType = "image/png", Body = s_Picture };
			}
			string name = request.Path.Length == 1 ? NameOf(request.Path[0]) : null;
			if (name == null)
			{
				return Reply.Json(Files.Make("error", Files.Make("message", "Unsupported get request.", "type", "GraphMethodException")), 404);
			}
			return Reply.Json(Files.Make("id", request.Path[0], "name", name));
		}
	}
}
