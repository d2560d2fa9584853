/*
 * Sends the friend-challenge requests to the challenge server and turns each reply into the next
 * UIBroadcast. Each Post method stores its reply handler in _requestHandler and calls PostToURL,
 * which encrypts the JSON package with a fresh AES IV, posts both as form fields and starts that
 * handler as a coroutine. Most handlers decrypt the reply to check "success" and queue either the
 * next step or GenericError. Challenge-list replies are instead handed through static fields to
 * Update, which decrypts them on an EncryptorThreadJob and formats them on the main thread
 * according to challengeFormatType.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using P31RestKit;
using MovementEffects;

public class database_access : MonoBehaviour {
	private static database_access m_Component = null;
	
	public static string     rootURL = "https://www.challenge-server.example/api/v1/";
	/// <summary>
	/// Built from rootURL when the class is first used, so changing rootURL later does not change
	/// these.
	/// </summary>
	public static string     createURL = rootURL+"player/create";
	public static string     updateURL = rootURL+"player/update";
	public static string     getFriendsURL = rootURL+"player/friends";
	public static string     challengeCreateURL = rootURL+"challenge/create";
	public static string     challengeUpdateURL = rootURL+"challenge/update";
	public static string     getChallengesURL = rootURL+"player/challenges";
	public static string     challengeDeleteURL = rootURL+"challenge/delete";
	public static string     challengeRandomURL = rootURL+"challenge/random";
	public static string     challengeNudgeURL = rootURL+"challenge/push";
	/// <summary>
	/// Shared by every request. PostToURL passes it to StartCoroutine at once, so setting it again
	/// for the next request does not change a coroutine already running.
	/// </summary>
	public static requestHandler _requestHandler;
		
	public static database_access comp {
		get { return m_Component; }
	}
	
	public enum challengeFormattingTypes {
		newChallenges,
		incomingChallenges,
		refreshChallenges
	}
	
	EncryptorThreadJob decryptJob;
	IBroadcast postDecryptBroadcast;
	/// <summary>
	/// Static so the reply coroutines can hand work to Update. decryptJobText holds the raw reply,
	/// kickDecryptJob asks for a new job and challengeFormatType picks the formatter, and each new
	/// list reply overwrites all three.
	/// </summary>
	static string decryptJobText;
	static bool kickDecryptJob = false;
	static int challengeFormatType = 0;
	
	void Start () {
		m_Component = this;
		// Sets up the shared AES object that PostToURL and every decryption use, so a post made
		// before this Start would find Encryptor.aes128 unset.
		Encryptor.Init();
		kickDecryptJob = false;
		postDecryptBroadcast = null;
	}
	
	void Update() {
		if(kickDecryptJob) {
			// A job still running for an earlier reply is aborted and replaced, so only the newest
			// challenge list gets formatted.
			if(decryptJob!=null)
			{
				decryptJob.Abort();
				decryptJob = null;
			}
			
			decryptJob = new EncryptorThreadJob();
			decryptJob.dataIn = decryptJobText;
			decryptJob.Start();
			
			kickDecryptJob = false;
		}
		
		// The job's Update returning true is taken as done. dataOut is then read and formatted
		// here on the main thread, and the job is dropped so this branch runs only once per job.
		if(decryptJob != null && decryptJob.Update()) {
			Debug.Log("data in " + decryptJob.dataIn);
			Debug.Log("data out " + decryptJob.dataOut);
			switch (challengeFormatType) {
				case (int)challengeFormattingTypes.newChallenges:
					FormatNewChallenges(decryptJob.dataOut);
					break;
				case (int)challengeFormattingTypes.incomingChallenges:
					FormatIncomingChallenges(decryptJob.dataOut);
					break;
				case (int)challengeFormattingTypes.refreshChallenges:
					FormatRefreshChallenges(decryptJob.dataOut);
					break;
			}
			
			if(postDecryptBroadcast != null) {
				BroadcastManager.comp.QueueBroadcast(postDecryptBroadcast);
				postDecryptBroadcast = null;
			}
			
			decryptJob=null;
		}
	}
	
	/////////////////////// does player exist? /////////////////////

	public void PostDoesPlayerExist(string package) {
		_requestHandler = WaitForRequest_PostDoesPlayerExist;
		// Uses the friends endpoint, so a success reply counts as the player existing.
		PostToURL(getFriendsURL, package);
	}
	
	IEnumerator WaitForRequest_PostDoesPlayerExist(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www))
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.UpdatePlayer) );
			else
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.CreatePlayer) );
		} else {
			// A transport error only logs, here and in the other handlers. No broadcast is queued,
			// so the chain of steps stops.
			Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	/////////////////////// player create /////////////////////

	public void PostPlayerCreate(string package) {
		_requestHandler = WaitForRequest_PostPlayerCreate;
		PostToURL(createURL, package);
	}
	
	IEnumerator WaitForRequest_PostPlayerCreate(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www)) {
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GetFriends) );
			} else {
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	/////////////////////// player update /////////////////////

	public void PostPlayerUpdate(string package) {
		_requestHandler = WaitForRequest_PostPlayerUpdate;
		PostToURL(updateURL, package);
	}
	
	IEnumerator WaitForRequest_PostPlayerUpdate(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www))
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GetFriends) );
			else {
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}

	public void PostGetFriends(string package) {
		_requestHandler = WaitForRequest_PostGetFriends;
		PostToURL(getFriendsURL, package);
	}
	
	IEnumerator WaitForRequest_PostGetFriends(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www)) {
				// getFriendsListFromJson decrypts the reply a second time, after isSuccessful
				// already has, and reads its friend_ids array.
				data_structures.TGSSR_friend_ids = getFriendsListFromJson(www);
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GetChallenges) );
			} else
			{
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	/////////////////////// all challenges /////////////////////
	
	public void PostGetChallenges(string package) {
		_requestHandler = WaitForRequest_PostGetChallenges;
		PostToURL(getChallengesURL, package);
	}
 
	IEnumerator WaitForRequest_PostGetChallenges(WWW www) {
		yield return www;
		
		// The raw reply goes to the worker job without a call to isSuccessful, and success is read
		// after decryption in FormatIncomingChallenges. The job decodes the whole text as Base64
		// and decrypts it with Encryptor.aes128's current IV. That is the IV PostToURL generated
		// for this request, unless a DecryptWWW call has set another since.
		decryptJobText = www.text;
		kickDecryptJob = true;
		challengeFormatType = (int)challengeFormattingTypes.incomingChallenges;
	 }
	
	public void FormatIncomingChallenges(string text) {
		if(isSuccessful(text)) {
			challenge_formatter.formatIncomingChallenges(text);
			BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GetProfilePics) );
		} else {
			Generic_Error.error_text = text;
			BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
		}
	}
	
	/////////////////////// all new challenges /////////////////////
	
	public void PostGetNewChallenges(string package) {
		_requestHandler = WaitForRequest_PostGetNewChallenges;
		PostToURL(getChallengesURL, package);
	}
 
	IEnumerator WaitForRequest_PostGetNewChallenges(WWW www) {
		yield return www;
		
		decryptJobText = www.text;
		kickDecryptJob = true;
		challengeFormatType = (int)challengeFormattingTypes.newChallenges;
	 }
	
	void FormatNewChallenges(string text) {
		if(isSuccessful(text))
			challenge_formatter.formatIncomingChallengesForNew(text);
		else {
			// Sets a fixed message rather than the reply text, unlike the other formatters.
			Generic_Error.error_text = "FormatNewChallenges problem";
			BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
		}
	}

	/////////////////////// Post Pending Delete a challenge /////////////////////
	
	public void PostPendingDeleteAChallenge(string package) {
		_requestHandler = WaitForRequest_PostPendingDeleteAChallenge;
		PostToURL(challengeUpdateURL, package);
	}
	
	IEnumerator WaitForRequest_PostPendingDeleteAChallenge(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www)) {
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.ChallengeSetToPendingDelete) );
			} else {
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	/////////////////////// Post Delete a challenge /////////////////////
	
	public void PostDeleteAChallenge(string package) {
		_requestHandler = WaitForRequest_PostDeleteAChallenge;
		PostToURL(challengeDeleteURL, package);
	}
	
	IEnumerator WaitForRequest_PostDeleteAChallenge(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www)) {
				//always get new challenges after a successful delete
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.ChallengeDeleted) );				
			} else {
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	/////////////////////// Facebook Notification (PUSH API) /////////////////////
	
	public void PostFaceBookNotification(string package) {
		_requestHandler = WaitForRequest_PostFaceBookNotification;
		PostToURL(challengeNudgeURL, package);
	}
	
	IEnumerator WaitForRequest_PostFaceBookNotification(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www)) {
				// On success the nudged challenge becomes the selected one, and no broadcast
				// follows.
				data_structures.challenge_selected = data_structures.nudgechallengenumber;
				data_structures.setNudgeCurrentChallenge();
			} else {
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}	
		
	/////////////////////// Challenge a Random Player /////////////////////

	public void PostRandomChallenge(string package) {
		_requestHandler = WaitForRequest_PostRandomChallenge;
		PostToURL(challengeRandomURL, package);
	}
	
	IEnumerator WaitForRequest_PostRandomChallenge(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www)) {
				// Queues RandomChallengeGetName, then decrypts the reply again through
				// formatRandomChallenge and starts the picture fetch for
				// data_structures.random_challengerid as it stands at this point.
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.RandomChallengeGetName) );
				challenge_formatter.formatRandomChallenge(www);
				Facebook_FC.comp.getFacebookPictureNS(data_structures.random_challengerid);
			} else {
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	///////////////////////Refresh Challenges /////////////////////
	
	public void PostRefreshChallenges(string package) {
		_requestHandler = WaitForRequest_PostRefreshChallenges;
		PostToURL(getChallengesURL, package);
	}
 
	IEnumerator WaitForRequest_PostRefreshChallenges(WWW www) {
		yield return www;
		
		decryptJobText = www.text;
		kickDecryptJob = true;
		challengeFormatType = (int)challengeFormattingTypes.refreshChallenges;
	 }
	
	public void FormatRefreshChallenges(string text) {
		if(isSuccessful(text)) {
			challenge_formatter.formatIncomingChallenges(text);
			// Success here leads to ShowChallenges, which redraws the list once the page is ready,
			// instead of GetProfilePics.
			BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.ShowChallenges) );
		} else {
			Generic_Error.error_text = text;
			BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
		}
	}
	
	
	/////////////////////// create a challenge /////////////////////

	public void PostCreateAChallenge(string package) {
		_requestHandler = WaitForRequest_PostCreateAChallenge;
		PostToURL(challengeCreateURL, package);
	}
	
	IEnumerator WaitForRequest_PostCreateAChallenge(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www))
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.ChallengeCreated) );
			else if(isInActive(www))
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.ChallengeCreated) );
			else {
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}

	/////////////////////// update a challenge /////////////////////

	public void PostUpdateAChallenge(string package) {
		_requestHandler = WaitForRequest_PostUpdateAChallenge;
		PostToURL(challengeUpdateURL, package);
	}
	
	IEnumerator WaitForRequest_PostUpdateAChallenge(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www))
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.ChallengeUpdated) );
			else {
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	/////////////////////// fail & beat a challenge /////////////////////
	
	public void PostFailAChallenge(string package) {
		// Fail and beat share one handler, so both end in RefreshChallengeList on success.
		_requestHandler = WaitForRequest_PostbeatAChallenge;
		PostToURL(challengeUpdateURL, package);
	}
	
	public void PostBeatAChallenge(string package) {
		_requestHandler = WaitForRequest_PostbeatAChallenge;
		PostToURL(challengeUpdateURL, package);
	}
	
	IEnumerator WaitForRequest_PostbeatAChallenge(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www))
				//refresh the challenges
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.RefreshChallengeList) );
			else {
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	/////////////////////// challenge back /////////////////////

	public void PostChallengeBack(string package) {
		_requestHandler = WaitForRequest_PostChallengeBack;
		PostToURL(challengeUpdateURL, package);
	}
	
	IEnumerator WaitForRequest_PostChallengeBack(WWW www) {
		yield return www;
		if (www.error == null) {
			if(isSuccessful(www)) {
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.ChallengeUpdated) );
			} else
			{
				Generic_Error.error_text = www.text;
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.GenericError));
			}
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	/////////////////////// functions /////////////////////
	

	
	void PostToURL(string URL, string package) {
		WWWForm form = new WWWForm();
		// The IV is generated before encrypting because GenerateIV replaces Encryptor.aes128.IV,
		// which the encryptor in EncryptString then uses. The server receives that IV next to the
		// package.
		string IV = Encryptor.GenerateNewIV();
		package = Encryptor.EncryptString(package);
		form.AddField("package",package);
		form.AddField("iv", IV);
		var w = new WWW(URL, form);
		StartCoroutine(_requestHandler(w));
	}
	
	ArrayList getFriendsListFromJson(WWW www) {
		// DecryptWWW sets the shared IV from the reply's "iv" field before decrypting, so it
		// changes state that later decryptions read.
		string text = Encryptor.DecryptWWW(www);
		Hashtable request_hash = MiniJsonExtensions.hashtableFromJson(text);
		return (ArrayList)request_hash["friend_ids"];
	}
	
	bool isSuccessful(WWW www) {
		string text = Encryptor.DecryptWWW(www);
		Hashtable info = MiniJsonExtensions.hashtableFromJson(text);
		// Text that does not parse to a table counts as failure. A table without "success" makes
		// the unboxing cast throw.
		if(info == null)
			return false;
		return (bool)info["success"];
	}
	
	/// <summary>
	/// Same check for text that is already decrypted, as the thread-job formatters pass it.
	/// </summary>
	bool isSuccessful(string text) {
		Hashtable info = MiniJsonExtensions.hashtableFromJson(text);
		if(info == null)
			return false;
		return (bool)info["success"];
	}
	
	bool isInActive(WWW www) {
		Hashtable info = MiniJsonExtensions.hashtableFromJson(www.text);
		// string.Compare orders a missing (null) error_type before any string, so such a reply is
		// not counted as inactive.
		if(string.Compare((string)info["error_type"], "InActiveChallenge") == 0)
			return true;
		return false;
	}
}
