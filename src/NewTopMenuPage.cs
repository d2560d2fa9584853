using UnityEngine;
using System.Collections;
using Dravevia;

/// <summary>
/// The main menu's top page: quick play (QuickPlay, on this object) on the left, the stunts, store,
/// friend challenges and more buttons on the right, and the seasonal decoration (Xmas, also on this
/// object). On its first showing after the front end loads it opens the start-of-visit popups: the
/// update nag, the daily reward (then the daily free spin on the wheel once goal 19 is beaten), or
/// else the tip of the day on the session's first visit, or the Stig rewards promotion on a later one.
/// </summary>
public class NewTopMenuPage : NewMenuPage
{
	public NewMenuPage m_MoreMenuPage;
	public NewMenuPage m_StigStoreMenuPage;
	public NewMenuPage m_DebugMenuPage;
	public NagPopupBox m_NagPopupBox;
	public WelcomeBackPopupBox m_WelcomeBackPopupBox;
	public TipOfTheDayPopupBox m_TipOfTheDayPopupBox;
	public StigRewardsPopup m_StigRewardsPopup;
	/// <summary>
	/// On its own object, which is kept inactive until the lessons are shown.
	/// </summary>
	public Lessons m_Lessons;
	public NuiControlRenderer m_BlendRenderer;
	public NuiControlRenderer m_StencilFontRenderer;

	enum QuickPlayAction
	{
		StuntSelect,
		StageSelect,
		Garage,
		Stunt
	}

	// Once per session.
	static bool s_NagShown;
	static bool s_TipShown;
	static bool s_StigRewardsShown;

	// The daily free spin on the wheel, given once goal 19 is beaten (MainMenu also welcomes a
	// player who has beaten it but not seen the wheel; quick play always offers that goal).
	static readonly int DailyFreeSpins = 1;
	static readonly int WheelGoal = 19;

	private QuickPlay m_QuickPlay;
	private Xmas m_Xmas;
	private NuiButton m_FriendChallengesButton;
	private bool m_FriendChallengesButtonHidden;
	private bool m_Started;
	private bool m_EnableRequested;
	private bool m_PopupsChecked;
	private bool m_WheelOpen;
	private QuickPlayAction m_QuickPlayAction;

	protected override void Awake()
	{
		base.Awake();
		// Lessons shows itself as soon as it starts, so it waits inactive until quick play needs it.
		if (m_Lessons != null && m_Lessons.gameObject != gameObject)
		{
			m_Lessons.gameObject.active = false;
		}
	}

	protected override void Start()
	{
		m_QuickPlay = GetComponent<QuickPlay>();
		m_QuickPlay.onPlayButtonClicked += OnQuickPlay;
		m_Xmas = GetComponent<Xmas>();
		STW.onEvent += OnSTWEvent;

		m_NagPopupBox.onBack += delegate { m_NagPopupBox.Close(); };
		m_WelcomeBackPopupBox.onBack += delegate { m_WelcomeBackPopupBox.Close(); };
		m_TipOfTheDayPopupBox.onBack += delegate { m_TipOfTheDayPopupBox.Close(); };
		m_StigRewardsPopup.onBack += delegate { m_StigRewardsPopup.Close(); };
		m_StigRewardsPopup.onButtonPressed += delegate(int button)
		{
			m_StigRewardsPopup.Close();
			if (button == StigRewardsPopup.GoThereNow)
			{
				StigRewards.instance.GoThereNow();
			}
			else if (button == StigRewardsPopup.DontShowAgain)
			{
				StigRewards.instance.DontShowAgain();
			}
		};

		// As MoreMenuPage: release builds may hide friend challenges through config.
		m_FriendChallengesButtonHidden = !Debug.isDebugBuild && ConfigHandler.GetInt("FriendChallengesButtonHidden") != 0;

		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, new string[] { "PopupBoxBroadcast" });

		CreatePage();

		base.Start();

		// MainMenu may have asked for the page before it was built.
		m_Started = true;
		if (m_EnableRequested)
		{
			Enable();
		}
	}

	protected override void OnDestroy()
	{
		STW.onEvent -= OnSTWEvent;
		base.OnDestroy();
	}

	private void CreatePage()
	{
		NuiContainer buttons = NuiContainer.Create("buttons", new Vector2(280, 160));
		buttons.parent = m_Root;

		CreateButton(buttons, "stunts button", 0, "stuntsMess", delegate
		{
			GoToPage(MainMenu.comp.m_StuntSelectPage);
		});
		CreateButton(buttons, "store button", 1, "stigstoreMess", delegate
		{
			GoToPage(m_StigStoreMenuPage);
		});
		m_FriendChallengesButton = CreateButton(buttons, "friend challenges button", 2, "socialplayMess", delegate
		{
			// As MoreMenuPage's button: a player who has not logged in goes through the login.
			if (data_structures.haveWeLoggedIn())
			{
				BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.RefreshChallengeList));
			}
			else
			{
				BroadcastManager.comp.QueueBroadcast(new UIBroadcast(UIBroadcast.Content.FacebookLogin));
			}
			GoToPage(MainMenu.comp.m_FCSelectPage);
		});
		CreateButton(buttons, "more button", 3, "moreMess", delegate
		{
			GoToPage(m_MoreMenuPage);
		});

		if (Debug.isDebugBuild && m_DebugMenuPage != null)
		{
			NuiTextButton debug = NuiTextButton.Create("debug button", m_StencilFontRenderer, new Vector2(-500, -300), "DEBUG", 0.4f, new Color[] { Color.gray, Color.white, Color.gray }, UIDEPTH.T);
			debug.parent = m_Root;
			debug.onTouchEnded += delegate(NuiTextButton sender, CustomTouch touch)
			{
				UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
				GoToPage(m_DebugMenuPage);
			};
		}
	}

	private NuiButton CreateButton(NuiContainer container, string name, int slot, string textKey, System.Action action)
	{
		NuiButton button = NuiButton.Create(name, m_BlendRenderer, new Vector2(0, -115 * slot), "GreenButton_Normal.png", "GreenButton_Pressed.png", "ButtonGray_880x192_Normal.png", UIDEPTH.W);
		button.downTouchOffset = button.upTouchOffset = new Nui.TouchOffset(15.0f);
		button.parent = container;
		button.onTouchEnded += delegate(NuiButton sender, CustomTouch touch)
		{
			UIAudio.comp.Play(UIAudio.Clip.DefaultSelect);
			action();
		};

		NuiText label = NuiText.Create("text", m_StencilFontRenderer, new Vector2(0, 30), TextHandler.GetString(textKey).ToUpper(), 0.6f, Color.white, UIDEPTH.U);
		label.spacing = -2;
		label.parent = button;
		return button;
	}

	//-------------------------------------------------------------------
	public override void Enable()
	{
		// Back at the top, a friend challenge is over (as Game.ShowFrontEnd has it).
		Game.comp.selectedFC = -1;
		if (!m_Started)
		{
			m_EnableRequested = true;
			return;
		}
		base.Enable();
		m_FriendChallengesButton.hiddenRecursive = m_FriendChallengesButtonHidden;
		StartCoroutine(EnableCR());
	}

	public override void Disable()
	{
		if (m_Started)
		{
			SetPartsEnabled(false);
		}
		base.Disable();
	}

	/// <summary>
	/// QuickPlay and Xmas build their controls in their own Start, so they are enabled a frame
	/// later, once every Start of the scene has run.
	/// </summary>
	private IEnumerator EnableCR()
	{
		yield return null;
		if (m_Root.hidden)
		{
			yield break;
		}
		SetPartsEnabled(true);
		if (!m_PopupsChecked)
		{
			yield return StartCoroutine(StartOfVisitCR());
		}
	}

	private void SetPartsEnabled(bool on)
	{
		if (on)
		{
			m_QuickPlay.Enable();
			m_Xmas.Enable();
		}
		else
		{
			m_QuickPlay.Disable();
			m_Xmas.Disable();
		}
	}

	/// <summary>
	/// Runs once per front-end load, on the first visit that is still showing this page once the
	/// loading screen and any page change queued with the load are over.
	/// </summary>
	private IEnumerator StartOfVisitCR()
	{
		while (LoadingScreen.comp != null && LoadingScreen.comp.gameObject.active)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.1f);
		yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());
		if (m_Root.hidden || m_PopupsChecked)
		{
			yield break;
		}
		m_PopupsChecked = true;

		MainMenu menu = MainMenu.comp;
		if (menu.canShowNagPopupBox && !s_NagShown)
		{
			s_NagShown = true;
			yield return StartCoroutine(OpenAndWait(m_NagPopupBox));
		}

		if (menu.canShowWelcomePopupBox)
		{
			// The daily reward is given as the popup opens.
			menu.WelcomePopupBoxHasBeenShown();
			yield return StartCoroutine(OpenAndWait(m_WelcomeBackPopupBox));
			if (PlayerProgress.GetHasPlayerBeatenGoals(WheelGoal) == 1)
			{
				ShowWheel(DailyFreeSpins);
			}
		}
		else if (!s_TipShown)
		{
			s_TipShown = true;
			yield return StartCoroutine(OpenAndWait(m_TipOfTheDayPopupBox));
		}
		else if (!s_StigRewardsShown && StigRewards.instance != null && StigRewards.instance.CanShowPopupBox(m_StigRewardsPopup))
		{
			s_StigRewardsShown = true;
			if (m_StigRewardsPopup.Open())
			{
				StigRewards.instance.Promoted();
			}
		}
	}

	private IEnumerator OpenAndWait(PopupBox popupBox)
	{
		if (popupBox.Open())
		{
			yield return StartCoroutine(PopupBox.WaitUntilNoActivePopupBox());
		}
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// The wheel covers the page; MainMenu hides it again on back and restarts the decoration.
	/// </summary>
	private void ShowWheel(int freeSpins)
	{
		if (STW.instance == null || !STW.instance.hidden)
		{
			return;
		}
		m_WheelOpen = true;
		m_Root.disabledRecursive = true;
		m_Xmas.Disable();
		STW.instance.Show(freeSpins);
	}

	private void OnSTWEvent(STW.Event e)
	{
		// Showing the wheel also marks it as seen (PlayerProgress.SetSpinTheWheelWhichPrizeOn).
		if (e == STW.Event.Hide && m_WheelOpen)
		{
			m_WheelOpen = false;
			m_Root.disabledRecursive = false;
			WidgetBar.comp.backButtonHidden = !m_RequiresBackButton;
		}
	}

	//-------------------------------------------------------------------
	/// <summary>
	/// A player who has not completed a stunt yet sees the lessons for the chosen stunt first.
	/// </summary>
	private void OnQuickPlay()
	{
		m_QuickPlayAction = SelectQuickPlay();
		if (m_Lessons != null && m_QuickPlayAction != QuickPlayAction.StuntSelect && PlayerProgress.GetTotalStuntsCompleted() == 0)
		{
			ShowLessons();
		}
		else
		{
			ProceedQuickPlay();
		}
	}

	/// <summary>
	/// Selects what QuickPlay shows: the first active goal unless there is a fresh stunt (goal 19
	/// always), else the best stunt and stage to play next.
	/// </summary>
	private QuickPlayAction SelectQuickPlay()
	{
		Game game = Game.comp;
		game.selectedGoal = -1;
		game.selectedFC = -1;

		int goal = Goals.GetFirstActiveGoalNumber();
		if (goal != -1 && (goal == WheelGoal || !StuntDataManager.IsThereAFreshStunt()))
		{
			// As GoalsMenuPage plays a goal: its stunt, stage and class, in the garage.
			game.selectedStunt = StuntDataManager.FindStuntNumberFromScenarioName(Goals.GetGoalScenarioName(goal));
			game.selectedGroup = (uint)StuntDataManager.GetGroupNumForStunt((int)game.selectedStunt);
			game.selectedChallenge = (uint)Goals.GetChallengeNumber(goal);
			game.selectedCar = (uint)Goals.GetCarClass(goal);
			game.selectedGoal = goal;
			return QuickPlayAction.Garage;
		}

		int stunt;
		int stage;
		StuntDataManager.GetBestQuickPlayStuntAndStage(out stunt, out stage);
		if (stunt < 0 || stunt >= StuntDataManager.GetTotalNumberOfStunts())
		{
			return QuickPlayAction.StuntSelect;
		}
		game.selectedStunt = (uint)stunt;
		game.selectedGroup = (uint)StuntDataManager.GetGroupNumForStunt(stunt);
		if (stage == 3)
		{
			// The pro stage is played with a class the player picks.
			return QuickPlayAction.StageSelect;
		}

		// As StageSelectMenuPage: the first class the stage allows (utility otherwise), and the
		// garage only once the stage has its bronze.
		string scene = StuntDataManager.GetScene(stunt);
		int carClass = 2;
		for (int c = 1; c >= 0; c--)
		{
			if (StuntCarPartDataManager.IsChassisTypeAllowed(scene, stage, c))
			{
				carClass = c;
			}
		}
		game.selectedChallenge = (uint)stage;
		game.selectedCar = (uint)carClass;
		return StuntDataManager.QuickCheckForBronzeTrophy((uint)stunt, (uint)stage) ? QuickPlayAction.Garage : QuickPlayAction.Stunt;
	}

	private void ProceedQuickPlay()
	{
		switch (m_QuickPlayAction)
		{
			case QuickPlayAction.StuntSelect:
				GoToPage(MainMenu.comp.m_StuntSelectPage);
				break;
			case QuickPlayAction.StageSelect:
				((StageSelectMenuPage)MainMenu.comp.m_StageSelectPage).autoOpenCarClassPopupBox = true;
				GoToPage(MainMenu.comp.m_StageSelectPage);
				break;
			case QuickPlayAction.Garage:
				BroadcastManager.comp.QueueBroadcast(new MainMenuBroadcast(MainMenuBroadcast.Content.OpenGarage));
				break;
			case QuickPlayAction.Stunt:
				BroadcastManager.comp.QueueBroadcast(new MainMenuBroadcast(MainMenuBroadcast.Content.OpenStunt));
				break;
		}
	}

	//-------------------------------------------------------------------
	private void ShowLessons()
	{
		m_Root.hiddenRecursive = true;
		SetPartsEnabled(false);
		WidgetBar.comp.backButtonHidden = false;
		m_Lessons.onPlayButtonPressed += OnLessonsPlay;
		m_Lessons.onBackButtonPressed += OnLessonsBack;
		m_Lessons.gameObject.active = true;
	}

	/// <summary>
	/// Lessons keeps its controls to itself, so they go with its object: the lessons show once per
	/// front-end load.
	/// </summary>
	private void CloseLessons()
	{
		Destroy(m_Lessons.gameObject);
		m_Lessons = null;
		WidgetBar.comp.backButtonHidden = !m_RequiresBackButton;
	}

	private void OnLessonsPlay()
	{
		CloseLessons();
		ProceedQuickPlay();
	}

	private void OnLessonsBack()
	{
		CloseLessons();
		m_Root.hiddenRecursive = false;
		m_FriendChallengesButton.hiddenRecursive = m_FriendChallengesButtonHidden;
		SetPartsEnabled(true);
	}

	//-------------------------------------------------------------------
	public override bool Listen(IBroadcast broadcast)
	{
		// While the wheel is up it keeps the page disabled, whatever its popups do.
		if (broadcast.name == "PopupBoxBroadcast" && (STW.instance == null || STW.instance.hidden))
		{
			PopupBoxBroadcast.Content content = (PopupBoxBroadcast.Content)broadcast.content;
			if (content.action == PopupBoxBroadcast.Action.Opened)
			{
				m_Root.disabledRecursive = true;
			}
			else if (content.action == PopupBoxBroadcast.Action.Closed)
			{
				m_Root.disabledRecursive = false;
			}
		}
		return false;
	}
}
