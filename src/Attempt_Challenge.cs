/*
 * Shows the selected challenge as JSON text, with two buttons beneath it that queue a beat or a
 * fail broadcast. Start records the instance for the static comp accessor, and each OnGUI pass
 * redraws the text and both buttons.
 */
using UnityEngine;
using System.Collections;

public class Attempt_Challenge : MonoBehaviour {

	private static Attempt_Challenge m_Component = null;

	public static Attempt_Challenge comp {
		get { return m_Component; }
	}

	string challengeText = "Challenge Text Goes here";

	void Start() {
		m_Component = this;
	}

	void OnGUI () {
		DrawButtons();
	}

	private void DrawButtons() {
		DrawChallengeText();
		DrawBeatButton ();
		DrawFailButton ();
	}

	private void DrawChallengeText() {
        // The selected entry of allChallenges is serialized again on every GUI pass, so the text
        // always tracks the current challenge_selected.
        challengeText = MiniJsonExtensions.toJson((Hashtable)data_structures.allChallenges[data_structures.challenge_selected]);
        GUI.TextArea(new Rect(UI_Helper.xPos, UI_Helper.yPos, UI_Helper.width, UI_Helper.height * 3), challengeText);
	}

	private void DrawBeatButton(){
		if(GUI.Button(new Rect(UI_Helper.xPos, UI_Helper.yPos + UI_Helper.heightPlus * 3, UI_Helper.width/2, UI_Helper.height), "Beat Challenge")){
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.BeatAChallenge));
		}
	}

	private void DrawFailButton(){
		// Offset by half of widthPlus so this half-width button sits to the right of the beat
		// button on the same row.
		if(GUI.Button(new Rect( UI_Helper.xPos + UI_Helper.widthPlus / 2, UI_Helper.yPos  + UI_Helper.heightPlus * 3, UI_Helper.width/2, UI_Helper.height), "Fail Challenge")){
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.FailAChallenge));
		}
	}

}
