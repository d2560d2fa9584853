/*
 * Reuses the Send_Challenge editor with a Challenge Again button that sends an updated challenge
 * and marks it CHALLENGE.
 */
using UnityEngine;
using System.Collections;

public class Challenge_Again : Send_Challenge
{

	private static Challenge_Again m_ComponentA = null;

	public static Challenge_Again compA {
		get { return m_ComponentA; }
	}

	/// <summary>
	/// Does not call the base Start, so Send_Challenge's comp and its static layout fields are not
	/// set by this component.
	/// </summary>
	public override void Start() {
		m_ComponentA = this;
	}

	public override void SetState() {
		data_structures.challenge_data ["state"] = (int)data_structures.states.CHALLENGE;
		if(data_structures.allChallenges.Count > 0) {
			Hashtable challenge = (Hashtable)data_structures.allChallenges[data_structures.challenge_selected];
			Hashtable challenge_data = (Hashtable)challenge["challenge_data"];
			challenge_data["state"] = (int)data_structures.states.CHALLENGE;
		}
	}

	public override void DrawSendChallengeButton() {
		if(GUI.Button(new Rect(UI_Helper.xPos,UI_Helper.yPos + UI_Helper.height * 4.5f, UI_Helper.button_width,UI_Helper.height), "Challenge Again")){
			// Runs before the id fields are read below, so formatUpdateChallengePackage gets
			// whatever this call leaves in them.
			data_structures.setPlayerandFriendIDs();
			PopulateChallengeDataStructure();
			challenge_formatter.formatUpdateChallengePackage(data_structures.currentChallenge_player_id, data_structures.currentChallenge_friend_id);
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.SendChallengeBack));
		}
	}
}
