/*
 * Connects Facebook wrapper events to the shared data_structures and the broadcast queue,
 * subscribing in OnEnable and unsubscribing the same handlers in OnDisable. A profile result
 * stores the player's id and name, then queues either a challenge fetch or a friends fetch. A
 * friends result rebuilds the friend records and a JSON payload, then queues a database check.
 * Failures queue a generic error, a completed request dialog queues a nudge update, and incoming
 * app requests are deleted one by one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Facebook_FC_EventListener : MonoBehaviour {

    void OnEnable() {
        FacebookWrapper.onLoginSucceeded    += LoginSucceeded;
        FacebookWrapper.onGetMeSucceeded    += GetMeSucceeded;
        FacebookWrapper.onGetMeFailed       += GetMeFailed;
        FacebookWrapper.onGetFriendsSucceeded    += GetFriendsSucceeded;
        FacebookWrapper.onGetFriendsFailed       += GetFriendsFailed;
        FacebookManager.dialogCompletedWithUrlEvent  += RequestDialogCompletedWithUrl;
        FacebookWrapper.onGetAppRequestsSucceeded += ProcessRequests;
    }


    /// <summary>
    /// Removes exactly the seven handlers added in OnEnable, so a disabled listener gets none of
    /// these events.
    /// </summary>
    void OnDisable() {
        FacebookWrapper.onLoginSucceeded    -= LoginSucceeded;
        FacebookWrapper.onGetMeSucceeded    -= GetMeSucceeded;
        FacebookWrapper.onGetMeFailed       -= GetMeFailed;
        FacebookWrapper.onGetFriendsSucceeded    -= GetFriendsSucceeded;
        FacebookWrapper.onGetFriendsFailed       -= GetFriendsFailed;
        FacebookManager.dialogCompletedWithUrlEvent  -= RequestDialogCompletedWithUrl;
        FacebookWrapper.onGetAppRequestsSucceeded -= ProcessRequests;
    }

    void GetMeSucceeded(FacebookUser user) {
        Debug.Log("Successfully logged in to Facebook");

        data_structures.player_id = Convert.ToUInt64(user.id);
        // Built by hand, so a player_id of 42 gives {"player_id" : 42}.
        data_structures.player_idJSON = "{\"player_id\" : " + data_structures.player_id + "}";
        data_structures.first_name = user.firstName;
        data_structures.last_name = user.lastName;

        // bootCheck is cleared after this branch, so only a result that arrives while it is true
        // queues GetNewChallenges; while it stays false, later results queue the friends fetch.
        if(data_structures.bootCheck) {
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.GetNewChallenges));
	    }
	    else {
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.GetPlayersFriendsFromFacebook));
	    }
	    data_structures.bootCheck = false;

        
    }

    void GetMeFailed(string error) {
        Debug.Log(error);
        BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.GenericError));
		// Cleared on failure too, so a later success takes the friends path.
		data_structures.bootCheck = false;

    }

    void GetFriendsSucceeded(List<FacebookFriend> list) {
        Dev.Log("FriendChallengesMenuPage.GetFriendsSucceeded: count={0}", list.Count);

        // The friend records and the payload are cleared so each call rebuilds them from the
        // current list.
        data_structures.CompleteFriendsData.Clear();
        data_structures.friends_names.Clear();
        data_structures.friend_ids.Clear();
        data_structures.friends_list.Clear();

        foreach (var friend in list) {
            Dev.Log("{0}", friend);
                
            // friends_names keeps the string id as its key, while friend_ids and the unified
            // records hold the UInt64 form.
            data_structures.friends_names.Add(friend.id, friend.name);
            UInt64 id = Convert.ToUInt64(friend.id);
            data_structures.friend_ids.Add(id);
			data_structures.UnifiedFriendsData data = new data_structures.UnifiedFriendsData();
			data.activeChallenge = false;
			data.name = friend.name;
			data.id = id;
			data_structures.CompleteFriendsData.Add(data);
        }

        data_structures.friends_list.Add("player_id",data_structures.player_id);
	    data_structures.friends_list.Add("version_number",10);
	    data_structures.friends_list.Add("friend_ids",data_structures.friend_ids);
	    data_structures.friends_list.Add("first_name",data_structures.first_name);
	    data_structures.friends_list.Add("last_name",data_structures.last_name);
	    // The payload always reports android as the platform and the device's unique identifier as
	    // the token.
	    data_structures.friends_list.Add("device_platform","android");
	    data_structures.friends_list.Add("urban_airship_device_token",SystemInfo.deviceUniqueIdentifier);
	    // The encoded payload is stored before DoesPlayerExistOnDB is queued.
	    data_structures.player_id_plus_friendsListJSON = MiniJSON.jsonEncode(data_structures.friends_list);
	    BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.DoesPlayerExistOnDB));
    }

    void GetFriendsFailed(string error) {
        Debug.Log(error);
        BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.GenericError));
    }

    void LoginSucceeded() {
    }

    void RequestDialogCompletedWithUrl(string url) {
        Debug.Log("facebookDialogCompletedWithUrl: " + url);

        if (url.Contains("request")) {
            // The nudged challenge becomes the selected one before setNudgeCurrentChallenge runs
            // and the status update is queued.
            data_structures.challenge_selected = data_structures.nudgechallengenumber;
			data_structures.setNudgeCurrentChallenge();
            BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.UpdateNudgeStatus));
        }
    }

	void ProcessRequests(Hashtable requests)
	{
		ArrayList requestData = requests["data"] as ArrayList;
		for( int requestCount = 0; requestCount < requestData.Count; requestCount++ )
		{
			Hashtable eachRequest = requestData[requestCount] as Hashtable;
			string requestId = eachRequest["id"] as string;
			// Each request is deleted by its id as it is read.
			FacebookWrapper.instance.DeleteAppRequest( requestId );
			Debug.Log(requestId);
		}	
		
	}

}
