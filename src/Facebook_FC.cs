/*
 * Fetches Facebook profile pictures and names through the public Graph API and stores them in
 * data_structures. Challenger pictures start downloading at once. Friend and player pictures go
 * through getFacebookPicture, which takes turns on the m_gettingPicture flag. Name lookups cache
 * into friends_names and then queue a broadcast that moves the challenge flow on, while a failed
 * request only logs.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;

public class Facebook_FC : MonoBehaviour {
	/////////////////////// Global Variables Only Valid For This Class ///////////////////////
	
	private static Facebook_FC m_Component = null;
	public static Texture pictureTexture;
	private bool m_gettingPicture = false;
	
	/////////////////////// External Accessor for this class ///////////////////////

	public static Facebook_FC comp {
		get { return m_Component; }
	}
	
	void Start () {
		m_Component = this; // Create Component Accessor
	}
	
	/////////////////////// get pictures from facebook /////////////////////
	
	public void getFacebookPictures() {
		//get all challenger profile pictures
		for (int i = 0; i < data_structures.allChallenges.Count; i++) {
			Hashtable obj = (Hashtable)data_structures.allChallenges[i];
			ulong player_id = System.Convert.ToUInt64(obj["player_id"]);
			ulong friend_id = System.Convert.ToUInt64(obj["friend_id"]);
			// Each challenge row names both sides and the picture wanted is the other side's, so
			// friend_id is used when the local player is the row's player_id.
			ulong profile_pic_id = player_id;
			if(player_id == data_structures.player_id)
				profile_pic_id = friend_id;
			getFacebookPictureNS(profile_pic_id);
		}
		
		//get all friend pictures
		int count = data_structures.CompleteFriendsData.Count;
		// Cleared before the friend loop so that a flag left set by an earlier round cannot hold
		// back the first friend download.
		m_gettingPicture = false;
		for (int i = 0; i < count; i++) {
			ulong id = data_structures.CompleteFriendsData[i].id;
			StartCoroutine(getFacebookPicture(id));
		}
		
	StartCoroutine(getFacebookPicture(data_structures.player_id));

		// Queued straight after the downloads start, so the page is redrawn before most pictures
		// have arrived.
		BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.ChallengeAFriend) );
	}

	static bool doWeHaveThisChallengerAsAFriend(ulong id) {
		foreach (data_structures.UnifiedFriendsData obj in data_structures.CompleteFriendsData) {
			if(obj.id == id)
				return true;
		}
		return false;
	}
	
	public void getFacebookPictureNS(ulong pid) {
		if(data_structures.retrieveFacebookPicture(pid) != null)
			return;
		string id = pid.ToString();
		string URL = "https://graph.facebook.com/" + id + "/picture";
		var w = new WWW(URL);
		StartCoroutine(WaitForPicture(w, pid));
	}
	
	IEnumerator getFacebookPicture(ulong pid) {
		if(data_structures.retrieveFacebookPicture(pid) != null)
			yield break;
		while(m_gettingPicture)
			yield return new WaitForSeconds(0.05f);
		
		string id = pid.ToString();
		string URL = "https://graph.facebook.com/" + id + "/picture";
		var w = new WWW(URL);
		StartCoroutine(WaitForPicture(w, pid));
		// Set after WaitForPicture starts. StartCoroutine runs that coroutine up to its first
		// yield, so the next waiting coroutine to check sees true and keeps waiting until
		// WaitForPicture clears the flag. WaitForPicture started by getFacebookPictureNS also
		// clears it.
		m_gettingPicture = true;
	}
	
	IEnumerator WaitForPicture(WWW www, ulong pid) {
		yield return www;
		if (www.error == null) {
			Debug.Log(www.text);
			data_structures.addFacebookPicture(www.texture, pid);
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
		m_gettingPicture = false;
	}
	
	public void GetRandomChallengerName(ulong pid) {
		string id = pid.ToString();
		if(data_structures.friends_names.Contains(pid.ToString())) {
			BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.RandomChallengeCreated) );
			return;
		}
		string URL = "https://graph.facebook.com/" + id;
		var w = new WWW(URL);
		StartCoroutine(WaitForChallengerName(w, pid));
	}
	
	IEnumerator WaitForChallengerName(WWW www, ulong pid) {
		yield return www;
		if (www.error == null) {
			Debug.Log(www.text);
			Hashtable data_hash = MiniJsonExtensions.hashtableFromJson(www.text);
			// Checked again because Hashtable.Add throws on a duplicate key, and another lookup
			// for the same id may have stored the name while this one waited.
			if(!data_structures.friends_names.Contains(pid.ToString()))
				data_structures.friends_names.Add(pid.ToString(), data_hash["name"]);
			BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.RandomChallengeCreated) );
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}
	
	public void GetRandomChallengerNamePostCreate(string pid) {
		if(data_structures.friends_names.Contains(pid)) {
			return;
		}
		string URL = "https://graph.facebook.com/" + pid;
		var w = new WWW(URL);
		StartCoroutine(WaitForChallengerNamePostCreate(w, pid));
	}
	
	IEnumerator WaitForChallengerNamePostCreate(WWW www, string pid) {
		yield return www;
		if (www.error == null) {
			Debug.Log(www.text);
			Hashtable data_hash = MiniJsonExtensions.hashtableFromJson(www.text);
			if(!data_structures.friends_names.Contains(pid))
				data_structures.friends_names.Add(pid, data_hash["name"]);
			BroadcastManager.comp.QueueBroadcast( new UIBroadcast(UIBroadcast.Content.ChallengeAFriend) );
		} else {
			Debug.Log("WWW Error: "+ www.error);
		}
	}
}
