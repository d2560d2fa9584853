/*
 * Reuses the Send_Challenge editor with a Challenge Back button, and sending marks the shared
 * challenge data and the selected challenge as NEED_NEW_CHALLENGE.
 */
using UnityEngine;
using System.Collections;

public class Challenge_Back : Send_Challenge
{
	private static Challenge_Back m_ComponentA = null;

	public static Challenge_Back compA {
		get { return m_ComponentA; }
	}

	public override void Start() {
		m_ComponentA = this;
	}

	public override void SetState() {
		// The outgoing challenge_data and, when any challenges exist, the selected challenge's
		// stored data get the same state; with an empty list only the outgoing copy changes.
		data_structures.challenge_data ["state"] = (int)data_structures.states.NEED_NEW_CHALLENGE;
		if(data_structures.allChallenges.Count > 0) {
			Hashtable challenge = (Hashtable)data_structures.allChallenges[data_structures.challenge_selected];
			Hashtable challenge_data = (Hashtable)challenge["challenge_data"];
			challenge_data["state"] = (int)data_structures.states.NEED_NEW_CHALLENGE;
		}
	}

	public override void DrawSendChallengeButton() {
		if(GUI.Button(new Rect(UI_Helper.xPos,UI_Helper.yPos + UI_Helper.height * 4.5f, UI_Helper.button_width,UI_Helper.height), "Challenge Back")){
			// Runs before the id fields are read, and PopulateChallengeDataStructure then calls
			// this class's SetState.
			data_structures.setPlayerandFriendIDs();
			PopulateChallengeDataStructure();
			challenge_formatter.formatUpdateChallengePackage(data_structures.currentChallenge_player_id, data_structures.currentChallenge_friend_id);
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.SendChallengeBack));
		}
	}
}
