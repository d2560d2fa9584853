/*
 * Lists the player's friends in a scrolling window, one row per entry of TGSSR_friend_ids, each
 * with a name, a picture and a button. Friends not yet challenged get a Challenge button, and the
 * rest get a Goto Challenge button.
 */
using UnityEngine;


public class Challenge_A_Friend_List : MonoBehaviour {

	private static Challenge_A_Friend_List m_Component = null;
	
	public static Challenge_A_Friend_List comp {
		get { return m_Component; }
	}

	void Start() {
		m_Component = this;
	}

	void OnGUI () {
		//set format function as challenge_formatter
		UI_Helper._formatFunction = challenge_formatter.formatCreateChallengePackage;
		UI_Helper.BeginScrollingWindow();
		for (int i = 0; i < data_structures.TGSSR_friend_ids.Count; i++){
			string friend_name = (string)data_structures.friends_names[data_structures.TGSSR_friend_ids[i]];
			// The id is converted to UInt64 for the challenge check, while the raw entry is the
			// key for the friends_names lookup above.
			if(data_structures.checkFriendNotChallenged(System.Convert.ToUInt64(data_structures.TGSSR_friend_ids[i]))) {
				DrawButtons(i, friend_name);
			}
			else {
				DrawGotoChallengeButton(i, friend_name);
			}
		}
		UI_Helper.EndScrollingWindow();
	}

	
	public Texture pictureTexture;
	public int num_friends = 5;
	public string player_name = "Alex Sample";

	private void DrawButtons(int friend_number, string friend_name) {
		UI_Helper.DrawNameLabel (friend_number, friend_name);
		UI_Helper.DrawPicture (friend_number, pictureTexture);
		UI_Helper.DrawPlayButton (friend_number, "Challenge");
	}

	private void DrawGotoChallengeButton(int friend_number, string friend_name) {
		UI_Helper.DrawNameLabel (friend_number, friend_name);
		UI_Helper.DrawPicture (friend_number, pictureTexture);
		UI_Helper.DrawGotoChallengeButton (friend_number, "Goto Challenge");
	}

}
