/*
 * Shows the static error_text with a button that queues ChallengeAFriend.
 */
using UnityEngine;

public class Generic_Error : MonoBehaviour {

    private static Generic_Error m_Component;

    /// <summary>
    /// Static, so it can be set with or without an instance.
    /// </summary>
    public static string error_text = "generic error";

    public static Generic_Error comp {
        get { return m_Component; }
    }

    void Start() {
        m_Component = this;
    }

    void OnGUI () {
	    float yPos = 5; float xPos = 5;
        // If either side of the screen is 800 or more, the larger 320 by 70 size is used,
        // otherwise 160 by 30.
        float width = Screen.width >= 800 || Screen.height >= 800 ? 320 : 160;
        float height = Screen.width >= 800 || Screen.height >= 800 ? 70 : 30;
        GUI.TextArea(new Rect(xPos, yPos, width, height), error_text);
        if (GUI.Button(new Rect(xPos, yPos + height + 10, width, height), "Back to Start")) BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.ChallengeAFriend));
  }
}
