// Stands in for the analytics engage hosts (dev.engage / tgssr.engage .renbezo.net): GET or POST
// /{key}/{scenario} answers one junk character and the XML that RenbeZo.EngagementResponse.ParseXml reads.
// Offers come from engage-offers.json, scenario (ssl, csl, lst, mif, mis) -> offer; none (null) = no offer.
// An offer's fields become Engage.cs's parameters: currency -> Param1 (PERMITS, NUTS, DOLLARS, SPINS),
// amount -> Param2, extra (percent, BUY_MORE) -> Param3, title -> Param4, kind -> Param5 (REWARD,
// LEVEL_PASS, BUY_MORE); message is the shown text. Reward and level pass read Param1, 2, 4 and 5,
// buy more all five.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Servers
{
	public static class EngageServer
	{
		const string FileName = "engage-offers.json";
		static readonly object s_Lock = new object();
		static readonly List<string> s_Requests = new List<string>();

		internal static void Seed()
		{
			if (Files.Exists(FileName))
			{
				return;
			}
			Hashtable offers = new Hashtable();
			foreach (string scenario in new[] { "ssl", "csl", "lst", "mif", "mis" })
			{
				offers[scenario] = null;
			}
			// Not a scenario (those are three letters): a pattern to copy.
			offers["example"] = Files.Make("kind", "REWARD", "currency", "PERMITS", "amount", 5, "extra", 0, "title", "Free permits",
				"message", "Have 5 permits on us", "engagement_id", 1, "message_id", 1);
			Files.Save(FileName, offers);
		}

		internal static Reply Handle(Request request)
		{
			if (request.Path.Length != 2)
			{
				return Reply.NotFound;
			}
			string scenario = request.Path[1];
			Hashtable offer;
			lock (s_Lock)
			{
				s_Requests.Add(scenario + " s=" + request.Field("s") + " lang=" + request.Field("lang"));
				offer = Files.Load(FileName)[scenario] as Hashtable;
			}
			XElement response = new XElement("Response", new XElement("Status", "OK"), new XElement("Engage", offer == null ? "no" : "yes"));
			if (offer != null)
			{
				string[] types = { "STRING", "INT", "INT", "STRING", "STRING" };
				object[] values = { offer["currency"], offer["amount"], offer["extra"], offer["title"], offer["kind"] };
				XElement message = new XElement("Message",
					new XElement("Id", offer["message_id"] ?? 1),
					new XElement("Text", offer["message"] ?? string.Empty),
					new XElement("Formatted", offer["message"] ?? string.Empty),
					new XElement("DurationSeconds", offer["duration_seconds"] ?? 0));
				// All ten ParamN/TypeN elements must be there; a slot counts when both hold text.
				for (int i = 1; i <= 10; i++)
				{
					object value = i <= 5 ? values[i - 1] : null;
					message.Add(new XElement("Param" + i, value == null ? string.Empty : Package.Id(value)),
						new XElement("Type" + i, value == null ? string.Empty : types[i - 1]));
				}
				response.Add(new XElement("EngagementId", offer["engagement_id"] ?? 1), message);
			}
			return Reply.Text("j" + response.ToString(SaveOptions.DisableFormatting), 200, "text/xml; charset=utf-8");
		}

		// ---- for the host and tests ----

		/// <summary>
		/// Sets the offer for a scenario (null: none); see the top of this file for its fields.
		/// </summary>
		public static void SetOffer(string scenario, Hashtable offer)
		{
			lock (s_Lock)
			{
				Hashtable offers = Files.Load(FileName);
				offers[scenario] = offer;
				Files.Save(FileName, offers);
			}
		}

		/// <summary>
		/// The engage requests this run, a line each: scenario, user id, language.
		/// </summary>
		public static List<string> Requests
		{
			get { lock (s_Lock) { return new List<string>(s_Requests); } }
		}
	}
}
