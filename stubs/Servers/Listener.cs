// Stands in for the web front end of every stand-in server: an HttpListener on 127.0.0.1 at a free
// port, the request's path, query and form fields (urlencoded or multipart), and the JSON files in
// the data folder where each server keeps its state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace Servers
{
	/// <summary>
	/// One request as a server's handler sees it.
	/// </summary>
	internal sealed class Request
	{
		public string Method;
		public string[] Path;
		public NameValueCollection Query;
		public Dictionary<string, byte[]> Form = new Dictionary<string, byte[]>();

		public string Field(string name)
		{
			byte[] value;
			return Form.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value) : Query[name];
		}
	}

	internal sealed class Reply
	{
		public int Status = 200;
		public string ContentType = "text/plain; charset=utf-8";
		public byte[] Body;

		public static Reply Text(string text, int status = 200, string type = "text/plain; charset=utf-8")
		{
			return new Reply { Status = status, ContentType = type, Body = Encoding.UTF8.GetBytes(text) };
		}

		public static Reply Json(object json, int status = 200)
		{
			return Text(MiniJSON.jsonEncode(json), status, "application/json; charset=utf-8");
		}

		public static readonly Reply NotFound = Text("Not found", 404);
	}

	internal sealed class Listener
	{
		readonly HttpListener m_Listener = new HttpListener();
		readonly Func<Request, Reply> m_Handler;
		public readonly string Address;

		public Listener(Func<Request, Reply> handler)
		{
			m_Handler = handler;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			m_Listener.Prefixes.Add("http://" + Address + "/");
			m_Listener.Start();
			Task.Run(Loop);
		}

		public void Stop()
		{
			m_Listener.Close();
		}

		async Task Loop()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await m_Listener.GetContextAsync();
				}
				catch (Exception)
				{
					return; // closed
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			Reply reply;
			try
			{
				reply = m_Handler(Read(context.Request));
			}
			catch (Exception e)
			{
				reply = Reply.Text("Error: " + e.Message, 400);
			}
			HttpListenerResponse response = context.Response;
			response.StatusCode = reply.Status;
			response.ContentType = reply.ContentType;
			response.ContentLength64 = reply.Body.Length;
			response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
			response.Close();
		}

		static Request Read(HttpListenerRequest r)
		{
			Request request = new Request { Method = r.HttpMethod, Query = HttpUtility.ParseQueryString(r.Url.Query) };
			request.Path = Array.ConvertAll(r.Url.AbsolutePath.Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries), Uri.UnescapeDataString);
			MemoryStream body = new MemoryStream();
			r.InputStream.CopyTo(body);
			byte[] bytes = body.ToArray();
			string type = r.ContentType ?? string.Empty;
			if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				ReadMultipart(bytes, Regex.Match(type, "boundary=\"?([^\";]+)").Groups[1].Value, request.Form);
			}
			else if (bytes.Length > 0)
			{
				NameValueCollection fields = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(bytes));
				foreach (string key in fields)
				{
					if (key != null)
					{
						request.Form[key] = Encoding.UTF8.GetBytes(fields[key]);
					}
				}
			}
			return request;
		}

		// Parts are "\r\n--boundary\r\nheaders\r\n\r\ncontent"; the last boundary ends in "--".
		static void ReadMultipart(byte[] body, string boundary, Dictionary<string, byte[]> form)
		{
			byte[] all = new byte[body.Length + 2];
			all[0] = (byte)'\r';
			all[1] = (byte)'\n';
			body.CopyTo(all, 2);
			byte[] separator = Encoding.ASCII.GetBytes("\r\n--" + boundary);
			byte[] blankLine = Encoding.ASCII.GetBytes("\r\n\r\n");
			int at = IndexOf(all, separator, 0);
			while (at >= 0)
			{
				int start = at + separator.Length;
				int next = IndexOf(all, separator, start);
				int content = IndexOf(all, blankLine, start);
				if (next < 0 || content < 0 || content > next)
				{
					return;
				}
				string head = Encoding.UTF8.GetString(all, start, content - start);
				string name = Regex.Match(head, "\\bname=\"?([^\";\\r\\n]+)").Groups[1].Value;
				form[name] = all.AsSpan(content + 4, next - content - 4).ToArray();
				at = next;
			}
		}

		static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			int i = data.AsSpan(from).IndexOf(pattern);
			return i < 0 ? -1 : from + i;
		}
	}

	/// <summary>
	/// The JSON files in the data folder; read on every request, so an edit by hand counts at once.
	/// </summary>
	internal static class Files
	{
		internal static string Folder;

		internal static Hashtable Load(string name)
		{
			string path = Path.Combine(Folder, name);
			return (File.Exists(path) ? File.ReadAllText(path).hashtableFromJson() : null) ?? new Hashtable();
		}

		internal static void Save(string name, Hashtable data)
		{
			JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			File.WriteAllText(Path.Combine(Folder, name), JsonNode.Parse(MiniJSON.jsonEncode(Sorted(data))).ToJsonString(options));
		}

		// Keys in order, so the files read well by hand.
		static object Sorted(object value)
		{
			IDictionary table = value as IDictionary;
			if (table != null)
			{
				SortedDictionary<string, object> sorted = new SortedDictionary<string, object>(StringComparer.Ordinal);
				foreach (DictionaryEntry entry in table)
				{
					sorted[(string)entry.Key] = Sorted(entry.Value);
				}
				return sorted;
			}
			ArrayList list = value as ArrayList;
			return list == null ? value : new ArrayList(list.Cast<object>().Select(Sorted).ToList());
		}

		internal static Hashtable Make(params object[] pairs)
		{
			Hashtable table = new Hashtable();
			for (int i = 0; i < pairs.Length; i += 2)
			{
				table[pairs[i]] = pairs[i + 1];
			}
			return table;
		}

		internal static bool Exists(string name)
		{
			return File.Exists(Path.Combine(Folder, name));
		}

		internal static ArrayList List(Hashtable data, string key)
		{
			return Get<ArrayList>(data, key);
		}

		internal static Hashtable Table(Hashtable data, string key)
		{
			return Get<Hashtable>(data, key);
		}

		static T Get<T>(Hashtable data, string key) where T : class, new()
		{
			T value = data[key] as T;
			if (value == null)
			{
				data[key] = value = new T();
			}
			return value;
		}
	}
}
