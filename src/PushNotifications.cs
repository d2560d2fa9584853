/*
 * Registers itself as a scene-wide singleton, then waits for the analytics user id. Once it has
 * one, it picks the app key and secret pair that matches the running bundle name and logs the key
 * with that id as the alias. A bundle that matches neither name ends the coroutine without
 * logging.
 */
using UnityEngine;
using System.Collections;

public class PushNotifications : MonoBehaviour {

    public enum UserState {
        Unknown         = 0,
        NotAllowed      = 1,
        Allowed         = 2,
    };

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so instance is null before this object wakes and
	/// after it is destroyed.
	/// </summary>
	private static PushNotifications m_Instance;
	private UserState _userState;

    public static PushNotifications instance {
        get {
            return m_Instance;
        }
    }

    public UserState userState {
        get {
            return _userState;
        }
    }

    void Awake() {
        m_Instance = this;
    }

    IEnumerator Start() {
        yield return null;
        // Polls once per frame with no time limit, so the coroutine keeps waiting for as long as
        // the user id stays null.
        while (Analytics.instance.userId == null) {
            yield return null;
        }
        string appKey = string.Empty;
        string appSecret = string.Empty;
        if (AndroidUtils.bundleName == "com.dravevia.tgssr_pro") {
            appKey          = "YOUR_PRO_APP_KEY";
            appSecret       = "YOUR_PRO_APP_SECRET";
        }
        else if (AndroidUtils.bundleName == "com.dravevia.tgssr") {
            appKey          = "YOUR_FREE_APP_KEY";
            appSecret       = "YOUR_FREE_APP_SECRET";
        }
        else { 
            yield break;
        }
        string alias = Analytics.instance.userId;
        Dev.Log("PushNotifications: Setting UA Credentials, appKey={0}, alias={1}", appKey, alias);
    }

    void OnDestroy() {
        m_Instance = null;
    }
}
