/*
 * Lets the player pick a steering control type and, for the accelerometer, a sensitivity, working
 * on local copies of both values. Enable loads the copies from Settings, the buttons change only
 * the copies and redraw through UpdatePage, and nothing is written back until the widget bar's
 * Back, which stores both values, flags progress for saving and returns to the previous page. A
 * popup box disables the page while it is shown.
 */
using UnityEngine;

public class NewSettingsMenuPage : NewMenuPage
{
	#region parameters
	
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_Renderer;
	
	#endregion

	#region member variables
	
	private NuiContainer m_RootContainer;
	
	private NuiMultilineText m_Title;
	private NuiTextButton m_Touch;
	private NuiTextButton m_TouchAndDrag;
	private NuiTextButton m_Accelerometer;
	
	private NuiContainer m_SensitivityContainer;
	private NuiTextButton m_Minus;
	private NuiTextButton m_Plus;
	private NuiText m_Sensitivity;
	
	private NuiSlider m_SensitivitySlider;
	
	private Settings.ControlType m_ControlType;
	private float m_SensitivityValue;
	
	#endregion
	
	#region overridden implementation
	
	protected override void Start()
	{
		// Unlike the more menu, this page attaches its listener itself, before any control is
		// built.
		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[]{"PopupBoxBroadcast", "WidgetBarBroadcast", "StoreBroadcast"});
		m_BroadcastListenerHelper.Attach();
		
		m_RootContainer = NuiContainer.Create("root container", Vector2.zero);
		m_RootContainer.parent = m_Root;

		CreatePage();
		
		base.Start();
	}
	
	#endregion
	
	#region member functions
	
	private void CreatePage()
	{
		// The same three-colour array is passed to every text button on the page.
		Color[] c = new Color[]{Color.white, Color.white, Color.black};
	
		m_Title = NuiMultilineText.Create
		(
			null,
			m_GothicFontRenderer,
			new Vector2(0.0f, 280.0f),
			"STEERING CONTROL\n(TOUCH TEXT BELOW TO SET)",
			0.6f,
			Color.cyan,
			Dravevia.UIDEPTH.T
		);
		m_Title.parent = m_RootContainer;
		
		m_Touch = NuiTextButton.Create
	    (
			null,
			m_GothicFontRenderer,
			new Vector2(0.0f, 150.0f),
			"TOUCH",
			1.3f,
			c,
			Dravevia.UIDEPTH.T
		);
		m_Touch.parent = m_RootContainer;
		m_Touch.onTouchEnded += delegate(NuiTextButton sender, CustomTouch touch)
		{
			// Selecting a type only updates the local copy and the highlight; Settings is
			// untouched until Back.
			m_ControlType = Settings.ControlType.TouchButtons;
			UpdatePage();
		};
		m_Touch.upTouchOffset = new Nui.TouchOffset(15.0f);
		m_Touch.downTouchOffset = m_Touch.upTouchOffset;
		
		m_TouchAndDrag = NuiTextButton.Create
	    (
			null,
			m_GothicFontRenderer,
			new Vector2(0.0f, 30.0f),
			"TOUCH & DRAG",
			1.3f,
			c,
			Dravevia.UIDEPTH.T
		);
		m_TouchAndDrag.parent = m_RootContainer;
		m_TouchAndDrag.onTouchEnded += delegate(NuiTextButton sender, CustomTouch touch)
		{
			m_ControlType = Settings.ControlType.TouchAndDrag;
			UpdatePage();
		};
		m_TouchAndDrag.upTouchOffset = new Nui.TouchOffset(15.0f);
		m_TouchAndDrag.downTouchOffset = m_TouchAndDrag.upTouchOffset;
		
		m_Accelerometer = NuiTextButton.Create
	    (
			null,
			m_GothicFontRenderer,
			new Vector2(0.0f, -90.0f),
			"ACCELEROMETER",
			1.3f,
			c,
			Dravevia.UIDEPTH.T
		);
		m_Accelerometer.parent = m_RootContainer;
		m_Accelerometer.onTouchEnded += delegate(NuiTextButton sender, CustomTouch touch)
		{
			m_ControlType = Settings.ControlType.Accelerometer;
			UpdatePage();
		};
		m_Accelerometer.upTouchOffset = new Nui.TouchOffset(15.0f);
		m_Accelerometer.downTouchOffset = m_Accelerometer.upTouchOffset;
		
		m_SensitivityContainer = NuiContainer.Create(null, new Vector2(0.0f, -150.0f));
		// Parented to the accelerometer button, so the sensitivity row sits 150 units below it, at
		// y -240 on the page.
		m_SensitivityContainer.parent = m_Accelerometer;
		
		m_Minus = NuiTextButton.Create
	    (
			null,
			m_GothicFontRenderer,
			new Vector2(-200.0f, 0.0f),
			"LESS",
			1.0f,
			c,
			Dravevia.UIDEPTH.T
		);
		m_Minus.parent = m_SensitivityContainer;
		m_Minus.onTouchEnded += delegate(NuiTextButton sender, CustomTouch touch)
		{
			float value = m_SensitivityValue;
			// Steps of 0.1 clamped to the range 0 to 1: from 0.05 the result is 0, and pressing
			// again stays at 0.
			m_SensitivityValue = Mathf.Clamp01(value - 0.1f);
			UpdatePage();
		};
		m_Minus.upTouchOffset = new Nui.TouchOffset(40.0f);
		m_Minus.downTouchOffset = m_Minus.upTouchOffset;
		
		m_Plus = NuiTextButton.Create
	    (
			null,
			m_GothicFontRenderer,
			new Vector2(200.0f, 0.0f),
			"MORE",
			1.0f,
			c,
			Dravevia.UIDEPTH.T
		);
		m_Plus.parent = m_SensitivityContainer;
		m_Plus.onTouchEnded += delegate(NuiTextButton sender, CustomTouch touch)
		{
			float value = m_SensitivityValue;
			// From 0.95 this gives 1.05, clamped to 1, which UpdatePage shows as "1.00".
			m_SensitivityValue = Mathf.Clamp01(value + 0.1f);
			UpdatePage();
		};
		m_Plus.upTouchOffset = new Nui.TouchOffset(40.0f);
		m_Plus.downTouchOffset = m_Plus.upTouchOffset;
		
		m_Sensitivity = NuiText.Create
		(
			null,
			m_GothicFontRenderer,
			new Vector2(0.0f, 0.0f),
			string.Empty,
			1.0f,
			Color.white,
			Dravevia.UIDEPTH.T
		);
		m_Sensitivity.parent = m_SensitivityContainer;
	}
	
	/// <summary>
	/// The selected control type is drawn red and the other two white, with the down colour
	/// matching the up colour so a press does not change the highlight.
	/// </summary>
	private void UpdatePage()
	{
		Color red = Color.red;
		Color white = Color.white;
	
		m_Touch.upColour = (m_ControlType == Settings.ControlType.TouchButtons) ? red : white;
		m_TouchAndDrag.upColour = (m_ControlType == Settings.ControlType.TouchAndDrag) ? red : white;
		m_Accelerometer.upColour = (m_ControlType == Settings.ControlType.Accelerometer) ? red : white;
		
		m_Touch.downColour = m_Touch.upColour;
		m_TouchAndDrag.downColour = m_TouchAndDrag.upColour;
		m_Accelerometer.downColour = m_Accelerometer.upColour;
		
		// The sensitivity row is visible only when the accelerometer is selected, and its text is
		// refreshed only then.
		m_SensitivityContainer.hiddenRecursive = (m_ControlType != Settings.ControlType.Accelerometer);
		
		if (m_SensitivityContainer.hidden == false)
		{
			float value = m_SensitivityValue;
			m_Sensitivity.text = value.ToString("F2");
		}
	}
	
	public override void Enable()
	{
		// Loaded before base.Enable and UpdatePage so the first draw shows the stored values
		// rather than stale ones from an earlier visit.
		m_ControlType = Settings.comp.controlType;
		m_SensitivityValue = Settings.comp.accelerometerSensitivity;
		
		base.Enable();
		UpdatePage();
	}
	
	public override void Disable()
	{
		base.Disable();
	}
	
	public override bool Listen(IBroadcast broadcast)
	{
		if (broadcast.name == "PopupBoxBroadcast")
		{
			// Unlike the more menu, popups disable and re-enable this page with no other
			// condition.
			PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content)broadcast.content;
			if (content.action == PopupBoxBroadcast.Action.Shown)
			{
				m_Root.disabledRecursive = true;	
			}
			else if (content.action == PopupBoxBroadcast.Action.Closed)
			{
				m_Root.disabledRecursive = false;
			}
		
		}		
		else if (broadcast.name == "WidgetBarBroadcast")
		{
			WidgetBarBroadcast.Content content = (WidgetBarBroadcast.Content)(int)broadcast.content;
			if (content == WidgetBarBroadcast.Content.Back)
			{
				// Back is the only place the edited values reach Settings, so leaving the page
				// another way keeps the old settings.
				Settings.comp.controlType = m_ControlType;
				Settings.comp.accelerometerSensitivity = m_SensitivityValue;
				
				PlayerProgress.SetNeedToSave(1);
				PreviousPage();	
			}
			
		}


		
		
		return false;
	}
	
	#endregion
}
