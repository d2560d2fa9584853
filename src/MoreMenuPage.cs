/*
 * Builds and runs the "more" menu page: a title, a column of large buttons leading to goals,
 * collection, friend challenges and a spin-the-wheel overlay, and a row of small shortcut buttons.
 * Start reads which of the optional buttons to hide and then builds every control once. Each
 * Enable recomputes lock, notification and visibility state in RefreshPage and re-lays out the
 * shortcut row in UpdatePage. The whole page is disabled while a popup box or the spin-the-wheel
 * overlay is up and enabled again when it closes, and Listen routes the widget bar's Back either
 * to closing the overlay or to the previous page.
 */
using UnityEngine;

public class MoreMenuPage : NewMenuPage
{
	#region parameters
	
	/// <summary>
	/// Pages reached through GoToPage from the goals, collection and friend challenges buttons.
	/// </summary>
	public NewMenuPage m_GoalsMenuPage;
	public NewMenuPage m_CollectionMenuPage;
	public NewMenuPage m_FriendChallengesMenuPage;
	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_SolidRenderer;
	public NuiControlRenderer m_GothicFontRenderer;
	public NuiControlRenderer m_StencilFontRenderer;
	
	#endregion
	
	#region member variables
	
	private NuiContainer m_RootContainer;
	private NuiContainer m_ForegroundContainer;
	
	private NuiContainer m_ButtonsContainer;
	private NuiContainer m_ShortcutsContainer;
	
	private NuiButton m_ChallengesButton;
	private NuiButton m_CollectionButton;
	private NuiButton m_FriendChallengesButton;
	private NuiButton m_STWButton;
	private NuiPicture m_ChallengesNotificationPicture;
	
	private NuiButton m_OpenFeintButton;
	private NuiButton m_GameCenterButton;
	private NuiButton m_AchievementsButton;
	private NuiButton m_SettingsButton;
	private NuiButton m_MelsarenButton;
	
	private NuiText m_TitleText;
	private NuiText m_ChallengesText;
	private NuiText m_CollectionText;
	
	private NuiText m_ChallengesNotificationText;
	
	private InfoBar m_InfoBar;
	
	/// <summary>
	/// Set once in Start and read on each RefreshPage; hiding friend challenges also moves the
	/// spin-the-wheel button up into its slot.
	/// </summary>
	private bool m_FriendChallengesButtonHidden = false;
	private bool m_SpinTheWheelButtonHidden = false;
	
	#endregion
	
	#region constants
	
	private float m_ButtonDepth = Dravevia.UIDEPTH.W;
	private float m_NotificationDepth = Dravevia.UIDEPTH.V;
	private float m_TextDepth = Dravevia.UIDEPTH.U;
	
	/// <summary>
	/// Negative letter spacing shared by the title and every button label, whichever font renderer
	/// draws them.
	/// </summary>
	private float m_GothicSpacing = -2.0f;
	
	#endregion
	
	#region overridden implementation functions
	
	protected override void Start()
	{
		// Debug builds show both optional buttons; other builds hide a button when its config
		// integer is anything but 0.
		if (Debug.isDebugBuild == true)
		{
			m_FriendChallengesButtonHidden = false;
			m_SpinTheWheelButtonHidden = false;
		}
		else
		{
	 		if (Dravevia.ConfigHandler.GetInt("FriendChallengesButtonHidden") == 0)
	 		{
	 			m_FriendChallengesButtonHidden = false;	
	 		}
	 		else
	 		{
	 			m_FriendChallengesButtonHidden = true;	
	 		}
	 		
	 		if (Dravevia.ConfigHandler.GetInt("SpinTheWheelButtonHidden") == 0)
	 		{
	 			m_SpinTheWheelButtonHidden = false;	
	 		}
	 		else
	 		{
	 			m_SpinTheWheelButtonHidden = true;	
	 		}
		
		}

		// Runs after both branches, so the friend challenges flag is true in every build.
		m_FriendChallengesButtonHidden = true;	
		
		// The controls must exist before the listener is set up, since broadcasts reach Listen,
		// which dereferences m_Root and the overlay.
		CreatePage();
		
		m_BroadcastListenerHelper = new BroadcastListenerHelper
		(
			BroadcastManager.comp,
			this,
			new string[] {"PopupBoxBroadcast", "WidgetBarBroadcast"}
		);
		
		base.Start();
	}
	
	private void CreatePage()
	{
		m_InfoBar = gameObject.GetComponent<InfoBar>();
		
		m_RootContainer = NuiContainer.Create("container", Vector2.zero);
		m_RootContainer.parent = m_Root;
		
		CreateForeground();
	}
	
	/// <summary>
	/// Each condition below can only tighten or loosen the lock in turn, so their order decides the
	/// outcome; the everything-open check comes last and overrides the rest.
	/// </summary>
	private void RefreshPage()
	{
		int[] activeGoals = Goals.GetActiveGoals();
		int numActiveGoals = activeGoals.Length;
		m_ChallengesNotificationPicture.hiddenRecursive = numActiveGoals == 0;
		if (numActiveGoals > 0)
		{
			// The badge holds a single character: 1 to 9 shows the count, and 10 or more shows
			// "!", so 12 active goals displays "!".
			m_ChallengesNotificationText.text = numActiveGoals < 10 ? numActiveGoals.ToString() : "!";
		}
		
		//set the locked state of the challenges button
		bool challengesLocked = false;
		// Locked until PlayerProgress reports goal set 0 as beaten (any non-zero result).
		if (PlayerProgress.GetHasPlayerBeatenGoals(0) == 0) // check whether the player has completed onslaught yet
		{
			challengesLocked = true;
		}
		else 
		{
			int firstActiveGoalId = Goals.GetFirstActiveGoalNumber(); 
			// Even after that, the button stays locked while the first active goal number is 1, 2
			// or 3.
			if ( firstActiveGoalId == 1
			  || firstActiveGoalId == 2
			  || firstActiveGoalId == 3 )
			{
				challengesLocked = true;
			}
		}
		
		// With no active goals the button is locked whatever the checks above decided.
		if (numActiveGoals == 0) // just in case
		{
			challengesLocked = true;
		}
		
		if (PlayerProgress.GetEverythingOpen() == 1 ) // just for dev purposes
		{
			challengesLocked = false;	
		}
		
		m_ChallengesButton.locked = challengesLocked;
		
		//hide the challenges notification if the challenges mode is locked
		if (challengesLocked)
		{
			m_ChallengesNotificationPicture.hiddenRecursive = true;
		}
		
		if (m_FriendChallengesButtonHidden)
		{
			m_FriendChallengesButton.hiddenRecursive = true;	
		}
		
		if (m_SpinTheWheelButtonHidden)
		{
			m_STWButton.hiddenRecursive = true;	
		}
		else
		{
			// With friend challenges hidden, spin the wheel takes its y of -260 instead of -390,
			// closing the gap in the column.
			if (m_FriendChallengesButtonHidden)
			{
				m_STWButton.localPositionY = m_FriendChallengesButton.localPositionY;
			}
		}
	}
	
	/// <summary>
	/// Lays the shortcut row out left to right from x 0 in steps of 115, relative to the shortcuts
	/// container at (230, -250). With GameCircle ready: that button at 0, settings at 115, the logo
	/// button at 230. Otherwise the first slot is skipped by half a step: settings at 57.5, logo at
	/// 172.5.
	/// </summary>
	private void UpdatePage()
	{
		float buttonSpacing = 115;
		float buttonX = 0;
		
		if (AndroidUtils.isGameCircleReady)
		{
			m_OpenFeintButton.hidden = false;
			m_OpenFeintButton.localPosition = new Vector2(buttonX, 0.0f);
			buttonX += buttonSpacing;
		}
		else
		{
			m_OpenFeintButton.hidden = true;
			buttonX += buttonSpacing/2.0f;
		}
		
		// These two buttons are created and wired but hidden here on every enable, so they take no
		// slot in the row.
		m_GameCenterButton.hidden = true;
		m_AchievementsButton.hidden = true;
		
		m_SettingsButton.hidden = false;
		m_SettingsButton.localPosition = new Vector2(buttonX, 0.0f);
		buttonX += buttonSpacing;
			
		m_MelsarenButton.hidden = false;
		m_MelsarenButton.localPosition = new Vector2(buttonX, 0.0f);
		buttonX += buttonSpacing;
		
		m_MelsarenButton.hidden = true; //because i cant figure out the member variable creation for Melsaren logo
	}

	public override void Enable()
	{
		// The base enable runs first, then page state is recomputed from current progress, since
		// goals and flags may have changed while the page was away.
		base.Enable();
		
		RefreshPage();
		
		UpdatePage();
		
		m_InfoBar.Enable();
	}

	public override void Disable()
	{
		// Mirrors Enable in reverse: the info bar is switched off before the base page.
		m_InfoBar.Disable();
		base.Disable();
	}
	
	#endregion
	
	#region member functions

	private void CreateForeground()
	{
		m_ForegroundContainer = NuiContainer.Create("foreground", new Vector2(0, 0));
		m_ForegroundContainer.parent = m_RootContainer;
		
		NuiControlRenderer renderer;
		Vector2 vector2;
		// Title
		renderer = m_GothicFontRenderer;
		vector2 = new Vector2(0.6f,0.6f);
		m_TitleText = NuiText.Create
		(
			"title",
			renderer,
			new Vector2(500.0f, 290.0f),
			Dravevia.TextHandler.GetString("moreMess"),
			vector2,
			Color.gray,
			m_TextDepth
		);
		m_TitleText.horizontalAnchor = Nui.HorizontalAnchor.Left;
		m_TitleText.spacing = m_GothicSpacing;
		m_TitleText.parent = m_ForegroundContainer;

		CreateShortcuts();
		CreateMainButtons();
	}
	
	private void CreateShortcuts()
	{
		NuiControlRenderer renderer = m_BlendRenderer;

		m_ShortcutsContainer = NuiContainer.Create("shorcuts", new Vector2(230, -250));
		m_ShortcutsContainer.parent = m_ForegroundContainer;		
		
		// OpenFeint
		if (AndroidUtils.isAmazonBuild)
		{
			m_OpenFeintButton = NuiButton.Create
			(
				"openfeint button",
				renderer,
				Vector2.zero,
				"Button_GameCircle_Normal.png",
				"Button_GameCircle_Pressed.png",
				m_ButtonDepth
			);
		}
		else
		{
			m_OpenFeintButton = NuiButton.Create
			(
				"openfeint button",
				renderer,
				Vector2.zero,
				"Button_OpenFeint_Normal.png",
				"Button_OpenFeint_Pressed.png",
				m_ButtonDepth
			);
		}		
		
		m_OpenFeintButton.upTouchOffset = new Nui.TouchOffset(3.0f);
		m_OpenFeintButton.downTouchOffset = m_OpenFeintButton.upTouchOffset;
		
		m_OpenFeintButton.parent = m_ShortcutsContainer;
		// The same button serves both store builds: its image and its action depend on
		// isAmazonBuild, and achievements are brought up to date before either dashboard opens.
		m_OpenFeintButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
    	{
			Achievements.MakeSureAchievementsUptoDate();
			
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			if (AndroidUtils.isAmazonBuild)
			{
				GameCircle.showAchievementsOverlay();
			}
			else
			{
				OF.LaunchDashboard(OpenFeint.eDashboardPage.Main);
			}
			
    	};
	
		// Game center
		m_GameCenterButton = NuiButton.Create
		(
			"gamecenter button",
			renderer,
			Vector2.zero,
			"Button_GameCenterLeaderboard_Normal.png",
			"Button_GameCenterLeaderboard_Pressed.png",
			m_ButtonDepth
		);
		
		m_GameCenterButton.upTouchOffset = new Nui.TouchOffset(3.0f);
		m_GameCenterButton.downTouchOffset = m_GameCenterButton.upTouchOffset;
		
		m_GameCenterButton.parent = m_ShortcutsContainer;
		m_GameCenterButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
    	{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			GameCenter.instance.ShowLeaderboards();
			GameCircle.showAchievementsOverlay();
    	};
		
		// Achievements
		m_AchievementsButton = NuiButton.Create
		(
			"achievements button",
			renderer,
			Vector2.zero,
			"Button_Achievements_Normal.png",
			"Button_Achievements_Pressed.png",
			m_ButtonDepth
		);
		
		m_AchievementsButton.upTouchOffset = new Nui.TouchOffset(5.0f);
		m_AchievementsButton.downTouchOffset = m_AchievementsButton.upTouchOffset;
		
		m_AchievementsButton.parent = m_ShortcutsContainer;
		m_AchievementsButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
    	{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			Achievements.MakeSureAchievementsUptoDate();
			GameCenter.instance.ShowAchievements();
    	};

		// Settings
		m_SettingsButton = NuiButton.Create
		(
			"settings button",
			renderer,
			Vector2.zero,
			"Button_Settings_Normal.png",
			"Button_Settings_Pressed.png",
			m_ButtonDepth
		);
		
		m_SettingsButton.upTouchOffset = new Nui.TouchOffset(3.0f);
		m_SettingsButton.downTouchOffset = m_SettingsButton.upTouchOffset;
		
		m_SettingsButton.parent = m_ShortcutsContainer;
		m_SettingsButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
    	{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			// The page disables itself before the settings menu opens over it.
			Disable();
			SettingsMenu.comp.Open();
    	};
		

		// EVLEDEX
		renderer = m_BlendRenderer;
		m_MelsarenButton = NuiButton.Create
		(
			"evledex button",
			renderer,
			Vector2.zero,
			"Button_EvledexLogo_Normal.png",
			"Button_EvledexLogo_Pressed.png",
			m_ButtonDepth
		);
		
		m_MelsarenButton.upTouchOffset = new Nui.TouchOffset(5.0f);
		m_MelsarenButton.downTouchOffset = m_MelsarenButton.upTouchOffset;
		
		m_MelsarenButton.parent = m_ShortcutsContainer;
		m_MelsarenButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
    	{
			// Plays the locked clip rather than the select clip used by the other buttons.
			UIAudio.comp.Play(UIAudio.Clip.DefaultLocked);
			MoreFromTheEVLEDEX.instance.Show();
			
    	};

	}
	
	/// <summary>
	/// Stacks four buttons in the buttons container at (280, 160), starting at y 0 and stepping
	/// -130: challenges 0, collection -130, friend challenges -260, spin the wheel -390. Labels and
	/// the notification badge are created afterwards and parented to these buttons.
	/// </summary>
	private void CreateMainButtons()
	{
		NuiControlRenderer renderer;
		
		NuiControlRenderer blend = m_BlendRenderer;
		
		m_ButtonsContainer = NuiContainer.Create("buttons", new Vector2(280, 160));
		m_ButtonsContainer.parent = m_ForegroundContainer;
		
		float xPos = 0;
		float yPos = 0;
		float step = -130;
		
		m_ChallengesButton = NuiButton.Create
			(
				"challenges button",
				blend,
				new Vector2(xPos, yPos),
				"GreenButton_Normal.png",
				"GreenButton_Pressed.png",
				"ButtonGray_880x192_Normal.png",
				m_ButtonDepth
			);
		m_ChallengesButton.horizontalAnchor = Nui.HorizontalAnchor.Centre;
		
		// The same touch offset object is assigned to both up and down offsets.
		m_ChallengesButton.downTouchOffset = m_ChallengesButton.upTouchOffset = new Nui.TouchOffset(15.0f);
		
		m_ChallengesButton.parent = m_ButtonsContainer;
		m_ChallengesButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
    	{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			GoToPage(m_GoalsMenuPage);
    	};
		
		yPos += step;
		
		
		
		m_CollectionButton = NuiButton.Create
			(
				"collection button",
				blend,
				new Vector2(xPos, yPos),
				"GreenButton_Normal.png",
				"GreenButton_Pressed.png",
				"ButtonGray_880x192_Normal.png",
				m_ButtonDepth
			);
		m_CollectionButton.horizontalAnchor = Nui.HorizontalAnchor.Centre;
		
		m_CollectionButton.downTouchOffset = m_CollectionButton.upTouchOffset = new Nui.TouchOffset(15.0f);
		
		m_CollectionButton.parent = m_ButtonsContainer;
		m_CollectionButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
    	{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			GoToPage(m_CollectionMenuPage);
    	};
		
		//challenge notification
		m_ChallengesNotificationPicture = NuiPicture.Create
		(
			"notification",
			blend,
			new Vector2(-220, 0),
			"Alert_Normal.png",
			m_NotificationDepth
		);
			
		// Parented to the challenges button so it sits at its left edge, and so RefreshPage can
		// hide the badge together with its count text.
		m_ChallengesNotificationPicture.parent = m_ChallengesButton;
		
		// Friend challenges button
		
		yPos += step;
		
		
		m_FriendChallengesButton = NuiButton.Create
			(
				"friend challenges button",
				blend,
				new Vector2(xPos, yPos),
				"GreenButton_Normal.png",
				"GreenButton_Pressed.png",
				"ButtonGray_880x192_Normal.png",
				m_ButtonDepth
			);
			
		m_FriendChallengesButton.horizontalAnchor = Nui.HorizontalAnchor.Centre;
		
		m_FriendChallengesButton.downTouchOffset = m_FriendChallengesButton.upTouchOffset = new Nui.TouchOffset(15.0f);
		
		m_FriendChallengesButton.parent = m_ButtonsContainer;
		m_FriendChallengesButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
    	{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			
			// The login state picks which broadcast is queued, but the page switch below happens
			// either way.
			if (data_structures.haveWeLoggedIn())
			{
				BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.RefreshChallengeList));
			}
			else
			{
				BroadcastManager.comp.QueueBroadcast( new UIBroadcast( UIBroadcast.Content.FacebookLogin ) );
			}
			
			GoToPage(m_FriendChallengesMenuPage);
    	};

		// Spin the wheel button
		
		yPos += step;
		
		
		m_STWButton = NuiButton.Create
			(
				"spin the wheel",
				blend,
				new Vector2(xPos, yPos),
				"GreenButton_Normal.png",
				"GreenButton_Pressed.png",
				"ButtonGray_880x192_Normal.png",
				m_ButtonDepth
			);
			
		m_STWButton.horizontalAnchor = Nui.HorizontalAnchor.Centre;
		
		m_STWButton.downTouchOffset = m_STWButton.upTouchOffset = new Nui.TouchOffset(15.0f);
		
		m_STWButton.parent = m_ButtonsContainer;
		m_STWButton.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
    	{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			
			// The page stays disabled while the overlay is up; OnEvent undoes both the disable and
			// this subscription when the overlay reports Hide, so each press adds one handler that
			// is removed once.
			m_Root.disabledRecursive = true;
			STW.onEvent += OnEvent;
			STW.instance.Show(0);
			
    	};
		
		// Text
		renderer = m_StencilFontRenderer;

		// This 0.65 is overwritten before any use; all the labels below are built at 0.55.
		float fontSize = 0.65f;

		fontSize = 0.55f;
		m_ChallengesText = NuiText.Create
		(
			"text",
			renderer,
			new Vector2(-180, 27),
			Dravevia.TextHandler.GetString("challengesMess"),
			fontSize,
			Color.white,
			m_TextDepth
		);
		m_ChallengesText.horizontalAnchor = Nui.HorizontalAnchor.Right;
		m_ChallengesText.spacing = m_GothicSpacing;
		m_ChallengesText.parent = m_ChallengesButton;
		
		m_CollectionText = NuiText.Create
		(
			"text",
			renderer,
			new Vector2(-180, 27),
			Dravevia.TextHandler.GetString("collectionMess"),
			fontSize,
			Color.white,
			m_TextDepth
		);
		m_CollectionText.horizontalAnchor = Nui.HorizontalAnchor.Right;
		m_CollectionText.spacing = m_GothicSpacing;
		m_CollectionText.parent = m_CollectionButton;
		
		fontSize = 0.55f;
		NuiText t;
		t = NuiText.Create
		(
			"text",
			renderer,
			new Vector2(-180, 27),
			Dravevia.TextHandler.GetString("socialplayMess"),
			fontSize,
			Color.white,
			m_TextDepth
		);
		t.horizontalAnchor = Nui.HorizontalAnchor.Right;
		t.spacing = m_GothicSpacing;
		t.parent = m_FriendChallengesButton;
		
		t = NuiText.Create
		(
			"text",
			renderer,
			new Vector2(-180, 27),
			Dravevia.TextHandler.GetString("spinthewheelMess"),
			fontSize,
			Color.white,
			m_TextDepth
		);
		t.horizontalAnchor = Nui.HorizontalAnchor.Right;
		t.spacing = m_GothicSpacing;
		t.parent = m_STWButton;
		
		fontSize = 0.55f;
		m_ChallengesNotificationText = NuiText.Create
		(
			"text",
			renderer,
			new Vector2(0, 25),
			"!",
			fontSize,
			Color.white,
			m_TextDepth
		);
		m_ChallengesNotificationText.horizontalAnchor = Nui.HorizontalAnchor.Centre;
		m_ChallengesNotificationText.spacing = m_GothicSpacing;
		// The count text is a child of the badge picture, so hiding the badge hides the count.
		m_ChallengesNotificationText.parent = m_ChallengesNotificationPicture;
	
	}
	
	private void OnEvent(STW.Event e)
	{
		if (e == STW.Event.Hide)
		{
			m_Root.disabledRecursive = false;
			STW.onEvent -= OnEvent;
		}
	}
	
	/// <summary>
	/// Handles both subscribed broadcast names and returns false for every broadcast.
	/// </summary>
	public override bool Listen(IBroadcast broadcast)
	{
		if (broadcast.name == "PopupBoxBroadcast")
		{
			// Popup events are ignored while the overlay is showing, so closing a popup cannot
			// re-enable the page underneath the overlay.
			if (STW.instance.hidden == true)
			{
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
		
		}
		else if (broadcast.name == "WidgetBarBroadcast")
		{
			WidgetBarBroadcast.Content content = (WidgetBarBroadcast.Content)(int)broadcast.content;
			if (content == WidgetBarBroadcast.Content.Back)
			{
				// Back closes the overlay first when it is up, and only leaves the page when it is
				// already hidden.
				if (STW.instance.hidden == true)
				{
					PreviousPage();
				}
				else
				{
					STW.instance.Hide();
				}
				
			}
			
		}
		return false;
	}
	
	#endregion
}
