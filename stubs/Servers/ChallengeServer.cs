// Stands in for the friend-challenge server (database_access.rootURL, www.challenge-server.example/api/v1/):
// players with their friends, challenges between two players, and sent nudges, kept in
// challenge-server.json. Requests and replies are the game's encrypted package form (Package below).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Servers
{
	/// <summary>
	/// The package form of database_access.PostToURL: form fields package=Base64(AES-CBC(JSON)) and
	/// iv=Base64(16 bytes); replies are the JSON {"package","iv"} that Encryptor.DecryptWWW reads.
	/// </summary>
	internal static class Package
	{
		static byte[] s_Key;

		// The game's own key (Encryptor derives it from fixed seeds), read once at the start; the server
		// keeps its own AES so it never touches Encryptor's shared IV fields, which the game's threads use.
		internal static void LoadKey()
		{
			FieldInfo key = typeof(Encryptor).GetField("myKey", BindingFlags.NonPublic | BindingFlags.Static);
			if (key.GetValue(null) == null)
			{
				Encryptor.Init();
			}
			s_Key = (byte[])key.GetValue(null);
		}

		internal static Hashtable Open(Request request)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = s_Key;
				byte[] plain = aes.DecryptCbc(Convert.FromBase64String(request.Field("package")), Convert.FromBase64String(request.Field("iv")));
				return Encoding.UTF8.GetString(plain).hashtableFromJson() ?? new Hashtable();
			}
		}

		/// <summary>
		/// outer adds plain fields beside package and iv (challenge/create's error_type).
		/// </summary>
		internal static Reply Seal(Hashtable answer, Hashtable outer = null)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = s_Key;
				byte[] iv = RandomNumberGenerator.GetBytes(16);
				Hashtable reply = outer ?? new Hashtable();
				reply["package"] = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(MiniJSON.jsonEncode(answer)), iv));
				reply["iv"] = Convert.ToBase64String(iv);
				return Reply.Json(reply);
			}
		}

		internal static Hashtable Success(bool success)
		{
			return Files.Make("success", success);
		}

		internal static string Id(object value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}

	public static class ChallengeServer
	{
		const string FileName = "challenge-server.json";
		static readonly object s_Lock = new object();

		/// <summary>
		/// A first start seeds the local user's friends (social-user.json) as players who list the
		/// user as a friend, so friend lists and random challenges have someone to find.
		/// </summary>
		internal static void Seed()
		{
			if (Files.Exists(FileName))
			{
				return;
			}
			Hashtable data = new Hashtable();
			Hashtable user = GraphServer.SocialUser();
			foreach (Hashtable friend in (user["friends"] as ArrayList ?? new ArrayList()))
			{
				string[] names = (Package.Id(friend["name"]) + " ").Split(' ', 2);
				AddPlayer(Files.Table(data, "players"), Package.Id(friend["id"]), names[0], names[1].Trim(), new ArrayList { Package.Id(user["id"]) });
			}
			Files.Save(FileName, data);
		}

		internal static Reply Handle(Request request)
		{
			if (request.Path.Length != 4 || request.Path[0] != "api" || request.Path[1] != "v1")
			{
				return Reply.NotFound;
			}
			Hashtable q = Package.Open(request);
			lock (s_Lock)
			{
				Hashtable data = Files.Load(FileName);
				Hashtable players = Files.Table(data, "players");
				ArrayList challenges = Files.List(data, "challenges");
				Hashtable answer = Package.Success(true);
				string player = Package.Id(q["player_id"]);
				string friend = Package.Id(q["friend_id"]);
				switch (request.Path[2] + "/" + request.Path[3])
				{
				case "player/create":
				case "player/update":
					ArrayList friendIds = new ArrayList();
					foreach (object id in (q["friend_ids"] as ArrayList ?? new ArrayList()))
					{
						friendIds.Add(Package.Id(id));
					}
					Hashtable entry = AddPlayer(players, player, Package.Id(q["first_name"]), Package.Id(q["last_name"]), friendIds);
					entry["device_platform"] = q["device_platform"];
					entry["device_token"] = q["urban_airship_device_token"];
					entry["version_number"] = q["version_number"];
					break;
				case "player/friends":
					// The player's friends who are players too; an unknown player answers false.
					Hashtable me = players[player] as Hashtable;
					if (me == null)
					{
						return Package.Seal(Package.Success(false));
					}
					answer["friend_ids"] = new ArrayList((me["friend_ids"] as ArrayList ?? new ArrayList()).Cast<object>().Where(id => players.ContainsKey(id)).ToList());
					break;
				case "player/challenges":
					answer["challenges"] = new ArrayList(challenges.Cast<Hashtable>().Where(c => (string)c["player_id"] == player || (string)c["friend_id"] == player).ToList());
					break;
				case "challenge/create":
					// A pair that already has a challenge answers InActiveChallenge, which the game
					// takes as created.
					if (Find(challenges, player, friend) != null)
					{
						return Package.Seal(Package.Success(false), Files.Make("error_type", "InActiveChallenge"));
					}
					Store(challenges, player, friend, NewData());
					break;
				case "challenge/update":
					// The whole challenge_data is replaced, with the ids as the sender wrote them.
					Store(challenges, player, friend, q["challenge_data"] as Hashtable ?? new Hashtable());
					break;
				case "challenge/delete":
					Hashtable gone = Find(challenges, player, friend);
					challenges.Remove(gone);
					answer = Package.Success(gone != null);
					break;
				case "challenge/random":
					// The first other player (by id) with no challenge with this one yet, else any
					// other player; the pick is fixed so that runs repeat.
					List<string> others = players.Keys.Cast<string>().Where(id => id != player).OrderBy(id => id, StringComparer.Ordinal).ToList();
					string pick = others.FirstOrDefault(id => Find(challenges, player, id) == null) ?? others.FirstOrDefault();
					if (pick == null)
					{
						return Package.Seal(Package.Success(false));
					}
					if (Find(challenges, player, pick) == null)
					{
						Store(challenges, player, pick, NewData());
					}
					answer["random_challenger_id"] = pick;
					break;
				case "challenge/push":
					Files.List(data, "pushes").Add(Files.Make("from_id", Package.Id(q["from_id"]), "to_id", Package.Id(q["to_id"]), "template", q["template"]));
					break;
				default:
					return Reply.NotFound;
				}
				Files.Save(FileName, data);
				return Package.Seal(answer);
			}
		}

		static Hashtable AddPlayer(Hashtable players, string id, string firstName, string lastName, ArrayList friendIds)
		{
			Hashtable player = players[id] as Hashtable ?? new Hashtable();
			player["player_id"] = id;
			player["first_name"] = firstName;
			player["last_name"] = lastName;
			player["friend_ids"] = friendIds;
			return (Hashtable)(players[id] = player);
		}

		static Hashtable NewData()
		{
			return Files.Make("state", 0, "wins", 0, "losses", 0, "nudge", 0);
		}

		// Adds or replaces the pair's challenge, with player as its creator.
		static void Store(ArrayList challenges, string player, string friend, Hashtable challengeData)
		{
			Hashtable challenge = Find(challenges, player, friend);
			if (challenge == null)
			{
				challenges.Add(challenge = new Hashtable());
			}
			challenge["player_id"] = player;
			challenge["friend_id"] = friend;
			challenge["challenge_data"] = challengeData;
		}

		// Either way round: one challenge per pair of players.
		static Hashtable Find(ArrayList challenges, string a, string b)
		{
			return challenges.Cast<Hashtable>().FirstOrDefault(c =>
				((string)c["player_id"] == a && (string)c["friend_id"] == b) || ((string)c["player_id"] == b && (string)c["friend_id"] == a));
		}

		// ---- for the host and tests ----

		public static ArrayList Challenges
		{
			get { lock (s_Lock) { return Files.List(Files.Load(FileName), "challenges"); } }
		}

		public static Hashtable Players
		{
			get { lock (s_Lock) { return Files.Table(Files.Load(FileName), "players"); } }
		}

		public static ArrayList Pushes
		{
			get { lock (s_Lock) { return Files.List(Files.Load(FileName), "pushes"); } }
		}

		/// <summary>
		/// Stores a challenge from playerId to friendId, as that player's game would have sent it.
		/// </summary>
		public static void AddChallenge(ulong playerId, ulong friendId, Hashtable challengeData)
		{
			lock (s_Lock)
			{
				Hashtable data = Files.Load(FileName);
				Store(Files.List(data, "challenges"), playerId.ToString(), friendId.ToString(), challengeData);
				Files.Save(FileName, data);
			}
		}
	}
}
