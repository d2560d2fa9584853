/*
 * Turns decrypted challenge-list replies into data_structures.allChallenges and then moves the
 * matching page on.
 */
using System.Collections;
using UnityEngine;
using MovementEffects;

public class challenge_formatter {
	static public void formatRandomChallenge(WWW w) {
		// DecryptWWW also replaces the shared Encryptor IV with the reply's "iv", and the next
		// decryption on that object uses it.
		string text = Encryptor.DecryptWWW(w);
	}
	
	static public void formatIncomingChallenges(string they_text) {
		// Text without "success" changes nothing and leaves the old list in place.
		if(they_text.Contains("success")) {
			Hashtable full_hash = MiniJsonExtensions.hashtableFromJson(they_text);
			if((bool)full_hash["success"] == true)
			{
				ArrayList challenges_array_of_hash = new ArrayList((ArrayList)full_hash["challenges"]);
				data_structures.allChallenges = challenges_array_of_hash;
			}
			else {
				data_structures.allChallenges.Clear();
				// Only this variant resets the pending counters when success is false.
				data_structures.pendingChallenges = 0;
				data_structures.pendingChallengeBacks = 0;
			}
			//force kick
			Facebook_FC.comp.getFacebookPictures();
		}
	}

	static public void formatIncomingChallengesForNew(string they_text) {
		if(they_text.Contains("success")) {
			Hashtable full_hash = MiniJsonExtensions.hashtableFromJson(they_text);
			if((bool)full_hash["success"] == true)
			{
				ArrayList challenges_array_of_hash = new ArrayList((ArrayList)full_hash["challenges"]);
				data_structures.allChallenges = challenges_array_of_hash;
			} else {
				data_structures.allChallenges.Clear();
			}
			//force kick
			NewChallengeMenuPage.GotoStuntState = true;
		}
	}
}
