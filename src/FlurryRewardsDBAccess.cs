/*
 * Fetches this device's pending rewards from the game server and claims them one at a time. Each
 * request first sets the shared static _requestHandler and then calls PostToURL, which encrypts
 * the JSON package, posts it with an IV and runs that handler as a coroutine on the response. A
 * successful retrieve fills the FlurryRewardsData queue and queues a processRewards broadcast, and
 * each confirmed award adds race permits and queues another.
 */
using System.Security.Cryptography;
using System.Collections;

using UnityEngine;

public class FlurryRewardsDBAccess : MonoBehaviour
{
	public static requestHandler _requestHandler;
	public static string rootURL =  "https://www.game-server.example/api/v1/flurry/";

	public static string retrieveURL =  rootURL + "retrieve";
	public static string awardURL =  rootURL + "award";
	
	/// <summary>
	/// Set in Start, so comp is null until this component's Start has run.
	/// </summary>
	private static FlurryRewardsDBAccess m_Component = null;
	public static FlurryRewardsDBAccess comp
	{
		get
		{
			return m_Component;
		}
	}
	
	public static ArrayList flurryRewards = new ArrayList();

	void Start()
	{
		m_Component= this;
	}

	public void PostGetRewards()
	{
		string devID = FlurryGetDeviceID.comp.getID();

		string package = "{ \"udid\" : \"" + devID + "\" }";
		string URL = retrieveURL;

		// The handler must be assigned before PostToURL, because PostToURL starts whatever
		// _requestHandler holds at that moment.
		_requestHandler = new requestHandler (WaitForRequest_PostGetRewards);	
		PostToURL (URL, package);
	}
	IEnumerator WaitForRequest_PostGetRewards(WWW www)
	{
		yield return www;
		
		// check for errors
		if (www.error == null) {

			if (isSuccessfulExtract (www)) {
				Debug.Log ("WWW we have a reward: " + www.text); 
			}
			else {
				Debug.Log ("WWW we no reward: " + www.text);
			}
		} else {
			Debug.Log ("WWW Error: " + www.error);
		} 
	}
	public void PostAwardReward(string udid, string fguid, int quantity){
		
		string package = "{ \"udid\" : \"" + udid + "\", \"fguid\" : \"" + fguid + "\", \"reward_quantity\" : " + quantity +" }";
		string URL = awardURL;
		// The lambda captures quantity so that the one-argument handler type can still pass it on
		// to the award coroutine.
		_requestHandler = www => WaitForRequest_PostAwardReward (www, quantity);
		PostToURL (URL, package);
	}
	// The permits are granted once the server confirms the award; a reward it did not award stays
	// there and comes back with the next retrieve.
	IEnumerator WaitForRequest_PostAwardReward(WWW www, int quantity)
	{
		yield return www;
		
		// check for errors
		if (www.error == null) {

			if (isSuccessful (www)) {

				PlayerProgress.SetRacePermits (PlayerProgress.GetRacePermits () + quantity);
				BroadcastManager.comp.QueueBroadcast(new FlurryBroadcast(FlurryBroadcast.FlurryRewardsContent.processRewards));
				Debug.Log ("WWW reward awarded " + www.text); 
			}
			else {
				Debug.Log ("WWW we no reward: " + www.text);
			}
		} else {
			Debug.Log ("WWW Error: " + www.error);
		} 
	}

	
	private void PostToURLNoEncryption(string URL, string package){
		WWWForm form = new WWWForm();
		form.AddField("package", package);
		WWW www = new WWW(URL, form);
		StartCoroutine(_requestHandler(www));
	}
	private void PostToURL(string URL, string package){
		WWWForm form = new WWWForm();

		string newIV = Encryptor.GenerateNewIV();
		package = Encryptor.EncryptString(package);

		form.AddField("package", package);
		form.AddField("iv", newIV);
		
		WWW www = new WWW(URL, form);
		StartCoroutine(_requestHandler(www));
	}
	
	bool isSuccessfulNoEncryption(WWW www){
		Debug.Log (www.text);
		return true;
	}
	
	/// <summary>
	/// Works like isSuccessful, but when the success flag is true the rewards are also extracted
	/// before true is returned; a reply that does not parse as JSON gives false.
	/// </summary>
	bool isSuccessfulExtract(WWW www){
		
		string wwwOut = Encryptor.DecryptWWW (www);
		
		Hashtable decodedValues = MiniJsonExtensions.hashtableFromJson(wwwOut);
		
		if (decodedValues == null)
			return false;
		
		if (!(bool)decodedValues["success"])
			return false;
		 
	    extractRewards(wwwOut);

		return true;
	}
	bool isSuccessful(WWW www){
		
		string wwwOut = Encryptor.DecryptWWW (www);
		
		Hashtable decodedValues = MiniJsonExtensions.hashtableFromJson(wwwOut);
		
		if (decodedValues == null)
			return false;
		
		if (!(bool)decodedValues["success"])
			return false;
		
		 return true;
	}

	void extractRewards(string text){
		Hashtable decodedValues = MiniJsonExtensions.hashtableFromJson(text);

		// The server's rewards array replaces the previous list, and the processing queue is
		// cleared, so entries from an earlier retrieve are dropped.
		flurryRewards = (ArrayList) decodedValues["rewards"];
		
		FlurryRewardsData.rewardsToBeProcessed.Clear ();

		for (int i = 0; i < flurryRewards.Count; i++) {
			Hashtable one_reward = flurryRewards [i] as Hashtable;

			FlurryRewardsData.rewardsToBeProcessed.Add(one_reward);

		}
		// An empty list queues no broadcast. With three rewards, one broadcast is queued here and
		// each confirmed award queues another, so if each broadcast leads to one processRewards
		// call, the queue drains after three round trips.
		if (flurryRewards.Count > 0) {


			BroadcastManager.comp.QueueBroadcast (new FlurryBroadcast (FlurryBroadcast.FlurryRewardsContent.processRewards));
		}



	}
	
}
