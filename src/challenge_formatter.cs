/*
 * Builds the JSON request strings for creating, deleting and updating challenges and for nudges,
 * and parses server challenge lists into shared fields on data_structures. A full incoming list
 * goes through a fixed sequence: parse the "challenges" array into allChallenges, reorder it so
 * entries the player can act on come first, clear and then re-mark each friend's active challenge,
 * flag friends listed in TGSSR_friend_ids, sort friends by name, and recount numToPlay. Every
 * method is static and works only through data_structures fields, so the order of these steps
 * matters.
 */
#define LOG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class challenge_formatter : UnityEngine.Object {
    /// <summary>
    /// Stores the id of the friend at index friend_number as challengee_id, which the parameterless
    /// update overload reads later; an index outside CompleteFriendsData throws.
    /// </summary>
    public static void formatCreateChallengePackage(int friend_number) {
        data_structures.challengee_id = data_structures.CompleteFriendsData[friend_number].id;
        // The ids are concatenated without quotes, so they appear as JSON numbers.
        data_structures.challenge_player_id_plus_friend_idJSON = "{ \"player_id\" : " + data_structures.player_id + ", \"friend_id\" : " + data_structures.challengee_id + " }";
    }

    public static void formatCreateChallengePackage(ulong playerid, ulong friendid) {
        data_structures.challenge_player_id_plus_friend_idJSON = "{ \"player_id\" : " + playerid + ", \"friend_id\" : " + friendid + " }";
    }

    public static string formatDeleteChallengePackage(ulong playerid, ulong friendid) {
        // The chained assignment both caches the payload in delete_challengeJSON and returns it.
        return data_structures.delete_challengeJSON = "{ \"player_id\" : " + playerid + ", \"friend_id\" : " + friendid + " }";
    }
    
	/// <summary>
	/// Relies on player_id and challengee_id already being set, for example by
	/// formatCreateChallengePackage(int); is_accepted is always sent as false and in_progress as
	/// true.
	/// </summary>
	public static void formatUpdateChallengePackage(){
		data_structures.challenge_dataJSON = "{ \"player_id\" : " + data_structures.player_id + ", \"friend_id\" : " + data_structures.challengee_id + ", \"challenge_data\" : " + data_structures.challenge_data.toJson() + ", \"is_accepted\" : false, \"in_progress\" : true }";
	}

    public static string formatUpdateChallengePackage(ulong playerid, ulong friendid) {
        return data_structures.challenge_dataJSON = "{ \"player_id\" : " + playerid + ", \"friend_id\" : " + friendid + ", \"challenge_data\" : " + data_structures.challenge_data.toJson() + ", \"is_accepted\" : false, \"in_progress\" : true }";
    }

    /// <summary>
    /// Decrypts the response body, then follows the same steps as the string overload.
    /// </summary>
    public static void formatIncomingChallenges(WWW www) {
        string text = Encryptor.DecryptWWW(www);
        data_structures.allChallenges = (ArrayList) MiniJsonExtensions.hashtableFromJson(text)["challenges"];
        // Reordering must come before marking friends, because the index i stored on each friend
        // is a position in the reordered allChallenges.
        sortIncomingChallenges();
        // Clearing first makes friends absent from the new list lose their active flag.
        ClearAllFriendDataActiveChallenges();
        for (int i = 0; i < data_structures.allChallenges.Count; i++){
            Hashtable nextChallenge = (Hashtable)data_structures.allChallenges[i];
            Hashtable nextData = (Hashtable)nextChallenge["challenge_data"];

            ulong player_id = Convert.ToUInt64(nextChallenge["player_id"]);
            ulong friend_id = Convert.ToUInt64(nextChallenge["friend_id"]);
            // Picks the other party in the entry. With player_id 5, an entry of player 5 and
            // friend 8 marks friend 8, and an entry of player 8 and friend 5 also marks friend 8.
            ulong friendIdToCheck = player_id;
            if (player_id == data_structures.player_id) { friendIdToCheck = friend_id; }
            // Only the first friend with a matching id is updated; an id with no matching friend
            // changes nothing.
            SetFriendDataActiveChallenge(friendIdToCheck, Convert.ToInt32(nextData["state"]), i, Convert.ToInt32(nextData["nudge"]));
        }

        for (int i = 0; i < data_structures.TGSSR_friend_ids.Count; i++) {
            ulong TGSSR_id = Convert.ToUInt64(data_structures.TGSSR_friend_ids[i]);
            SetFriendDataWeHaveZalneRen(TGSSR_id);
        }

        // Sorting friends by name after marking keeps challengeNumber valid, since it indexes
        // allChallenges rather than the friend list.
        List<data_structures.UnifiedFriendsData> MyFriendsData = data_structures.CompleteFriendsData.OrderBy(x => x.name).ToList();
        data_structures.CompleteFriendsData = MyFriendsData;
        data_structures.setChallengeNumberFromPlayerandFriendIDs();

        // Overwrites the numToPlay that sortIncomingChallenges computed, so the final count comes
        // from CountNumToPlay's rules.
        CountNumToPlay();

    }

    public static void formatIncomingChallenges(string text) {
        data_structures.allChallenges = (ArrayList)MiniJsonExtensions.hashtableFromJson(text)["challenges"];
        sortIncomingChallenges();
        ClearAllFriendDataActiveChallenges();
        for (int i = 0; i < data_structures.allChallenges.Count; i++){
            Hashtable nextChallenge = (Hashtable)data_structures.allChallenges[i];
            Hashtable nextData = (Hashtable)nextChallenge["challenge_data"];

            ulong player_id = Convert.ToUInt64(nextChallenge["player_id"]);
            ulong friend_id = Convert.ToUInt64(nextChallenge["friend_id"]);
            ulong friendIdToCheck = player_id;
            if (player_id == data_structures.player_id) { friendIdToCheck = friend_id; }
            SetFriendDataActiveChallenge(friendIdToCheck, Convert.ToInt32(nextData["state"]), i, Convert.ToInt32(nextData["nudge"]));
        }

        for (int i = 0; i < data_structures.TGSSR_friend_ids.Count; i++) {
            ulong TGSSR_id = Convert.ToUInt64(data_structures.TGSSR_friend_ids[i]);
            SetFriendDataWeHaveZalneRen(TGSSR_id);
        }

        List<data_structures.UnifiedFriendsData> MyFriendsData = data_structures.CompleteFriendsData.OrderBy(x => x.name).ToList();
        data_structures.CompleteFriendsData = MyFriendsData;
        data_structures.setChallengeNumberFromPlayerandFriendIDs();

        CountNumToPlay();

    }

    /// <summary>
    /// Only parses and counts; the list is not reordered and friend data is left untouched.
    /// </summary>
    public static void formatIncomingChallengesForNew(WWW www) {
        string text = Encryptor.DecryptWWW(www);
        data_structures.allChallenges = (ArrayList) MiniJsonExtensions.hashtableFromJson(text)["challenges"];
        CountNumToPlay();
    }

    public static void formatIncomingChallengesForNew(string text) {
        data_structures.allChallenges = (ArrayList)MiniJsonExtensions.hashtableFromJson(text)["challenges"];
        CountNumToPlay();
    }

    /// <summary>
    /// Counts entries in state 9 when the player is the challenger and in state 4 otherwise. For
    /// own state 9, other's state 4 and own state 2, numToPlay ends as 2.
    /// </summary>
    static void CountNumToPlay() {
        int sortedTo = 0;

        for (int i = 0; i < data_structures.allChallenges.Count; i++) {
            Hashtable nextChallenge = (Hashtable)data_structures.allChallenges[i];
            Hashtable nextData = (Hashtable)nextChallenge["challenge_data"];

            ulong player_id = Convert.ToUInt64(nextChallenge["player_id"]);

            if (player_id == data_structures.player_id) {
                if (Convert.ToInt32(nextData["state"]) == 9) { sortedTo++; }
            } else {
                if (Convert.ToInt32(nextData["state"]) == 4) { sortedTo++; }
            }
        }
        data_structures.numToPlay = sortedTo;
    }

    /// <summary>
    /// A response without random_challenger_id yields 0, because Convert.ToUInt64 of null returns
    /// 0.
    /// </summary>
    public static void formatRandomChallenge(WWW www) {
        string text = Encryptor.DecryptWWW(www);
        Hashtable randomChallenge = MiniJsonExtensions.hashtableFromJson(text);
        data_structures.random_challengerid = Convert.ToUInt64(randomChallenge["random_challenger_id"]);
    }

    static void ClearAllFriendDataActiveChallenges() {
        foreach(data_structures.UnifiedFriendsData friend in data_structures.CompleteFriendsData) {
            friend.activeChallenge = false;
        }
    }

    static void SetFriendDataActiveChallenge(ulong id, int state, int challengeNumber, int nudgeStatus) {
        foreach (data_structures.UnifiedFriendsData friend in data_structures.CompleteFriendsData) {
            if (friend.id == id) {
                friend.activeChallenge = true;
                friend.status = state;
                friend.challengeNumber = challengeNumber;
                friend.nudgeStatus = nudgeStatus;
                break;
            }
        }
    }

    static void SetFriendDataWeHaveZalneRen(ulong id) {
        foreach (data_structures.UnifiedFriendsData friend in data_structures.CompleteFriendsData) {
            if (friend.id == id) {
                friend.weHaveZalneRen = true;
                break;
            }
        }
    }

    public static void formatFacebookNudge(ulong to_id) {
        // The template text is fixed; only the two ids vary.
        data_structures.nudge_dataJSON = "{\"from_id\" : " + data_structures.player_id + ",\"to_id\" : " + to_id + ",\"template\" : \"This is a test\" }";
    }
    /// <summary>
    /// Wraps each challenge with play and nudge flags, orders the wrappers so playable ones come
    /// first, then writes the entries back into allChallenges in that order.
    /// </summary>
    static void sortIncomingChallenges() {

        Debug.Log("begin sort");

        // Cleared so the wrappers from an earlier call are not mixed into this one.
        data_structures.sortableChallengeData.Clear();
        data_structures.numToPlay = 0;

        for (int i = 0; i < data_structures.allChallenges.Count; i++)
        {
            Hashtable nextChallenge = (Hashtable)data_structures.allChallenges[i];
            Hashtable nextData = (Hashtable)nextChallenge["challenge_data"];
            ulong player_id = Convert.ToUInt64(nextChallenge["player_id"]);

            data_structures.SortableChallengeData nextSortableChallengeData  = new data_structures.SortableChallengeData();
            nextSortableChallengeData.allChallengeData = nextChallenge;
            nextSortableChallengeData.play = false;
            nextSortableChallengeData.nudge = false;

            // When the player is the challenger, states 9 and 2 count as playable, as does state 0
            // with no wins and no losses; state 4 with nudge 0 marks a nudge.
            if (player_id == data_structures.player_id) {
                if (Convert.ToInt32(nextData["state"]) == 9) { data_structures.numToPlay++; nextSortableChallengeData.play = true; }
                if (Convert.ToInt32(nextData["state"]) == 2) { data_structures.numToPlay++; nextSortableChallengeData.play = true; }
                Dev.Log("STATE="+Convert.ToInt32(nextData["state"])+"chall="+i);
                // Each condition needs a different state value, so an entry is counted at most
                // once.
                if (Convert.ToInt32(nextData["state"]) == 0 && Convert.ToInt32(nextData["wins"]) == 0 && Convert.ToInt32(nextData["losses"]) == 0 ) { data_structures.numToPlay++; nextSortableChallengeData.play = true; }

                if (Convert.ToInt32(nextData["state"]) == 4 && Convert.ToInt32(nextData["nudge"])==0) { nextSortableChallengeData.nudge = true; }
            } else {
                // When the player was challenged, states 4 and 7 are playable, and state 9 with
                // nudge 0 marks a nudge.
                if (Convert.ToInt32(nextData["state"]) == 4) { data_structures.numToPlay++; nextSortableChallengeData.play = true; }
                if (Convert.ToInt32(nextData["state"]) == 7) { data_structures.numToPlay++; nextSortableChallengeData.play = true; }
                if (Convert.ToInt32(nextData["state"]) == 9 && Convert.ToInt32(nextData["nudge"])==0) { nextSortableChallengeData.nudge = true; }
            }
            data_structures.sortableChallengeData.Add(nextSortableChallengeData);
        }
        Debug.Log("sort by play");

        // Keys on !play because false sorts before true, and OrderBy is stable: [A not playable, B
        // playable, C not playable] becomes [B, A, C].
        List<data_structures.SortableChallengeData> newList = data_structures.sortableChallengeData.OrderBy(x => !x.play).ToList();
        data_structures.sortableChallengeData = newList;

        Debug.Log("copy back");

        // One wrapper was added per entry, so both lists have the same length and the copy-back is
        // index for index.
        for (int i = 0; i < data_structures.allChallenges.Count; i++)
        {
            data_structures.allChallenges[i] = data_structures.sortableChallengeData[i].allChallengeData;
        }

        Debug.Log("sort done");
    }
	
}
