// Stands in for the Facebook plugin (Prime31 Facebook, FacebookAndroid, FacebookManager): a local user
// whose profile, friends and app requests come from social-user.json (the data folder's copy if
// present, else the one shipped beside this assembly). Sign-in and answers come on a later frame;
// posts, app requests and deletes are recorded in StandIn.Recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using StandIn;

public static class FacebookManager
{
	public static event Action loginSucceededEvent;
#pragma warning disable 67 // the local sign-in never fails
	public static event Action<string> loginFailedEvent;
#pragma warning restore 67
	public static event Action<string> dialogCompletedWithUrlEvent;

	internal static void RaiseLoginSucceeded()
	{
		if (loginSucceededEvent != null) loginSucceededEvent();
	}

	internal static void RaiseDialogCompleted(string url)
	{
		if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url);
	}
}

namespace StandIn
{
	/// <summary>
	/// The local user of the social stand-ins, read once from social-user.json.
	/// </summary>
	public static class SocialUser
	{
		static Hashtable s_User;

		public static string FilePath
		{
			get
			{
				string local = Path.Combine(Plugin.DataFolder, "social-user.json");
				return File.Exists(local) ? local : Path.Combine(Path.GetDirectoryName(typeof(SocialUser).Assembly.Location), "social-user.json");
			}
		}

		internal static Hashtable User
		{
			get
			{
				if (s_User == null)
				{
					s_User = File.ReadAllText(FilePath).hashtableFromJson();
				}
				return s_User;
			}
		}

		internal static string Name { get { return (string)User["name"]; } }

		internal static ArrayList List(string key)
		{
			return User[key] as ArrayList ?? new ArrayList();
		}
	}
}

namespace Prime31
{
	public enum HTTPVerb
	{
		GET
	}

	public static class FacebookAndroid
	{
		internal static bool s_LoggedIn;
		static long s_NextId = 300000000000001;

		/// <summary>
		/// The app id is ignored in this stub; login succeeds without it.
		/// </summary>
		public static void init(string appId)
		{
		}

		public static void login()
		{
			Plugin.Later(() =>
			{
				s_LoggedIn = true;
				FacebookManager.RaiseLoginSucceeded();
			});
		}

		public static void logout()
		{
			s_LoggedIn = false;
		}

		public static bool isSessionValid()
		{
			return s_LoggedIn;
		}

		/// <summary>
		/// No dialog is shown, unlike the real plugin, where the user may cancel: the request is
		/// recorded and completes as sent to the given recipient, with a fresh request id, on a
		/// later frame.
		/// </summary>
		public static void showDialog(string dialogType, Dictionary<string, string> options)
		{
			string to, message;
			options.TryGetValue("to", out to);
			options.TryGetValue("message", out message);
			Recorded.Add("facebook {0} to {1}: {2}", dialogType, to, message);
			string url = "fbconnect://success?request=" + (s_NextId++) + "&to%5B0%5D=" + to;
			Plugin.Later(() => FacebookManager.RaiseDialogCompleted(url));
		}

		/// <summary>
		/// Nothing reaches the Graph API, and no answer is raised: the call is recorded, and a
		/// DELETE only removes matching entries from the cached apprequests list.
		/// </summary>
		public static void graphRequest(string graphPath, string httpMethod, Dictionary<string, string> parameters)
		{
			string id = graphPath.Split('?')[0];
			Recorded.Add("facebook {0} {1}", httpMethod, id);
			if (httpMethod == "DELETE")
			{
				ArrayList requests = SocialUser.List("apprequests");
				for (int i = requests.Count - 1; i >= 0; i--)
				{
					if ((string)((Hashtable)requests[i])["id"] == id) requests.RemoveAt(i);
				}
			}
		}

		internal static string NextPostId()
		{
			return SocialUser.User["id"] + "_" + (s_NextId++);
		}
	}

	/// <summary>
	/// Completion handlers get (error, result) on a later frame; result is a Hashtable.
	/// </summary>
	public class Facebook
	{
		static readonly Facebook s_Instance = new Facebook();

		public static Facebook instance { get { return s_Instance; } }

		public string accessToken { get { return FacebookAndroid.s_LoggedIn ? "local-access-token" : null; } }

		public void postMessage(string message, Action<string, object> completionHandler)
		{
			Post(completionHandler, "facebook post: {0}", message);
		}

		public void postMessageWithLink(string message, string link, string linkName, Action<string, object> completionHandler)
		{
			Post(completionHandler, "facebook post: {0} [{1}: {2}]", message, linkName, link);
		}

		public void postImage(byte[] image, string message, Action<string, object> completionHandler)
		{
			Post(completionHandler, "facebook image: {0} [{1} bytes]", message, image.Length);
		}

		void Post(Action<string, object> completionHandler, string format, params object[] args)
		{
			if (!FacebookAndroid.s_LoggedIn)
			{
				Answer(completionHandler, "not signed in", null);
				return;
			}
			Recorded.Add(format, args);
			Hashtable result = new Hashtable();
			result["id"] = FacebookAndroid.NextPostId();
			Answer(completionHandler, null, result);
		}

		public void getFriends(Action<string, object> completionHandler)
		{
			graphRequest("me/friends", completionHandler);
		}

		/// <summary>
		/// The verb is ignored here; every request is answered as a read of the local data.
		/// </summary>
		public void graphRequest(string graphPath, HTTPVerb httpMethod, Action<string, object> completionHandler)
		{
			graphRequest(graphPath, completionHandler);
		}

		public void graphRequest(string graphPath, Action<string, object> completionHandler)
		{
			string path = graphPath.Split('?')[0];
			Hashtable user = SocialUser.User;
			Hashtable result = null;
			if (path == "me/friends" || path == "me/apprequests")
			{
				result = new Hashtable();
				result["data"] = SocialUser.List(path.Substring(3)).Clone();
			}
			else if (path == "me" || path == (string)user["id"])
			{
				result = (Hashtable)user.Clone();
				result.Remove("friends");
				result.Remove("apprequests");
			}
			else
			{
				foreach (Hashtable friend in SocialUser.List("friends"))
				{
					if ((string)friend["id"] == path) result = (Hashtable)friend.Clone();
				}
			}
			if (!FacebookAndroid.s_LoggedIn)
			{
				Answer(completionHandler, "not signed in", null);
			}
			else
			{
				Answer(completionHandler, result == null ? "unknown graph path " + path : null, result);
			}
		}

		static void Answer(Action<string, object> completionHandler, string error, object result)
		{
			Plugin.Later(() => completionHandler(error, result));
		}
	}
}
