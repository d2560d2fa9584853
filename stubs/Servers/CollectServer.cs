// Stands in for the analytics collect hosts (dev.collect / tgssr.collect .renbezo.net) that RenbeZo.GA
// talks to: GET /{key}/uuid/ hands out a user id, POST /{key}/ios1/ takes the upload GA.PrepareUploadData
// builds and answers "Processed:<row ids>::". Every event received is kept in collect-events.json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using RenbeZo;

namespace Servers
{
	public static class CollectServer
	{
		const string FileName = "collect-events.json";
		static readonly object s_Lock = new object();

		// The fields each event code writes after its code, as GA's Evt* methods write them:
		// s string, b byte, i Int32, l Int64, A count + strings, G goal counts, [..] flagged sequence.
		static readonly string[] s_Layouts =
		{
			"sssssG",      // INSTALLED
			"sG",          // REMOVED
			"sbiG",        // GAME_START_END
			"sG",          // GOAL
			"sAssssG",     // INVITE
			"bssssssG",    // RESPONSE
			"sAsssssG",    // MESSAGE_SENT
			"bsssssssG",   // MESSAGE_RESPONSE
			"sissG",       // GEOLOCATION
			"si[i]sssG",   // REVENUE
			"s[ibssi]G",   // PLAYER_INFORMATION
			"sAissssG",    // GIFT_ITEM
			"bslssssG",    // RECEIVE_GIFT
			"silsssG",     // BUY_ITEM
			"sibsssG",     // MISSION
			"ss[siii]sssG", // CUSTOM
			"siibsssG",    // ENGAGE
			"sis[i]ssG",   // REVENUE_WITH_CURRENCY
		};

		internal static Reply Handle(Request request)
		{
			if (request.Path.Length == 2 && request.Path[1] == "uuid" && request.Method == "GET")
			{
				string id = Guid.NewGuid().ToString("N");
				lock (s_Lock)
				{
					Hashtable data = Files.Load(FileName);
					Files.List(data, "user_ids").Add(id);
					Files.Save(FileName, data);
				}
				return Reply.Text("j<Response><Status>OK</Status><UserId>" + SecurityElement.Escape(id) + "</UserId></Response>", 200, "text/xml; charset=utf-8");
			}
			if (request.Path.Length == 2 && request.Path[1] == "ios1" && request.Method == "POST")
			{
				List<Hashtable> events;
				try
				{
					events = ReadUpload(request.Form["eventData"]);
				}
				catch (Exception e)
				{
					return Reply.Text("Error:" + e.Message);
				}
				List<string> ids = new List<string>();
				lock (s_Lock)
				{
					Hashtable data = Files.Load(FileName);
					foreach (Hashtable e in events)
					{
						e["user_id"] = request.Field("userID");
						ids.Add(Package.Id(e["row_id"]));
						Files.List(data, "events").Add(e);
					}
					Files.Save(FileName, data);
				}
				// GA reads the ids up to the first "::"; an empty list would break that, and 0 matches no record.
				return Reply.Text("Processed:" + (ids.Count == 0 ? "0" : string.Join(",", ids)) + "::");
			}
			return Reply.NotFound;
		}

		// Int32 length, 16-byte MD5, Int32 key length, UTF-16 key, Int32 record count, the records.
		static List<Hashtable> ReadUpload(byte[] upload)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(upload));
			r.ReadBytes(4 + 16);
			string key = Encoding.Unicode.GetString(r.ReadBytes(r.ReadInt32() * 2));
			int count = r.ReadInt32();
			List<Hashtable> events = new List<Hashtable>();
			for (int n = 0; n < count; n++)
			{
				Hashtable e = new Hashtable();
				e["api_key"] = key;
				e["row_id"] = r.ReadInt32();
				e["time"] = new DateTime(2001, 1, 1).AddSeconds(r.ReadInt64()).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				int code = r.ReadInt32();
				if (code < 0 || code >= s_Layouts.Length)
				{
					throw new InvalidDataException("unknown event code " + code);
				}
				e["event"] = ((GA_EVENT_CODES)code).ToString();
				ArrayList values = new ArrayList();
				string layout = s_Layouts[code];
				for (int i = 0; i < layout.Length; i++)
				{
					if (layout[i] != '[')
					{
						values.Add(ReadValue(r, layout[i]));
						continue;
					}
					// Flagged sequence: a flags byte, then the fields whose bit is set, in order.
					int end = layout.IndexOf(']', i);
					byte flags = r.ReadByte();
					for (int bit = 0; bit < end - i - 1; bit++)
					{
						values.Add((flags & (1 << bit)) != 0 ? ReadValue(r, layout[i + 1 + bit]) : null);
					}
					i = end;
				}
				e["session_id"] = layout[0] == 'b' ? values[1] : values[0];
				e["values"] = values;
				events.Add(e);
			}
			return events;
		}

		static object ReadValue(BinaryReader r, char kind)
		{
			switch (kind)
			{
			case 's': return Encoding.Unicode.GetString(r.ReadBytes(r.ReadInt32() * 2));
			case 'b': return (int)r.ReadByte();
			case 'i': return r.ReadInt32();
			case 'l': return r.ReadInt64();
			case 'A':
				ArrayList list = new ArrayList();
				for (int n = r.ReadInt32(); n > 0; n--)
				{
					list.Add(ReadValue(r, 's'));
				}
				return list;
			case 'G':
				// Bits 1-16: score, level, experience, paid and grind currency (Int64); 32-16384: goal counts 1-10 (Int32).
				string[] names = { "score", "level", "experiencePoints", "paidCurrency", "grindCurrency" };
				Hashtable goals = new Hashtable();
				short flags = r.ReadInt16();
				for (int bit = 0; bit < 15; bit++)
				{
					if ((flags & (1 << bit)) != 0)
					{
						goals[bit < 5 ? names[bit] : "goalCount" + (bit - 4)] = bit < 5 ? r.ReadInt64() : (object)r.ReadInt32();
					}
				}
				return goals;
			}
			throw new InvalidDataException("layout " + kind);
		}

		// ---- for the host and tests ----

		/// <summary>
		/// Every event received, oldest first: row_id, time, event (GA_EVENT_CODES name), session_id,
		/// user_id, api_key, and values (the fields in the order GA writes them).
		/// </summary>
		public static ArrayList Events
		{
			get { lock (s_Lock) { return Files.List(Files.Load(FileName), "events"); } }
		}
	}
}
