// Stands in for the ad-reward server (FlurryRewardsDBAccess.rootURL, www.game-server.example/api/v1/flurry/):
// rewards per device id in ad-rewards.json, {"<udid>": [{"fguid", "reward_quantity", "awarded"}]}.
// retrieve lists the rewards not yet awarded, award marks one awarded so it is never listed again.
// A person adds a pending reward by editing the file, a test through AddPendingReward.
using System;
using System.Collections;
using System.Linq;

namespace Servers
{
	public static class AdRewardServer
	{
		const string FileName = "ad-rewards.json";
		static readonly object s_Lock = new object();

		internal static void Seed()
		{
			if (!Files.Exists(FileName))
			{
				Files.Save(FileName, new Hashtable());
			}
		}

		internal static Reply Handle(Request request)
		{
			if (request.Path.Length != 4 || request.Path[2] != "flurry")
			{
				return Reply.NotFound;
			}
			Hashtable q = Package.Open(request);
			lock (s_Lock)
			{
				Hashtable data = Files.Load(FileName);
				ArrayList rewards = Files.List(data, Package.Id(q["udid"]));
				Hashtable answer = Package.Success(true);
				switch (request.Path[3])
				{
				case "retrieve":
					answer["rewards"] = new ArrayList(rewards.Cast<Hashtable>().Where(r => !Awarded(r))
						.Select(r => Files.Make("fguid", r["fguid"], "reward_quantity", r["reward_quantity"])).ToList());
					return Package.Seal(answer);
				case "award":
					Hashtable found = rewards.Cast<Hashtable>().FirstOrDefault(r => !Awarded(r) && Package.Id(r["fguid"]) == Package.Id(q["fguid"]));
					if (found == null)
					{
						return Package.Seal(Package.Success(false));
					}
					found["awarded"] = true;
					Files.Save(FileName, data);
					return Package.Seal(answer);
				}
				return Reply.NotFound;
			}
		}

		static bool Awarded(Hashtable reward)
		{
			return reward["awarded"] is bool && (bool)reward["awarded"];
		}

		// ---- for the host and tests ----

		public static void AddPendingReward(string udid, string fguid, int quantity)
		{
			lock (s_Lock)
			{
				Hashtable data = Files.Load(FileName);
				Files.List(data, udid ?? string.Empty).Add(Files.Make("fguid", fguid, "reward_quantity", quantity, "awarded", false));
				Files.Save(FileName, data);
			}
		}

		/// <summary>
		/// Every reward of the device, awarded or not.
		/// </summary>
		public static ArrayList Rewards(string udid)
		{
			lock (s_Lock)
			{
				return Files.List(Files.Load(FileName), udid ?? string.Empty);
			}
		}
	}
}
