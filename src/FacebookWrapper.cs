/*
 * Wraps the Prime31 Facebook plugin for Android in one scene component that reports login,
 * posting, profile, friend and app request results through static events. Callers go through
 * instance; every public method first stops any coroutine still running on this component, then
 * starts one that usually waits in TryToGetValidSession (logging in if needed) before making a
 * plugin call. Most completion handlers turn the raw Hashtable result into FacebookUser or
 * FacebookFriend objects and raise the matching Succeeded or Failed event, while a session that
 * never becomes valid raises the Aborted event. Start must finish waiting for server config before
 * the plugin is initialised and login events are wired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Dravevia;

public class FacebookWrapper :
	MonoBehaviour
{
	//---------------------------------------------------------------------------
	// Events
	
	public static Action onLoginSucceeded = delegate {
	};

	/// <summary>
	/// All events are static and start as empty delegates, so the handlers below can invoke them
	/// with no subscriber. Listeners should add with += because assigning with = replaces every
	/// other subscriber.
	/// </summary>
	public static Action<string> onLoginFailed = delegate (string a) {
	};

	public static Action onPostSucceeded = delegate {
	};
	
	public static Action<string> onPostFailed = delegate (string a) {
	};
	
	public static Action onPostAborted = delegate {
	};
	
	public static Action<FacebookUser> onGetMeSucceeded = delegate (FacebookUser a) {
	};
	
	public static Action<string> onGetMeFailed = delegate (string a) {
	};
	
	public static Action onGetMeAborted = delegate {
	};

	public static Action<List<FacebookFriend>> onGetFriendsSucceeded = delegate (List<FacebookFriend> a) {
	};
	
	public static Action<string> onGetFriendsFailed = delegate (string a) {
	};
	
	public static Action onGetFriendsAborted = delegate {
	};
	
	public static Action<FacebookUser> onGetUserSucceeded = delegate (FacebookUser a) {
	};
	
	public static Action<string> onGetUserFailed = delegate (string a) {
	};
	
	public static Action onGetUserAborted = delegate {
	};

	public static Action<string> onGetAppTokenSucceeded = delegate (string a) {
	};
	
	public static Action<string> onGetAppTokenFailed = delegate (string a) {
	};
	
	public static Action onGetAppTokenAborted = delegate {
	};

	public static Action<Hashtable> onGetAppRequestsSucceeded = delegate (Hashtable a) {
	};
	
	public static Action<string> onGetAppRequestsFailed = delegate (string a) {
	};
	
	public static Action onGetAppRequestsAborted = delegate {
	};

	public static Action onDeleteAppRequestsSucceeded = delegate {
	};
	
	public static Action onDeleteAppRequestsFailed = delegate {
	};
	
	public static Action onDeleteAppRequestsAborted = delegate {
	};
	
	//---------------------------------------------------------------------------
	
	public string textToPost {
		// Write-only; the value is kept after posting and reused by the next Post until it is
		// replaced.
		set {
			m_TextToPost = value;
		}
	}

	public byte[] imageToPost {
		set {
			m_ImageToPost = value;
		}
	}
	
	//---------------------------------------------------------------------------
	
	private string m_TextToPost;
	/// <summary>
	/// Not cleared after a post, so an image set once makes every later Post send an image until
	/// imageToPost is set to null.
	/// </summary>
	private byte[] m_ImageToPost;

	//---------------------------------------------------------------------------

	private static FacebookWrapper m_Instance;
	/// <summary>
	/// Null until Awake has run; if several wrappers exist, the last one to wake is returned.
	/// </summary>
	public static FacebookWrapper instance {
		get {
			return m_Instance;
		}
	}

	//---------------------------------------------------------------------------
	
	private void Awake()
	{
		m_Instance = this;

		// Outside debug builds, the FacebookEventListener is expected on this object or a child
		// and is switched off.
		if ( ! Debug.isDebugBuild)
		{
			FacebookEventListener facebookEventListener = GetComponentInChildren<FacebookEventListener>();
			facebookEventListener.enabled = false;
		}
	}
	
	//---------------------------------------------------------------------------
	
	private IEnumerator Start()
	{
		// Wait for the configuration to arrive from the server
		yield return StartCoroutine(ConfigHandler.WaitUntilReady());
		
		// Runs only after ConfigHandler reports ready, so the plugin is not initialised and login
		// events are not handled before the server config arrives.
		string appId = ConfigHandler.GetString("FacebookAppId");
		FacebookAndroid.init(appId);
		// Logins that finish before this subscription runs reach neither LoginSucceeded nor
		// LoginFailed.
		FacebookManager.loginSucceededEvent += LoginSucceeded;
		
		FacebookManager.loginFailedEvent += LoginFailed;
	}

	//---------------------------------------------------------------------------
	
	private void LoginSucceeded()
	{
		Dev.Log("Login Succeeded");
		onLoginSucceeded();
		// Started by name, so this string must match the method name exactly. A login triggered
		// from TryToGetValidSession also lands here, so this profile request runs beside the
		// coroutine that is waiting for the session.
		StartCoroutine("MeRequestCoroutine");
	}
	
	//---------------------------------------------------------------------------
	
	private void LoginFailed(string error)
	{
		Dev.Log("Login Failed");
		onLoginFailed(error);
		// Ends any coroutine still waiting in TryToGetValidSession, so that pending request raises
		// no Aborted event; listeners only see onLoginFailed.
		StopAllCoroutines();
	}

	//---------------------------------------------------------------------------
	
	/** Log in with defined scopes
	 * http://developers.facebook.com/docs/facebook-login/permissions/
	 */
	private void Login()
	{
		Analytics.instance.NoGameEndOnApplicationPause();
		Dev.Log("FacebookAndroid.login");
		FacebookAndroid.login();
	}
	
	//---------------------------------------------------------------------------
	
	private void Logout()
	{
		Dev.Log("FacebookAndroid.logout");
		FacebookAndroid.logout();
	}
	
	//---------------------------------------------------------------------------
	
	// true if the session token is non-nil and has not expired.
	// the Facebook SDK automatically refreshes the session as required.
	private bool IsSessionValid()
	{
		return FacebookAndroid.isSessionValid();
	}
	
	//---------------------------------------------------------------------------
	
	/**
	 * post a message with no image
	 * 
	 * requires publish_actions permission to succeed
	 */
	private void PostMessage(string message)
	{
		Dev.Log("Facebook.instance.postMessage: {0}", message);
		// The result goes to PostCompletionHandler, as it does for the other two post helpers.
		Facebook.instance.postMessage(message, PostCompletionHandler);
	}

	//---------------------------------------------------------------------------
	
	/**
	 * post a message with a clickable link. the link will also get an image preview if it has OG image meta on the page.
	 * http://developers.facebook.com/docs/howtos/login/adding-open-graph-meta-to-your-webpage/
	 */
	private void PostMessageWithLink(string message, string link, string linkName)
	{
		Dev.Log("Facebook.instance.postMessageWithLink: {0} {1} {2}", message, link, linkName);
		Facebook.instance.postMessageWithLink(message, link, linkName, PostCompletionHandler);
	}

	//---------------------------------------------------------------------------
	
	/**
	 * post a message with a defined image and caption.
	 * 
	 * requires publish_actions permission to succeed
	 */
	private void PostImage(byte[] bytes, string caption)
	{
		Dev.Log("Facebook.instance.postImage: {0}", caption);
		Facebook.instance.postImage(bytes, caption, PostCompletionHandler);
	}

	//---------------------------------------------------------------------------
	
	private IEnumerator MeRequestCoroutine()
	{
		yield return null;
		// Waits one frame, then requests the "me" profile with GraphRequestMeCompletionHandler,
		// which only feeds gender and locale to analytics and raises no event.
		Facebook.instance.graphRequest("me", HTTPVerb.GET, GraphRequestMeCompletionHandler);
	}
	
	//---------------------------------------------------------------------------
	
	private IEnumerator GetMeCoroutine()
	{
		// The session is checked again because TryToGetValidSession can also end by timing out
		// with no session.
		yield return StartCoroutine(TryToGetValidSession());
		
		if (IsSessionValid()) {
			Dev.Log("Session Valid.  Calling Facebook.instance.graphRequest");
			Facebook.instance.graphRequest("me", GetMeCompletionHandler);
		}
		else {
			onGetMeAborted();
		}
	}

	//---------------------------------------------------------------------------
	
	private IEnumerator GetUserCoroutine(string id)
	{
		yield return StartCoroutine(TryToGetValidSession());
		
		if (IsSessionValid()) {
			Dev.Log("Session Valid.  Calling Facebook.instance.graphRequest");
			Facebook.instance.graphRequest(id, GetUserCompletionHandler);
		}
		else {
			onGetUserAborted();
		}
	}

	//---------------------------------------------------------------------------
	
	private IEnumerator GetFriendsCoroutine()
	{
		yield return StartCoroutine(TryToGetValidSession());
		
		if (IsSessionValid()) {
			Dev.Log("Session Valid.  Calling Facebook.instance.getFriends");
			Facebook.instance.getFriends(GetFriendsCompletionHandler);
		}
		else {
			onGetFriendsAborted();
		}
	}

	//---------------------------------------------------------------------------
	
	private IEnumerator PostCoroutine()
	{
		yield return StartCoroutine(TryToGetValidSession());

		if (IsSessionValid()) {
			// Waits one more frame after the session becomes valid before choosing how to post.
			yield return null;
		
			Dev.Log("Posting message '" + m_TextToPost + "' to Facebook.");

			// post plain text message
			if (m_TextToPost != null && m_ImageToPost == null) {
				// Text without an image is posted as a message with a link whose URL comes from
				// config, keyed by whether the game is the pro or free build.
				string key = Game.isPro ? "iTunesURL.Pro" : "iTunesURL.Free";
				string url = ConfigHandler.GetString(key);
				PostMessageWithLink(m_TextToPost, url, "Top Gear: Stunt School Revolution");
			}
			// post message with image
			else if (m_TextToPost != null && m_ImageToPost != null) {
				// With an image, the text becomes the image caption. If the text is null at this
				// point, neither branch runs and no post event is raised.
				PostImage(m_ImageToPost, m_TextToPost);
			}
		}
		else {
			onPostAborted();
		}
	}
	
	/// <summary>
	/// Opens the app request dialog addressed to one friend; the result is not routed to any
	/// handler here, and a missing session raises no event.
	/// </summary>
	private IEnumerator PostFCInviteCoroutine(string id, string message)
	{	
		yield return StartCoroutine(TryToGetValidSession());
		
		if (IsSessionValid()) {
			Dev.Log("Session Valid.  Calling Facebook. show dialog for requests");
			
			// For example, friend 1234 with message "Race me" gives message="Race me" and
			// to="1234".
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("message", message);
			parameters.Add("to", id);
		
			FacebookAndroid.showDialog( "apprequests", parameters );
		}
	}
	
	private IEnumerator PostFCNotificationCoroutine(string id, string message, int challengeNumber)
	{	
		yield return StartCoroutine(TryToGetValidSession());
		
		if (IsSessionValid()) {
			Dev.Log("Session Valid.  Calling Facebook. show dialog for requests");
			
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("message", message);
			parameters.Add("to", id);
		
			FacebookAndroid.showDialog( "apprequests", parameters );
		}
	}
	
	//---------------------------------------------------------------------------
	
	private IEnumerator TryToGetValidSession()
	{
		// Starts a login only when there is no valid session; the loop below still runs but exits
		// at once when the session is already valid.
		if ( ! IsSessionValid()) {
			Dev.Log("Session not valid. Trying to login now.");
			Login();
		}
		// wait for the login to complete
		float timeOut = 500.0f;
		// Polls once a second. With timeOut at 500 the loop breaks only when timeOut goes below
		// zero, which happens after the 501st wait, about 501 seconds. It ends without signalling
		// either way, so callers recheck IsSessionValid.
		while ( ! IsSessionValid()) {
			Dev.Log("Still trying to log in to Facebook.");
			float wait = 1.0f;
			yield return new WaitForSeconds(wait);
			timeOut -= wait;
			if (timeOut < 0f) {
				Dev.Log("Timed out.");
				break;
			}
		}
	}
	
	//---------------------------------------------------------------------------
	
	private IEnumerator GetAppRequestsCoroutine()
	{
		// Unlike the other requests, this one does not try to log in; it waits one frame, then
		// aborts at once if no session exists.
		yield return null;
		
		if (IsSessionValid()) {
			Dev.Log("Session Valid.  Calling Facebook.instance.graphRequest");
			string at = Facebook.instance.accessToken;
			// The current access token is appended to the query string of the apprequests path.
			Facebook.instance.graphRequest("me/apprequests?access_token="+at, GetAppRequestsCompletionHandler);
			
			// Queued right after the request is issued, before its result has arrived.
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.GetMeForNewChallenges));
		}
		else {
			onGetAppRequestsAborted();
		}
	}

	//---------------------------------------------------------------------------
	
	private IEnumerator DeleteAppRequestCoroutine(string id)
	{
		yield return StartCoroutine(TryToGetValidSession());
		
		if (IsSessionValid()) {
			Dev.Log("Session Valid.  Calling Facebook.instance.graphRequest");
			string at = Facebook.instance.accessToken;
			// DELETE goes straight to the Android plugin with no completion handler, so no
			// Succeeded or Failed delete event is raised here.
			FacebookAndroid.graphRequest(id+"?access_token="+at, "DELETE", null);
		}
		else {
			onDeleteAppRequestsAborted();
		}
	}
	
	//---------------------------------------------------------------------------
	
	// My Profile
	private void GetMeCompletionHandler(string error, object result)
	{
		Dev.Log("FacebookWrapper.GetMeCompletionHandler: error={0} result={1}", error, result);
		// A null error is treated as success; the asserts then expect a Hashtable result that
		// toClass maps into a FacebookUser.
		if (error == null) {
			// Insist that result is present
			Dev.Assert(result);
			
			// Debug only detailed logging of result object structure
			if (Debug.isDebugBuild) {
				ResultLogger.logObject(result);
			}
			
			// result object will be of type Hashtable
			Dev.Assert(result is Hashtable);
			Hashtable hashTable = result as Hashtable;
			
			// Serialize the result object into FacebookUser
			FacebookUser user = hashTable.toClass<FacebookUser>();
			
			Dev.Log("user={0}", user);
			onGetMeSucceeded(user);
		}
		else {
			onGetMeFailed(error);
		}
	}

	//---------------------------------------------------------------------------
	
	// User Profile
	private void GetUserCompletionHandler(string error, object result)
	{
		Dev.Log("FacebookWrapper.GetUserCompletionHandler: error={0} result={1}", error, result);
		if (error == null) {
			// Insist that result is present
			Dev.Assert(result);
			
			// Debug only detailed logging of result object structure
			if (Debug.isDebugBuild) {
				ResultLogger.logObject(result);
			}
			
			// result object will be of type Hashtable
			Dev.Assert(result is Hashtable);
			Hashtable hashTable = result as Hashtable;
			
			// Serialize the result object into FacebookUser
			FacebookUser user = hashTable.toClass<FacebookUser>();
			
			Dev.Log("user={0}", user);
			onGetUserSucceeded(user);
		}
		else {
			onGetUserFailed(error);
		}
	}
	
	//---------------------------------------------------------------------------
	
	// Friend Profile
	private void GetFriendsCompletionHandler(string error, object result)
	{
		Dev.Log("FacebookWrapper.GetFriendsCompletionHandler: error={0} result={1}", error, result);
		if (error == null) {
			// Insist that result is present
			Dev.Assert(result);
			
			// Debug only detailed logging of result object structure
			if (Debug.isDebugBuild) {
				ResultLogger.logObject(result);
			}
			
			// Filled only from Hashtable entries in the "data" ArrayList of the result.
			List<FacebookFriend> friends = new List<FacebookFriend>();
			
			// result object will be of type Hashtable
			Dev.Assert(result is Hashtable);
			Hashtable hashTable = result as Hashtable;
			
			// Get the list of friends from the result object
			Dev.Assert(hashTable.ContainsKey("data"));
			object obj = hashTable["data"];
			Dev.Assert(obj is ArrayList);
			ArrayList arrayList = obj as ArrayList;
			
			Dev.Log("arrayList size = {0}", arrayList.Count);
			
			// Serialize the arrayList items to a FacebookFriend
			foreach (object item in arrayList) {
				// Entries of any other type are skipped; for example, a data list of 3 items with
				// one non-Hashtable item yields 2 friends.
				if (item is Hashtable) {
					hashTable = item as Hashtable;
					FacebookFriend friend = hashTable.toClass<FacebookFriend>();
					Dev.Log("friend={0}", friend);
					friends.Add(friend);
				}
			}
			
			onGetFriendsSucceeded(friends);
		}
		else {
			onGetFriendsFailed(error);
		}
	}

	//---------------------------------------------------------------------------
	
	private void PostCompletionHandler(string error, object result)
	{
		Dev.Log("FacebookWrapper.PostCompletionHandler: error={0} result={1}", error, result);
		// Success needs both a null error and a result, so a null error with a null result raises
		// onPostFailed(null).
		if (error == null && result != null) {
			// Debug only detailed logging of result object structure
			if (Debug.isDebugBuild) {
				ResultLogger.logObject(result);
			}
			
			onPostSucceeded();
		}
		else {
			onPostFailed(error);
		}
	}
	
	private void PostFCInviteCompletionHandler(string error, object result)
	{
		Dev.Log("FacebookWrapper.PostFCInviteCompletionHandler: error={0} result={1}", error, result);
		if (error == null && result != null) {
			// Debug only detailed logging of result object structure
			if (Debug.isDebugBuild) {
				ResultLogger.logObject(result);
			}
			
		}
		else {
			
		}
	}
	
	private void PostFCNotificationCompletionHandler(string error, object result)
	{
		Dev.Log("FacebookWrapper.PostFCNotificationCompletionHandler: error={0} result={1}", error, result);
		if (error == null && result != null) {
			// Debug only detailed logging of result object structure
			if (Debug.isDebugBuild) {
				ResultLogger.logObject(result);
			}
			
		}
		else {
			
		}
	}
	
	private void getAppTokenCompletionHandler(string token)
	{
		Dev.Log("FacebookWrapper.getAppTokenCompletionHandler: token={0}", token);
		// A null token raises failure with a fixed message, since no error text is passed in.
		if (token != null) {
			onGetAppTokenSucceeded(token);
		}
		else {
			onGetAppTokenFailed("error getting app token");
		}
	}
	
	private void GraphRequestMeCompletionHandler(string error, object result)
	{
		Dev.Log("FacebookWrapper.GraphRequestMeCompletionHandler: error={0} result={1}", error, result);
		// On success the profile is mapped to FacebookUser and only its gender and locale are
		// passed to the analytics PlayerInfo call.
		if (error == null && result != null) {
			// Debug only detailed logging of result object structure
			if (Debug.isDebugBuild) {
				ResultLogger.logObject(result);
			}
			
			Hashtable hashTable = result as Hashtable;
			FacebookUser user = hashTable.toClass<FacebookUser>();

			Dev.Log("user={0}", user);

			string gender = user.gender;
			string locale = user.locale;
			Dev.Log("gender:{0} locale:{1}", gender, locale);
			Game.comp.analytics.PlayerInfo(gender, locale);
		}
		else {
			
		}
	}

	private void GetAppRequestsCompletionHandler(string error, object result)
	{
		Dev.Log("FacebookWrapper.GetAppRequestsCompletionHandler: error={0} result={1}", error, result);
		if (error == null) {
			// Insist that result is present
			Dev.Assert(result);
			
			// Debug only detailed logging of result object structure
			if (Debug.isDebugBuild) {
				ResultLogger.logObject(result);
			}

			// result object will be of type Hashtable
			Dev.Assert(result is Hashtable);
			Hashtable hashTable = result as Hashtable;

			// Passes the raw Hashtable on without mapping it into any class.
			onGetAppRequestsSucceeded(hashTable);
		}
		else {
			onGetAppRequestsFailed(error);
		}
	}

	//---------------------------------------------------------------------------

	public void Post()
	{
		Dev.Log("Facebook.Post '" + m_TextToPost + "'");
		// Each public request cancels whatever is still running on this component, including a
		// session wait or the login profile request, and cancelled work raises no event.
		StopAllCoroutines();	// stop any previous coroutines
		// A null or empty text starts nothing, though earlier coroutines are already stopped.
		if ( ! string.IsNullOrEmpty(m_TextToPost)) {
			Dev.Log("Starting PostCoroutine.");
			StartCoroutine(PostCoroutine());
		}
	}
	
	public void GetMe()
	{
		Dev.Log("Facebook.GetMe");
		StopAllCoroutines();	// stop any previous coroutines
		StartCoroutine(GetMeCoroutine());
	}

	public void GetUser(string id)
	{
		Dev.Log("Facebook.GetUser {0}", id);
		StopAllCoroutines();	// stop any previous coroutines
		StartCoroutine(GetUserCoroutine(id));
	}

	public void GetFriends()
	{
		Dev.Log("Facebook.GetFriends");
		StopAllCoroutines();	// stop any previous coroutines
		StartCoroutine(GetFriendsCoroutine());
	}

	public void PostFCInvite(ulong friendID, string message)
	{
		Dev.Log("Facebook.PostFCInvite");
		StopAllCoroutines();	// stop any previous coroutines
		Dev.Log("Starting PostFCInviteCoroutine.");
		// The numeric id is sent in its decimal text form, so 1234 becomes "1234".
		string id = friendID.ToString();
		StartCoroutine(PostFCInviteCoroutine(id, message));
	}

	public void PostFCNotification(ulong friendID, string message, int challengeNumber)
	{
		Dev.Log("Facebook.PostFCNotification");
		StopAllCoroutines();	// stop any previous coroutines
		Dev.Log("Starting PostFCNotificationCoroutine.");
		string id = friendID.ToString();
		StartCoroutine(PostFCNotificationCoroutine(id, message, challengeNumber));
	}

	public void GetAppRequests()
	{
		Dev.Log("Facebook.GetAppRequests");
		StopAllCoroutines();	// stop any previous coroutines
		StartCoroutine(GetAppRequestsCoroutine());
	}

	public void DeleteAppRequest(string id)
	{
		Dev.Log("Facebook.DeleteAppRequests");
		StopAllCoroutines();	// stop any previous coroutines
		StartCoroutine(DeleteAppRequestCoroutine(id));
	}
}
