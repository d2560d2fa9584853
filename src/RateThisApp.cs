/*
 * Shows an app review prompt through the Android plugin, using a title and message read from the
 * text tables once configuration is ready. When the native layer reports the user's answer, it
 * raises one of two static events. Start must finish before RateNow is used, because the prompt
 * text is loaded there.
 */
using UnityEngine;
using System.Collections;

public class RateThisApp : MonoBehaviour {
	string m_Url;
	string m_Title;
	string m_Message;
	int m_LaunchCount;
	int m_HoursBetweenPrompts;
	
	static RateThisApp m_Instance;

	public static RateThisApp instance {
		get {
			return m_Instance;
		}
	}

    /// <summary>
    /// Both events start with an empty delegate, so raising them needs no null check even when
    /// nothing subscribes.
    /// </summary>
    public static event System.Action onRateNowOk = delegate { };
    public static event System.Action onRateNowCancel = delegate { };

    void Awake() {
		m_Instance = this;
	}

	IEnumerator Start() {
		yield return StartCoroutine(Dravevia.ConfigHandler.WaitUntilReady());
        NativeMessageHandler.onMessage += HandleNativeMessage;
        
        string key = Game.isPro ? "iTunesReviewURL.Pro" : "iTunesReviewURL.Free";
		m_Url = Dravevia.ConfigHandler.GetString(key);
		m_Title = Dravevia.TextHandler.GetString("ratethisappMess");
		m_Message = Dravevia.TextHandler.GetString("ratethisappdescMess");
	}

    /// <summary>
    /// The two branches differ only in the final flag, which is true exactly for Amazon builds.
    /// </summary>
    public void RateNow() {
        if (AndroidUtils.isAmazonBuild)
        {
            EtceteraAndroid.askForReviewNow(m_Title, m_Message, AndroidUtils.bundleName, true);
        }
        else
        {
            EtceteraAndroid.askForReviewNow(m_Title, m_Message, AndroidUtils.bundleName, false);
        }
    }

    /// <summary>
    /// Only the two exact strings below raise an event; any other message is ignored.
    /// </summary>
    void HandleNativeMessage(string message) {
        if (message == "IOS_RATENOW_CANCEL") {
            Dev.Log("onRateNowCancel");
            onRateNowCancel();
        }
        else if (message == "IOS_RATENOW_OK") {
            Dev.Log("onRateNowOk");
            onRateNowOk();
        }
    }

    /// <summary>
    /// Calls to this method are compiled in only when the AUTO_RATE symbol is defined; otherwise
    /// they vanish from the build.
    /// </summary>
    [System.Diagnostics.Conditional("AUTO_RATE")]
    void AutoRate() {
        if ( AndroidUtils.isAmazonBuild )
        {
            m_LaunchCount = Dravevia.ConfigHandler.GetInt("iOSRateThisApp", 0);
            m_HoursBetweenPrompts = Dravevia.ConfigHandler.GetInt("iOSRateThisApp", 1);
            Dev.Log ("RateThisApp: {0} {1} {2} {3} {4}", m_LaunchCount, m_HoursBetweenPrompts, m_Title, m_Message, m_Url);
            
            EtceteraAndroid.askForReview(m_LaunchCount, 0, m_HoursBetweenPrompts, m_Title, m_Message, AndroidUtils.bundleName, true);
        }
    }
}
