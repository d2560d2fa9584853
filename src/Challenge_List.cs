/*
 * Draws one row per challenge in allChallenges inside a scrolling window, followed by a refresh
 * button. Each row works out whether the player created the challenge and records that in
 * my_challenge. It then picks the button and status text from that ownership and the challenge's
 * stored state. my_challenge is written while drawing, so an entry matches its row only after that
 * row has been drawn once.
 */
using UnityEngine;
using System;
using System.Collections;

public class Challenge_List : MonoBehaviour {

	private static Challenge_List m_Component = null;

	public static Challenge_List comp {
		get { return m_Component; }
	}

	void Start() {
		m_Component = this;
	}

	void OnGUI () {
		UI_Helper.BeginScrollingWindow ();
		for (int i = 0; i < data_structures.allChallenges.Count; i++)
						DrawChallengeButtons (i);
		
		UI_Helper.EndScrollingWindow ();
		UI_Helper.DrawRefreshButton ();
		}
    
    public Texture pictureTexture;
	public int num_challenges = 5;

	/// <summary>
	/// Shared across rows: a state with no case body (STATE_NOT_READY or an unlisted value) keeps
	/// the text left by the previous row, or these initial values for the first row.
	/// </summary>
	public string status = "Ready";
	public string move_status = "Your Move";

    private void DrawChallengeButtons(int challenge_number) {
        Hashtable challenge = (Hashtable)data_structures.allChallenges[challenge_number];
        Hashtable challenge_data = (Hashtable)challenge["challenge_data"];
		string name = "player name";
		UInt64 challenge_player_id = Convert.ToUInt64(challenge["player_id"]);
		// The creator sees the friend's name and the other side sees the creator's; both lookups
		// use the raw id stored in the challenge.
		if(challenge_player_id == data_structures.player_id){
			name = (string)data_structures.friends_names[challenge["friend_id"]];
				data_structures.my_challenge[challenge_number] = true;
		}
		else {
			name = (string)data_structures.friends_names[challenge["player_id"]];
				data_structures.my_challenge[challenge_number] = false;
		}
		// When the player did not create the challenge, every branch passes these counts in
		// swapped order, so stored wins 3 and losses 1 are passed as 1 and 3.
		int wins = Convert.ToInt32(challenge_data["wins"]);
		int losses = Convert.ToInt32(challenge_data["losses"]);
		int state = Convert.ToInt32(challenge_data["state"]);

		switch(state){
			case((int)data_structures.states.STATE_NOT_READY):
			break;

			case((int)data_structures.states.CHALLENGE):
				if(data_structures.my_challenge[challenge_number]){
					status = "waiting for " + name;
					move_status = "be patient";
					UI_Helper.DrawNudgeButton (challenge_number);
					UI_Helper.DrawWinsLossesLabels(challenge_number, wins, losses);
				}
				else {
					status = "your turn";
					move_status = "get on with it";
					UI_Helper.DrawChallengeButton(challenge_number);
					UI_Helper.DrawWinsLossesLabels(challenge_number, losses, wins);
				}
			break;
			case((int)data_structures.states.CHALLENGE_BACK):
				if(data_structures.my_challenge[challenge_number]) {
					status = "waiting for " + name + " to challenge you back";
					move_status = "patience";
					UI_Helper.DrawNudgeButton (challenge_number);
					UI_Helper.DrawWinsLossesLabels(challenge_number, wins, losses);
				}
				else {
					status = "challenge back " + name;
					move_status = "go for it";
					UI_Helper.DrawReChallengeButton (challenge_number);
					UI_Helper.DrawWinsLossesLabels(challenge_number, losses, wins);
				}
			break;
			// In this state the roles flip: the creator gets the Challenge button and the other
			// side waits.
			case((int)data_structures.states.NEED_NEW_CHALLENGE):
				if(data_structures.my_challenge[challenge_number]) {
					status = "your have been";
					move_status = "challenged back";
					UI_Helper.DrawChallengeButton(challenge_number);
					UI_Helper.DrawWinsLossesLabels(challenge_number, wins, losses);
				}
				else {
					status = "waiting for " + name;
					move_status = "relax";
					UI_Helper.DrawNudgeButton (challenge_number);
					UI_Helper.DrawWinsLossesLabels(challenge_number, losses, wins);
				}
                break;
			case((int)data_structures.states.WIN_LOSE):
				if(data_structures.my_challenge[challenge_number]) {
					status = "Set a new challenge";
					move_status = "go for it";
					UI_Helper.DrawPlayAgainButton(challenge_number);
					UI_Helper.DrawWinsLossesLabels(challenge_number, wins, losses);
				}
				else {
					status = "waiting for " + name;
					move_status = "to set a challenge";
					UI_Helper.DrawNudgeButton (challenge_number);
					UI_Helper.DrawWinsLossesLabels(challenge_number, losses, wins);
				}
			break;
		}
        // Drawn after the switch, so every row gets a name and the two status lines whatever its
        // state.
        UI_Helper.DrawNameLabel(challenge_number, name);
        UI_Helper.DrawStatusLabel1(challenge_number, status);
		UI_Helper.DrawStatusLabel2(challenge_number, move_status);
    }

}
