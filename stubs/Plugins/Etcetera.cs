// Stands in for the Etcetera plugin (EtceteraAndroid, EtceteraAndroidManager): progress dialogs,
// alerts and review prompts become open native dialogs in StandIn.NativeDialogs, which the host
// shows and answers by button text.
using System;
using System.Collections.Generic;
using StandIn;

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void RaiseAlertButtonClicked(string positiveButton)
	{
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(positiveButton);
	}
}

public static class EtceteraAndroid
{
	public static void showProgressDialog(string title, string message)
	{
		NativeDialogs.Close("progress");
		NativeDialogs.Show("progress", title, message, null, null);
	}

	public static void hideProgressDialog()
	{
		NativeDialogs.Close("progress");
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		NativeDialogs.Show("alert", title, message, new string[] { positiveButton, negativeButton },
			button => Plugin.Later(() => EtceteraAndroidManager.RaiseAlertButtonClicked(button)));
	}

	/// <summary>
	/// "Rate" opens the store page of the app, as the real prompt does.
	/// </summary>
	public static void askForReviewNow(string title, string message, string bundleName, bool isAmazonAppStore)
	{
		string url = isAmazonAppStore ? "amzn://apps/android?p=" + bundleName : "market://details?id=" + bundleName;
		NativeDialogs.Show("review", title, message, new string[] { "Rate", "Later" },
			button => { if (button == "Rate") UnityEngine.Application.OpenURL(url); });
	}

	/// <summary>
	/// Prompts after the given launches and hours; the stand-in counts neither, so it only records.
	/// </summary>
	public static void askForReview(int launchesUntilPrompt, int daysUntilPrompt, int hoursBetweenPrompts, string title, string message, string bundleName, bool isAmazonAppStore)
	{
		Recorded.Add("review prompt scheduled after {0} launches: {1}", launchesUntilPrompt, title);
	}
}

namespace StandIn
{
	/// <summary>
	/// The native dialogs now open, for the host's screen and input.
	/// </summary>
	public static class NativeDialogs
	{
		class Dialog
		{
			public string kind, title, message;
			public string[] buttons;
			public Action<string> onAnswer;
		}

		static readonly List<Dialog> s_Open = new List<Dialog>();

		/// <summary>
		/// One line per open dialog: kind, title, message, buttons.
		/// </summary>
		public static IReadOnlyList<string> Open
		{
			get { return s_Open.ConvertAll(d => string.Format("[{0}] {1}: {2}{3}", d.kind, d.title, d.message, d.buttons == null ? "" : " [" + string.Join("] [", d.buttons) + "]")); }
		}

		/// <summary>
		/// Presses the button with this text on the newest dialog that has it; false if none has.
		/// </summary>
		public static bool Answer(string buttonText)
		{
			for (int i = s_Open.Count - 1; i >= 0; i--)
			{
				Dialog d = s_Open[i];
				string button = d.buttons == null ? null : Array.Find(d.buttons, b => string.Equals(b, buttonText, StringComparison.OrdinalIgnoreCase));
				if (button != null)
				{
					s_Open.RemoveAt(i);
					d.onAnswer(button);
					return true;
				}
			}
			return false;
		}

		internal static void Show(string kind, string title, string message, string[] buttons, Action<string> onAnswer)
		{
			s_Open.Add(new Dialog { kind = kind, title = title, message = message, buttons = buttons, onAnswer = onAnswer });
		}

		internal static void Close(string kind)
		{
			s_Open.RemoveAll(d => d.kind == kind);
		}
	}
}
