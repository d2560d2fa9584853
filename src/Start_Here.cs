/*
 * Shows a single Start button that queues a Facebook login on Android and a player setup on any
 * other platform.
 */
using UnityEngine;

public class Start_Here : MonoBehaviour {

	public Vector2 scrollPosition = Vector2.zero;
	
	private static Start_Here m_Component = null;

	public static Start_Here comp {
		get { return m_Component; }
	}
	
	void Start() {
		m_Component = this;
	}
	
	void OnGUI () {
		if (GUI.Button(new Rect(UI_Helper.xPos, UI_Helper.yPos, UI_Helper.button_width, UI_Helper.button_height), "Start")) {
            // Checked only when the button is pressed, so the choice follows the platform at run
            // time.
            if(Application.platform == RuntimePlatform.Android) {
				BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.FacebookLogin));
			}
			else {
				BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.SetupPlayer));
			}
        }
	}
}
