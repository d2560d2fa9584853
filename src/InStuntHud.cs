/*
 * Builds every HUD control once in Start under one hidden root, and afterwards only copies cached
 * values into those controls. A setter stores its value and raises a refresh flag when the value
 * differs. Each Update releases hold buttons that are no longer pressed, runs the above-car
 * countdown and, if the flag is up, rewrites every control in Refresh. Values may therefore be set
 * before Start or many times in one frame, and they cost at most one Refresh per frame. Each hold
 * button keeps its own held flag, so a press ends in at most one release callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Dravevia;

/// <summary>
/// The HUD over a running stunt: title bar, score, best and extra bars, permits, damage,
/// speedometer, pedal and digital buttons, pause, level-pass (hire the Stig) and special buttons,
/// the touch-and-drag circle, text over the car and the result. StuntHUD sets the values; a change
/// marks a refresh, applied in the next Update. The buttons raise the events.
/// </summary>
public class InStuntHud : MonoBehaviour
{
	/// <summary>
	/// Refresh shows the fail text for any value other than Success.
	/// </summary>
	public enum Result { None, Success, Fail }

	public NuiControlRenderer m_BlendRenderer = null;
	public NuiControlRenderer m_StencilTextRenderer = null;

	/// <summary>
	/// Each event starts with an empty delegate, so the HUD raises it without a null check even
	/// when nothing subscribes.
	/// </summary>
	public event EventHandler onAcceleratorButtonDown = delegate{};
	public event EventHandler onAcceleratorButtonReleased = delegate{};
	public event EventHandler onBrakeButtonDown = delegate{};
	public event EventHandler onBrakeButtonReleased = delegate{};
	public event EventHandler onLeftButtonDown = delegate{};
	public event EventHandler onLeftButtonReleased = delegate{};
	public event EventHandler onRightButtonDown = delegate{};
	public event EventHandler onRightButtonReleased = delegate{};
	public event EventHandler onUpButtonDown = delegate{};
	public event EventHandler onUpButtonReleased = delegate{};
	public event EventHandler onDownButtonDown = delegate{};
	public event EventHandler onDownButtonReleased = delegate{};
	/// <summary>
	/// The special button: Pressed when touched, Down every frame while held, then Released.
	/// </summary>
	public event EventHandler onSpecialButtonPressed = delegate{};
	public event EventHandler onSpecialButtonDown = delegate{};
	public event EventHandler onSpecialButtonReleased = delegate{};
	public event EventHandler onPauseButtonReleased = delegate{};
	public event EventHandler onHireStigButtonReleased = delegate{};

	/// <summary>
	/// A button held down: Down on the press, Released on lifting it. A press that slides off or is
	/// cancelled (the button hidden, locked or disabled) is released in Update.
	/// </summary>
	class HoldButton
	{
		/// <summary>
		/// The control this entry watches; Update compares its pressed state with held.
		/// </summary>
		public NuiButton button;
		/// <summary>
		/// Set on touch began and cleared only by Release, so it marks a press that still owes its
		/// release callback.
		/// </summary>
		public bool held;
		public System.Action released;
	}
	/// <summary>
	/// Every hold button in creation order; the special button is added last, which m_SpecialHold
	/// relies on.
	/// </summary>
	List<HoldButton> m_HoldButtons = new List<HoldButton>();
	/// <summary>
	/// The special button's entry, kept so onSpecialButtonDown can be raised each frame while it is
	/// held.
	/// </summary>
	HoldButton m_SpecialHold;

	NuiRoot m_Root;
	NuiContainer m_TitleBar, m_BestBar, m_ExtraBar, m_Speedo, m_Pedals, m_DigitalButtons, m_ResultBox;
	NuiText m_TitleText, m_ScoreText, m_BestText, m_PermitsText, m_DamageText, m_HireStigCountText, m_AboveCarText, m_ResultText;
	NuiText[] m_ExtraTexts = new NuiText[4];
	NuiPicture m_Needle, m_TouchCircle;
	NuiButton m_PauseButton, m_HireStigButton, m_SpecialButton;
	/// <summary>
	/// Localised once in Start, so Refresh only chooses which of the two the result text shows.
	/// </summary>
	string m_SuccessString, m_FailString;

	/// <summary>
	/// Starts true so the first Update applies the initial state, including any values set before
	/// Start.
	/// </summary>
	bool m_RefreshRequired = true;
	string m_Score = string.Empty, m_Best = string.Empty, m_Damage = string.Empty, m_Permits = string.Empty, m_HireStigCount = string.Empty, m_Title = string.Empty, m_AboveCarString = string.Empty;
	string[] m_Extra = { string.Empty, string.Empty, string.Empty, string.Empty };
	Color m_DamageColour = Color.white, m_AboveCarColour = Color.white;
	/// <summary>
	/// m_AboveCarTime is the duration last set and m_AboveCarTimer the seconds left of it;
	/// m_TitleBarY also gives the title bar's creation height.
	/// </summary>
	float m_AboveCarTime, m_AboveCarTimer, m_NeedleRotation, m_TitleBarY = 290.0f;
	Vector2 m_TouchCirclePosition;
	/// <summary>
	/// The HUD starts hidden with every optional part off until the setters switch them on.
	/// </summary>
	bool m_Hidden = true, m_Disabled, m_ShowBarsOnly, m_ShowBest, m_ShowExtraBar, m_ShowDigitalButtons, m_ShowPedalButtons, m_ShowPauseButton, m_ShowHireStigButton, m_ShowSpecialButton, m_ShowTouchCircle, m_SpecialButtonDisabled;
	Result m_Result;

	/// <summary>
	/// Stores value and flags a refresh only when it differs under the type's default equality, so
	/// setting the same score every frame does not rewrite the controls. ref also reaches array
	/// slots such as m_Extra[0].
	/// </summary>
	void Set<T>(ref T field, T value)
	{
		if (!EqualityComparer<T>.Default.Equals(field, value))
		{
			field = value;
			m_RefreshRequired = true;
		}
	}

	public string score { get { return m_Score; } set { Set(ref m_Score, value); } }
	public string best { get { return m_Best; } set { Set(ref m_Best, value); } }
	public string damage { get { return m_Damage; } set { Set(ref m_Damage, value); } }
	public string permits { get { return m_Permits; } set { Set(ref m_Permits, value); } }
	public string hireStigCount { get { return m_HireStigCount; } set { Set(ref m_HireStigCount, value); } }
	public string title { get { return m_Title; } set { Set(ref m_Title, value); } }
	/// <summary>
	/// Extra bar: extra1 and extra3 are labels, extra2 and extra4 their values.
	/// </summary>
	public string extra1 { get { return m_Extra[0]; } set { Set(ref m_Extra[0], value); } }
	public string extra2 { get { return m_Extra[1]; } set { Set(ref m_Extra[1], value); } }
	public string extra3 { get { return m_Extra[2]; } set { Set(ref m_Extra[2], value); } }
	public string extra4 { get { return m_Extra[3]; } set { Set(ref m_Extra[3], value); } }
	public string abovecartextstring { get { return m_AboveCarString; } set { Set(ref m_AboveCarString, value); } }
	public Color abovecartextcolor { get { return m_AboveCarColour; } set { Set(ref m_AboveCarColour, value); } }
	/// <summary>
	/// Seconds the text over the car shows; setting it shows the text again, even unchanged.
	/// </summary>
	public float abovecartexttime { get { return m_AboveCarTime; } set { m_AboveCarTime = m_AboveCarTimer = value; m_RefreshRequired = true; } }
	public Color damageColour { get { return m_DamageColour; } set { Set(ref m_DamageColour, value); } }
	/// <summary>
	/// Degrees: 0 at no speed, down to -270 at full speed (clockwise).
	/// </summary>
	public float needleRotation { get { return m_NeedleRotation; } set { Set(ref m_NeedleRotation, value); } }
	/// <summary>
	/// Read once by Start for the bar's creation position, then applied to the bar by every
	/// Refresh.
	/// </summary>
	public float titleBarY { get { return m_TitleBarY; } set { Set(ref m_TitleBarY, value); } }
	/// <summary>
	/// In the root's local coordinates; Refresh applies it directly as the circle's position.
	/// </summary>
	public Vector2 touchCirclePosition { get { return m_TouchCirclePosition; } set { Set(ref m_TouchCirclePosition, value); } }
	/// <summary>
	/// Hides or shows the whole root, whatever the show flags say.
	/// </summary>
	public bool hidden { get { return m_Hidden; } set { Set(ref m_Hidden, value); } }
	/// <summary>
	/// Sets disabledRecursive on the root, so it reaches every control under it.
	/// </summary>
	public bool disabled { get { return m_Disabled; } set { Set(ref m_Disabled, value); } }
	/// <summary>
	/// Intro: only the bars, no speedometer, buttons or touch circle.
	/// </summary>
	public bool showBarsOnly { get { return m_ShowBarsOnly; } set { Set(ref m_ShowBarsOnly, value); } }
	public bool showBest { get { return m_ShowBest; } set { Set(ref m_ShowBest, value); } }
	public bool showExtraBar { get { return m_ShowExtraBar; } set { Set(ref m_ShowExtraBar, value); } }
	public bool showDigitalButtons { get { return m_ShowDigitalButtons; } set { Set(ref m_ShowDigitalButtons, value); } }
	public bool showPedalButtons { get { return m_ShowPedalButtons; } set { Set(ref m_ShowPedalButtons, value); } }
	public bool showPauseButton { get { return m_ShowPauseButton; } set { Set(ref m_ShowPauseButton, value); } }
	public bool showHireStigButton { get { return m_ShowHireStigButton; } set { Set(ref m_ShowHireStigButton, value); } }
	public bool showSpecialButton { get { return m_ShowSpecialButton; } set { Set(ref m_ShowSpecialButton, value); } }
	public bool showTouchCircle { get { return m_ShowTouchCircle; } set { Set(ref m_ShowTouchCircle, value); } }
	public bool specialButtonDisabled { get { return m_SpecialButtonDisabled; } set { Set(ref m_SpecialButtonDisabled, value); } }
	public Result result { get { return m_Result; } set { Set(ref m_Result, value); } }

	//-------------------------------------------------------------------
	void Start()
	{
		// Every control is created here once; later changes only go through Refresh.
		m_Root = NuiRoot.Create("in stunt hud", transform);

		// Title bar (slides down on a fail)
		m_TitleBar = CreateBar("title bar", new Vector2(0.0f, m_TitleBarY), "HUD_TargetBar_Normal.png");
		m_TitleText = CreateText("title", m_TitleBar, new Vector2(0.0f, 15.0f), 0.4f, Nui.HorizontalAnchor.Center);

		// Score, best and extra bars
		NuiContainer scoreBar = CreateBar("score bar", new Vector2(-330.0f, 230.0f), "HUD_ScoreBarA_Normal.png");
		CreateText("label", scoreBar, new Vector2(-120.0f, 15.0f), 0.35f, Nui.HorizontalAnchor.Left).text = TextHandler.GetString("scoreMess").ToUpper();
		m_ScoreText = CreateText("score", scoreBar, new Vector2(120.0f, 15.0f), 0.45f, Nui.HorizontalAnchor.Right);
		m_BestBar = CreateBar("best bar", new Vector2(-330.0f, 170.0f), "HUD_ScoreBarB_Normal.png");
		CreateText("label", m_BestBar, new Vector2(-120.0f, 15.0f), 0.35f, Nui.HorizontalAnchor.Left).text = TextHandler.GetString("bestMess").ToUpper();
		m_BestText = CreateText("best", m_BestBar, new Vector2(120.0f, 15.0f), 0.35f, Nui.HorizontalAnchor.Right);
		m_ExtraBar = CreateBar("extra bar", new Vector2(-330.0f, 110.0f), "HUD_ScoreBarB_Normal.png");
		// Four texts 80 apart across the bar: x is -120, -40, 40 and 120 for extra1 to extra4.
		for (int i = 0; i < 4; i++)
		{
			m_ExtraTexts[i] = CreateText("extra", m_ExtraBar, new Vector2(-120.0f + i * 80.0f, 15.0f), 0.3f, Nui.HorizontalAnchor.Left);
		}

		// Permits and damage
		NuiContainer permitsBox = CreateBar("permits", new Vector2(230.0f, 230.0f), "Icon_PermitMedium_Normal.png");
		m_PermitsText = CreateText("permits", permitsBox, new Vector2(60.0f, 15.0f), 0.4f, Nui.HorizontalAnchor.Left);
		// A plain container rather than CreateBar, since the damage readout has no background
		// sprite.
		NuiContainer damageBox = NuiContainer.Create("damage", new Vector2(230.0f, 170.0f));
		damageBox.parent = m_Root;
		CreateText("label", damageBox, new Vector2(-50.0f, 15.0f), 0.35f, Nui.HorizontalAnchor.Left).text = TextHandler.GetString("damageMess").ToUpper();
		m_DamageText = CreateText("damage", damageBox, new Vector2(150.0f, 15.0f), 0.4f, Nui.HorizontalAnchor.Right);

		// Speedometer; the needle turns about its foot, from lower left (135 degrees) clockwise
		m_Speedo = CreateBar("speedometer", new Vector2(0.0f, -250.0f), "HUD_Speedometer_Normal.png");
		m_Needle = NuiPicture.Create("needle", m_BlendRenderer, Vector2.zero, "HUD_SpeedometerNeedle_Normal.png", UIDEPTH.R);
		m_Needle.verticalAnchor = Nui.VerticalAnchor.Bottom;
		m_Needle.parent = m_Speedo;

		// Buttons
		m_Pedals = NuiContainer.Create("pedals", Vector2.zero);
		m_Pedals.parent = m_Root;
		// The lambdas read each event when the button fires, so handlers added after Start are
		// still called.
		CreateHoldButton("brake", m_Pedals, new Vector2(270.0f, -230.0f), "HUD_BrakePedal", () => onBrakeButtonDown(), () => onBrakeButtonReleased());
		CreateHoldButton("accelerator", m_Pedals, new Vector2(410.0f, -230.0f), "HUD_AcceleratorPedal", () => onAcceleratorButtonDown(), () => onAcceleratorButtonReleased());
		// Left, right, up and down sit 90 or 100 units around this container's position, so moving
		// the container moves the whole cross.
		m_DigitalButtons = NuiContainer.Create("digital buttons", new Vector2(-350.0f, -200.0f));
		m_DigitalButtons.parent = m_Root;
		CreateHoldButton("left", m_DigitalButtons, new Vector2(-90.0f, 0.0f), "HUD_ButtonLeft", () => onLeftButtonDown(), () => onLeftButtonReleased());
		CreateHoldButton("right", m_DigitalButtons, new Vector2(90.0f, 0.0f), "HUD_ButtonRight", () => onRightButtonDown(), () => onRightButtonReleased());
		CreateHoldButton("up", m_DigitalButtons, new Vector2(0.0f, 100.0f), "HUD_ButtonUp", () => onUpButtonDown(), () => onUpButtonReleased());
		CreateHoldButton("down", m_DigitalButtons, new Vector2(0.0f, -100.0f), "HUD_ButtonDown", () => onDownButtonDown(), () => onDownButtonReleased());
		// The special button's down action is onSpecialButtonPressed; its per-frame
		// onSpecialButtonDown comes from Update while the entry is held.
		m_SpecialButton = CreateHoldButton("special", m_Root, new Vector2(410.0f, -80.0f), "Icon_ActivationButton", () => onSpecialButtonPressed(), () => onSpecialButtonReleased());
		// This grey shows while specialButtonDisabled keeps the button locked.
		m_SpecialButton.lockedColour = Color.grey;
		// CreateHoldButton has just appended this entry, so it is the last in the list.
		m_SpecialHold = m_HoldButtons[m_HoldButtons.Count - 1];

		// Pause and hire are plain buttons: they fire once on touch end and keep no held state.
		m_PauseButton = CreateButton("pause", new Vector2(430.0f, 290.0f), "HUD_PauseButton");
		m_PauseButton.onTouchEnded += delegate { onPauseButtonReleased(); };
		m_HireStigButton = CreateButton("hire the stig", new Vector2(410.0f, 60.0f), "HUD_HireStigButton");
		m_HireStigButton.onTouchEnded += delegate { onHireStigButtonReleased(); };
		CreateText("label", m_HireStigButton, new Vector2(0.0f, 35.0f), 0.3f, Nui.HorizontalAnchor.Center).text = TextHandler.GetString("hirethestigMess").ToUpper();
		m_HireStigCountText = CreateText("count", m_HireStigButton, new Vector2(0.0f, -5.0f), 0.4f, Nui.HorizontalAnchor.Center);

		// Touch-and-drag circle, text over the car, result
		m_TouchCircle = NuiPicture.Create("touch circle", m_BlendRenderer, Vector2.zero, "HUD_TouchCircle_Normal.png", UIDEPTH.S);
		m_TouchCircle.parent = m_Root;
		m_AboveCarText = CreateText("above car", m_Root, new Vector2(0.0f, 80.0f), 0.6f, Nui.HorizontalAnchor.Center);
		m_ResultBox = CreateBar("result", new Vector2(0.0f, 120.0f), "HUD_WellDoneBox_Normal.png");
		m_ResultText = CreateText("result", m_ResultBox, new Vector2(0.0f, 25.0f), 0.7f, Nui.HorizontalAnchor.Center);
		m_SuccessString = TextHandler.GetString("successMess").ToUpper();
		m_FailString = TextHandler.GetString("failedMess").ToUpper();

		// Kept hidden until the first Refresh applies m_Hidden.
		m_Root.hidden = true;
	}

	/// <summary>
	/// A container at pos with a background sprite.
	/// </summary>
	NuiContainer CreateBar(string name, Vector2 pos, string sprite)
	{
		NuiContainer bar = NuiContainer.Create(name, pos);
		bar.parent = m_Root;
		NuiPicture.Create("back", m_BlendRenderer, Vector2.zero, sprite, UIDEPTH.S).parent = bar;
		return bar;
	}

	NuiText CreateText(string name, NuiBaseControl parent, Vector2 pos, float scale, Nui.HorizontalAnchor anchor)
	{
		// Starts empty; Refresh fills in the text.
		NuiText text = NuiText.Create(name, m_StencilTextRenderer, pos, string.Empty, scale, Color.white, UIDEPTH.R);
		text.horizontalAnchor = anchor;
		text.spacing = -3.0f;
		text.parent = parent;
		return text;
	}

	NuiButton CreateButton(string name, Vector2 pos, string sprite)
	{
		// The sprite prefix names three states: "HUD_PauseButton" gives
		// "HUD_PauseButton_Normal.png", "HUD_PauseButton_Pressed.png" and
		// "HUD_PauseButton_Locked.png".
		NuiButton button = NuiButton.Create(name, m_BlendRenderer, pos, sprite + "_Normal.png", sprite + "_Pressed.png", sprite + "_Locked.png", UIDEPTH.R);
		button.parent = m_Root;
		return button;
	}

	NuiButton CreateHoldButton(string name, NuiBaseControl parent, Vector2 pos, string sprite, System.Action down, System.Action released)
	{
		NuiButton button = CreateButton(name, pos, sprite);
		// CreateButton has put the button under the root; this moves it into the given container
		// so it hides along with it.
		button.parent = parent;
		HoldButton h = new HoldButton();
		h.button = button;
		h.released = released;
		// held is set before down runs, so a later touch end or Update check delivers the matching
		// release.
		button.onTouchBegan += delegate { h.held = true; down(); };
		button.onTouchEnded += delegate { Release(h); };
		m_HoldButtons.Add(h);
		return button;
	}

	/// <summary>
	/// The held guard makes the release callback fire once per press, whichever of touch end or
	/// Update comes first.
	/// </summary>
	static void Release(HoldButton h)
	{
		if (h.held)
		{
			h.held = false;
			h.released();
		}
	}

	//-------------------------------------------------------------------
	void Update()
	{
		foreach (HoldButton h in m_HoldButtons)
		{
			if (h.held && !h.button.pressed)
			{
				Release(h);
			}
		}
		// Runs after the held check above, so the frame that releases the special button raises no
		// Down.
		if (m_SpecialHold.held)
		{
			onSpecialButtonDown();
		}

		// Counts down the text over the car. For abovecartexttime 1.5 the text stays up for frames
		// totalling 1.5 seconds, and the frame in which the timer reaches zero or below forces a
		// Refresh that hides it.
		if (m_AboveCarTimer > 0.0f)
		{
			m_AboveCarTimer -= Time.deltaTime;
			// ORed in so that a refresh already pending is kept.
			m_RefreshRequired |= m_AboveCarTimer <= 0.0f;
		}

		if (m_RefreshRequired)
		{
			Refresh();
			m_RefreshRequired = false;
		}
	}

	/// <summary>
	/// Rewrites every control from the cached fields, not just the one that changed, so it relies
	/// on Start having created them all.
	/// </summary>
	void Refresh()
	{
		m_Root.hidden = m_Hidden;
		m_Root.disabledRecursive = m_Disabled;

		m_TitleBar.localPositionY = m_TitleBarY;
		m_TitleText.text = m_Title;
		m_ScoreText.text = m_Score;
		m_BestText.text = m_Best;
		m_BestBar.hiddenRecursive = !m_ShowBest;
		m_ExtraBar.hiddenRecursive = !m_ShowExtraBar;
		for (int i = 0; i < 4; i++)
		{
			m_ExtraTexts[i].text = m_Extra[i];
		}
		m_PermitsText.text = m_Permits;
		m_DamageText.text = m_Damage;
		m_DamageText.colour = m_DamageColour;

		// Bars-only mode hides the speedometer, buttons and touch circle, while the title, score,
		// permits and damage stay visible.
		bool playing = !m_ShowBarsOnly;
		m_Speedo.hiddenRecursive = !playing;
		// The needle sits at 135 degrees at rest; a needleRotation of -270 turns it to -135.
		m_Needle.localRotation = 135.0f + m_NeedleRotation;
		m_Pedals.hiddenRecursive = !(playing && m_ShowPedalButtons);
		m_DigitalButtons.hiddenRecursive = !(playing && m_ShowDigitalButtons);
		m_SpecialButton.hiddenRecursive = !(playing && m_ShowSpecialButton);
		m_SpecialButton.locked = m_SpecialButtonDisabled;
		m_PauseButton.hiddenRecursive = !(playing && m_ShowPauseButton);
		m_HireStigButton.hiddenRecursive = !(playing && m_ShowHireStigButton);
		m_HireStigCountText.text = m_HireStigCount;
		// A single picture, so hidden is used rather than hiddenRecursive.
		m_TouchCircle.hidden = !(playing && m_ShowTouchCircle);
		m_TouchCircle.localPosition = m_TouchCirclePosition;

		// Shown only while the countdown is above zero, whatever the string.
		m_AboveCarText.hidden = m_AboveCarTimer <= 0.0f;
		m_AboveCarText.text = m_AboveCarString;
		m_AboveCarText.colour = m_AboveCarColour;

		m_ResultBox.hiddenRecursive = m_Result == Result.None;
		m_ResultText.text = m_Result == Result.Success ? m_SuccessString : m_FailString;
	}
}
