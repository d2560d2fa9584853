/*
 * Lets the player build a challenge from three selection grids and ten sliders, whose values are
 * held in instance fields that each OnGUI pass reads and writes back. Update turns the current
 * scenario, level, stage and target into a summary string that OnGUI shows. The send button copies
 * the choices into the shared data_structures.challenge_data through
 * PopulateChallengeDataStructure, formats the package and queues SendChallenge. SetState and
 * DrawSendChallengeButton are virtual, so subclasses can change the state written and the button's
 * behavior.
 */
using UnityEngine;
using System.Collections;

public class Send_Challenge : MonoBehaviour{
	
	private string[] scenarios = new string[] {"Grand Canyon", "Alcatraz", "New York", "Sydney", "Moscow", "London 2012"};
	
	private string[] levels = new string[] {"level1", "level2", "level3", "level4"};
	
	private string[] stages = new string[] {"stage1", "stage2", "stage3", "pro"};
	
	/// <summary>
	/// Indices into the arrays above, set by the selection grids; 0 picks the first entry.
	/// </summary>
	private int scenario_selected = 0;
	private int level_selected = 0;
	private int stage_selected = 0;
	
	private string challengeText = "Challenge Text Goes here";
	
	/// <summary>
	/// Filled by the base Start from UI_Helper; being static, they hold the values from the last
	/// instance whose base Start ran.
	/// </summary>
	public static float yPos;
	public static float xPos;
	public static float width;
	public static float width2;
	public static float width3;
	public static float height;
	public static float height2;
	public static float height3;
	public static float height4;
	public static float heightPlus;

	private int car_class = 0;
	private int chassis = 0;
	private int engine = 0;
	private int wheels = 0;
	private int roof = 0;
	private int rear = 0;
	private int front = 0;
	private int sides = 0;
	private int brakes = 0;
	private float target = 200f;
	
	private static Send_Challenge m_Component = null;

	public static Send_Challenge comp {
		get { return m_Component; }
	}

	/// <summary>
	/// Layout worked from UI_Helper.height: a height of 40 gives height 80, height3 13.2, height4
	/// 26.4 and heightPlus 88; width2 and width3 are a quarter and a half of UI_Helper.width.
	/// </summary>
	public virtual void Start() {
		m_Component = this;
		yPos = UI_Helper.yPos;
		xPos = UI_Helper.xPos;
		width = UI_Helper.width;
		width2 = width / 4;
		width3 = width / 2;
		height = UI_Helper.height * 2;
		height2 = UI_Helper.height;
		height3 = UI_Helper.height * 0.33f;
		height4 = UI_Helper.height * 0.66f;
		heightPlus = height * 1.1f;
	}
	
	void Update() {
		// With the first entries and the default target this gives "Grand Canyon => level1 =>
		// stage1 => Target = 200". Because it runs in Update rather than OnGUI, the text shows a
		// new selection from the next frame.
		challengeText = scenarios[scenario_selected] + " => " + levels[level_selected] + " => " + stages[stage_selected] + " => Target = " + target.ToString();
	}
	
	void OnGUI ()
	{
		DrawButtons ();
	}
	
	private void DrawButtons() {
		DrawScenariosGrid ();
		DrawLevelsGrid ();
		DrawStagesGrid ();
		DrawCarSlider ();
		DrawChassisSlider ();
		DrawEngineSlider ();
		DrawWheelsSlider ();
		DrawRoofSlider ();
		DrawRearSlider ();
		DrawFrontSlider ();
		DrawSidesSlider ();
		DrawBrakesSlider ();
		DrawTargetSlider();
		DrawChallengeText ();
		DrawSendChallengeButton ();
	}
	
	private void DrawScenariosGrid() {
		// The grid has two columns, so the six scenarios fill three rows and the four levels and
		// four stages fill two rows each; it returns the index it shows as selected.
		scenario_selected = GUI.SelectionGrid(new Rect(UI_Helper.xPos, UI_Helper.yPos, UI_Helper.width / 2, UI_Helper.height), scenario_selected, scenarios, 2);
	}
	
	private void DrawLevelsGrid() {
		// The 1.1 and 2.2 height steps leave a gap of a tenth of UI_Helper.height between the
		// grids.
		level_selected = GUI.SelectionGrid(new Rect(UI_Helper.xPos, UI_Helper.yPos + UI_Helper.height * 1.1f, UI_Helper.width / 2, UI_Helper.height), level_selected, levels, 2);
	}
	
	private void DrawStagesGrid() {
		stage_selected = GUI.SelectionGrid(new Rect(UI_Helper.xPos, UI_Helper.yPos + UI_Helper.height * 2.2f, UI_Helper.width / 2, UI_Helper.height), stage_selected, stages, 2);
	}
	
	private void DrawCarSlider() {
		// Each slider runs from 0 to 20 and its float result is cut to an int, so 7.8 becomes 7;
		// the rows below step down by label_height.
		car_class = (int)GUI.HorizontalSlider (new Rect (UI_Helper.xPos + UI_Helper.width * 0.6f, UI_Helper.yPos, UI_Helper.width * 0.3f, UI_Helper.height * 0.1f), car_class, 0f, 20f);
		// The label sits one full width to the right and uses the static width3 and height3 set in
		// Start.
		GUI.Label (new Rect (UI_Helper.xPos + UI_Helper.width, UI_Helper.yPos, width3, height3), "car - " + car_class);
	}
	
	private void DrawChassisSlider() {
		chassis = (int)GUI.HorizontalSlider(new Rect(UI_Helper.xPos + UI_Helper.width * 0.6f, UI_Helper.yPos + UI_Helper.label_height, UI_Helper.width * 0.3f, UI_Helper.height * 0.1f), chassis, 0f, 20f);
		GUI.Label (new Rect (UI_Helper.xPos + UI_Helper.width, UI_Helper.yPos + UI_Helper.label_height, width3, height3), "chassis - " + chassis);
	}
	
	private void DrawEngineSlider() {
		engine = (int)GUI.HorizontalSlider(new Rect(UI_Helper.xPos + UI_Helper.width * 0.6f, UI_Helper.yPos + UI_Helper.label_height*2, UI_Helper.width * 0.3f, UI_Helper.height * 0.1f), engine, 0f, 20f);
		GUI.Label (new Rect (UI_Helper.xPos + UI_Helper.width, UI_Helper.yPos + UI_Helper.label_height*2, width3, height3), "engine - " + engine);
	}
	
	private void DrawWheelsSlider() {
		wheels = (int)GUI.HorizontalSlider(new Rect(UI_Helper.xPos + UI_Helper.width * 0.6f, UI_Helper.yPos + UI_Helper.label_height*3, UI_Helper.width * 0.3f, UI_Helper.height * 0.1f), wheels, 0f, 20f);
		GUI.Label (new Rect (UI_Helper.xPos + UI_Helper.width, UI_Helper.yPos + UI_Helper.label_height*3, width3, height3), "wheels - " + wheels);
	}
	
	private void DrawRoofSlider() {
		roof = (int)GUI.HorizontalSlider(new Rect(UI_Helper.xPos + UI_Helper.width * 0.6f, UI_Helper.yPos + UI_Helper.label_height*4, UI_Helper.width * 0.3f, UI_Helper.height * 0.1f), roof, 0f, 20f);
		GUI.Label (new Rect (UI_Helper.xPos + UI_Helper.width, UI_Helper.yPos + UI_Helper.label_height*4, width3, height3), "roof - " + roof);
	}
	
	private void DrawRearSlider() {
		rear = (int)GUI.HorizontalSlider(new Rect(UI_Helper.xPos + UI_Helper.width * 0.6f, UI_Helper.yPos + UI_Helper.label_height*5, UI_Helper.width * 0.3f, UI_Helper.height * 0.1f), rear, 0f, 20f);
		GUI.Label (new Rect (UI_Helper.xPos + UI_Helper.width, UI_Helper.yPos + UI_Helper.label_height*5, width3, height3), "rear - " + rear);
	}
	
	private void DrawFrontSlider() {
		front = (int)GUI.HorizontalSlider(new Rect(UI_Helper.xPos + UI_Helper.width * 0.6f, UI_Helper.yPos + UI_Helper.label_height*6, UI_Helper.width * 0.3f, UI_Helper.height * 0.1f), front, 0f, 20f);
		GUI.Label (new Rect (UI_Helper.xPos + UI_Helper.width, UI_Helper.yPos + UI_Helper.label_height*6, width3, height3), "front - " + front);
	}
	
	private void DrawSidesSlider() {
		sides = (int)GUI.HorizontalSlider(new Rect(UI_Helper.xPos + UI_Helper.width * 0.6f, UI_Helper.yPos + UI_Helper.label_height*7, UI_Helper.width * 0.3f, UI_Helper.height * 0.1f), sides, 0f, 20f);
		GUI.Label (new Rect (UI_Helper.xPos + UI_Helper.width, UI_Helper.yPos + UI_Helper.label_height*7, width3, height3), "sides - " + sides);
	}
	
	private void DrawBrakesSlider() {
		brakes = (int)GUI.HorizontalSlider(new Rect(UI_Helper.xPos + UI_Helper.width * 0.6f, UI_Helper.yPos + UI_Helper.label_height*8, UI_Helper.width * 0.3f, UI_Helper.height * 0.1f), brakes, 0f, 20f);
		GUI.Label (new Rect (UI_Helper.xPos + UI_Helper.width, UI_Helper.yPos + UI_Helper.label_height*8, width3, height3), "brakes - " + brakes);
	}
	
	private void DrawTargetSlider() {
		// The target is cut to a whole number like the other sliders, then stored back in the
		// float field.
		target = (int)GUI.HorizontalSlider(new Rect(UI_Helper.xPos + UI_Helper.width * 0.6f, UI_Helper.yPos + UI_Helper.label_height*9, UI_Helper.width * 0.3f, UI_Helper.height * 0.1f), target, 0f, 20f);
		GUI.Label (new Rect (UI_Helper.xPos + UI_Helper.width, UI_Helper.yPos + UI_Helper.label_height*9, width3, height3), "target - " + target);
	}
	
	private void DrawChallengeText() {
		// Sits 3.4 heights down, below the three grids, with the send button further down at 4.5.
		GUI.TextArea(new Rect(UI_Helper.xPos, UI_Helper.yPos + UI_Helper.height * 3.4f, UI_Helper.button_width, UI_Helper.height), challengeText);
	}
	
	public virtual void DrawSendChallengeButton() {
		// Base version sends a new challenge: the fields are copied before the package is
		// formatted, and SendChallenge is queued after that.
		if(GUI.Button(new Rect(UI_Helper.xPos,UI_Helper.yPos + UI_Helper.height * 4.5f, UI_Helper.button_width,UI_Helper.height), "Send Challenge")){
			PopulateChallengeDataStructure();
			challenge_formatter.formatUpdateChallengePackage();
			BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.SendChallenge));
		}
	}

    public virtual void SetState() {
        // Marks the outgoing data as CHALLENGE and, when any challenges exist, also the one at
        // challenge_selected.
        data_structures.challenge_data ["state"] = (int)data_structures.states.CHALLENGE;
		if(data_structures.allChallenges.Count > 0) {
			Hashtable challenge = (Hashtable)data_structures.allChallenges[data_structures.challenge_selected];
			Hashtable challenge_data = (Hashtable)challenge["challenge_data"];
			challenge_data["state"] = (int)data_structures.states.CHALLENGE;
		}
    }

    public void PopulateChallengeDataStructure() {
		// SetState runs first, so the state written is the one chosen by the subclass in use.
		SetState ();
        // The three indices are added, so scenario 2, level 1 and stage 3 give stunt_number 6.
        data_structures.challenge_data ["stunt_number"] = scenario_selected+level_selected+stage_selected;
        data_structures.challenge_data ["target"] = target;
        data_structures.challenge_data ["car_class"] = car_class;
        data_structures.challenge_data ["chassis"] = chassis;
        data_structures.challenge_data ["engine"] = engine;
        data_structures.challenge_data ["wheels"] = wheels;
        data_structures.challenge_data ["roof"] = roof;
        data_structures.challenge_data ["rear"] = rear;
        data_structures.challenge_data ["front"] = front;
        data_structures.challenge_data ["sides"] = sides;
        data_structures.challenge_data ["brakes"] = brakes;
        data_structures.challenge_data ["target"] = target;
    }
}
