/*
 * Main menu with buttons stacked at multiples of button_heightPlus, each queuing its own
 * broadcast: challenge a Facebook friend, challenge a random player and, only when allChallenges
 * is not empty, show current challenges.
 */
using UnityEngine;

public class Facebook_Or_Random : MonoBehaviour {

	private static Facebook_Or_Random m_Component = null;

	public static Facebook_Or_Random comp {
		get { return m_Component; }
	}

	void Start() {
		m_Component = this;
	}

	void OnGUI () {
		DrawButtons();
	}

	private void DrawButtons() {
	    DrawFacebookButton();
	    DrawRandomButton ();
		// Checked on every GUI pass, so the button appears once a challenge is loaded and
		// disappears if the list empties.
		if (data_structures.allChallenges.Count > 0) {
						DrawCurrentChallengesButton();
		}
	}

	private void DrawFacebookButton(){
			if(GUI.Button(new Rect(UI_Helper.xPos, UI_Helper.yPos, UI_Helper.button_width, UI_Helper.button_height), "Challenge Facebook Friend")){
				BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.ChallengeFacebookFriend));
		}
	}

	private void DrawRandomButton(){
		if(GUI.Button(new Rect(UI_Helper.xPos, UI_Helper.yPos + UI_Helper.button_heightPlus, UI_Helper.button_width, UI_Helper.button_height), "Challenge Random")){
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.ChallengeRandom));
		}
	}

	private void DrawCurrentChallengesButton(){
		// Sits in the third slot, two button_heightPlus steps below the first.
		if(GUI.Button(new Rect(UI_Helper.xPos, UI_Helper.yPos + UI_Helper.button_heightPlus * 2, UI_Helper.button_width, UI_Helper.button_height), "Current Challenges")){
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.ShowChallenges));
		}
	}
}
