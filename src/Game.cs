using UnityEngine;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// The orchestrator, on the persistent objects of "Main": what the player has selected, which
/// part of the game is running, the language, and the managers the other scripts reach through
/// it. It loads the front end, garage and stunt scenes when the menus, the garage and the stunts
/// ask for them.
/// </summary>
public class Game : MonoBehaviour, IBroadcastListener
{
	public enum GameState
	{
		Boot,
		FrontEnd,
		Garage,
		Stunt,
	}

	/// <summary>
	/// The front-end page the player comes back to.
	/// </summary>
	public enum FrontEndPage
	{
		Top,
		StuntSelect,
		StageSelect,
		FCSelect,
	}

	public const string FrontEndScene = "FrontEnd";
	public const string GarageScene = "Garage";

	static Game m_Component;

	public static Game comp
	{
		get { return m_Component; }
	}

	// The free build.
	public static readonly bool isPro = false;

	public static readonly string systemLanguage = LanguageName(CultureInfo.CurrentUICulture);
	public static readonly bool isChinese = systemLanguage == "CHINESE";
	public static readonly bool isJapanese = systemLanguage == "JAPANESE";
	public static readonly bool isKorean = systemLanguage == "KOREAN";

	public static event System.Action onLoadingScreenShown;
	public static event System.Action onLoadingScreenHidden;

	public Analytics m_Analytics;
	public Engage m_Engage;
	public SceneLoader m_SceneLoader;
	public ScreenOverlay m_ScreenOverlay;
	public PermitTimer m_PermitTimer;
	public TextFiles m_TextFiles;
	public Downloader m_DownloadManager;
	public AudioListener m_AudioListener;
	/// <summary>
	/// The persistent objects that read the tables as they start: switched on once the tables are
	/// parsed.
	/// </summary>
	public GameObject m_NeedsData;

	// The selection: which stunt, stage (challenge), vehicle class, goal, group and friend
	// challenge the player has picked. A goal or friend challenge of -1 means none; a friend
	// challenge of 0 is one whose stunt is being chosen (FriendChallengesMenuPage.gotoStuntSelect).
	public uint selectedStunt;
	public uint selectedChallenge;
	public uint selectedCar;
	public int selectedGoal = -1;
	public uint selectedGroup;
	public int selectedFC = -1;

	public bool doUnloadUnusedAssets = true;

	GameState m_GameState = GameState.Boot;
	BroadcastListenerHelper m_BroadcastListenerHelper;

	public Analytics analytics { get { return m_Analytics; } }
	public Engage engage { get { return m_Engage; } }
	public SceneLoader sceneLoader { get { return m_SceneLoader; } }
	public ScreenOverlay screenOverlay { get { return m_ScreenOverlay; } }
	public PermitTimer permitTimer { get { return m_PermitTimer; } }
	public TextFiles textFiles { get { return m_TextFiles; } }
	public Downloader downloadManager { get { return m_DownloadManager; } }
	public AudioListener audioListener { get { return m_AudioListener; } }

	//-------------------------------------------------------------------
	void Awake()
	{
		m_Component = this;
	}

	//-------------------------------------------------------------------
	IEnumerator Start()
	{
		m_BroadcastListenerHelper = new BroadcastListenerHelper(BroadcastManager.comp, this, "MainMenuBroadcast", "GarageBroadcast", "StuntBroadcast");
		m_BroadcastListenerHelper.Attach();

		// The tables come first: every screen reads them. TextFiles starts in the same frame.
		yield return null;
		yield return StartCoroutine(m_TextFiles.WaitUntilReady());
		m_TextFiles.ParseAll();
		// The profile, read once the part tables are there to give a new player's parts.
		PlayerProgress.Load();

		m_NeedsData.active = true;
		Flurry.Init();
		// The services switched on get their Start done before the front end asks for them
		// (RateThisApp reads its texts once the config wait in its Start is over, a frame later).
		yield return null;
		yield return null;

		ShowFrontEnd(FrontEndPage.Top);
	}

	//-------------------------------------------------------------------
	void OnDestroy()
	{
		if (m_BroadcastListenerHelper != null)
		{
			m_BroadcastListenerHelper.Detach();
		}
	}

	public GameState GetGameState()
	{
		return m_GameState;
	}

	public bool IsPlayingGoal()
	{
		return selectedGoal >= 0;
	}

	public bool IsPlayingFC()
	{
		return selectedFC >= 0;
	}

	/// <summary>
	/// In a friend challenge the garage is locked once the stunt has been set: the car is the one
	/// the challenge was set with.
	/// </summary>
	public bool LockGarageInFC()
	{
		return IsPlayingFC() && FriendChallengesMenuPage.ShouldGarageBeLocked();
	}

	public static bool UsingAlternateFont()
	{
		return AlternateFonts.instance != null && AlternateFonts.instance.Find(systemLanguage) != null;
	}

	/// <summary>
	/// Chinese, Japanese and Korean text has no spaces to wrap at: a space between each of its
	/// characters lets a flowing text of the given width break anywhere.
	/// </summary>
	public static string FixEasternWrappingText(string text, float width)
	{
		if (string.IsNullOrEmpty(text) || !(isChinese || isJapanese || isKorean))
		{
			return text;
		}
		StringBuilder sb = new StringBuilder();
		foreach (char c in text)
		{
			if (sb.Length > 0 && c > 0x2e80 && sb[sb.Length - 1] != ' ')
			{
				sb.Append(' ');
			}
			sb.Append(c);
		}
		return sb.ToString();
	}

	static string LanguageName(CultureInfo culture)
	{
		// As the device names it: "ENGLISH", "FRENCH", ...
		string name = culture.TwoLetterISOLanguageName == "iv" ? "English" : new CultureInfo(culture.TwoLetterISOLanguageName).EnglishName;
		return name.ToUpperInvariant();
	}

	//-------------------------------------------------------------------
	public bool Listen(IBroadcast broadcast)
	{
		if (broadcast.name == "MainMenuBroadcast")
		{
			MainMenuBroadcast.Content content = (MainMenuBroadcast.Content)broadcast.content;
			if (content == MainMenuBroadcast.Content.OpenGarage)
			{
				LoadScene(GameState.Garage, GarageScene);
			}
			else if (content == MainMenuBroadcast.Content.OpenStunt)
			{
				LoadStunt();
			}
		}
		else if (broadcast.name == "GarageBroadcast")
		{
			GarageBroadcast.Content content = (GarageBroadcast.Content)broadcast.content;
			if (content == GarageBroadcast.Content.Play)
			{
				LoadStunt();
			}
			else if (content == GarageBroadcast.Content.Back)
			{
				// Back to where the garage was chosen from.
				if (IsPlayingFC())
				{
					ShowFrontEnd(FrontEndPage.FCSelect);
				}
				else if (IsPlayingGoal())
				{
					ShowFrontEnd(FrontEndPage.Top);
				}
				else
				{
					ShowFrontEnd(FrontEndPage.StageSelect);
				}
			}
		}
		else if (broadcast.name == "StuntBroadcast")
		{
			StuntBroadcast.Content content = (StuntBroadcast.Content)broadcast.content;
			switch (content)
			{
				case StuntBroadcast.Content.ExitToMainMenu:
					ShowFrontEnd(FrontEndPage.Top);
					break;
				case StuntBroadcast.Content.ExitToGarage:
					LoadScene(GameState.Garage, GarageScene);
					break;
				case StuntBroadcast.Content.ExitToNextChallenge:
					ShowFrontEnd(FrontEndPage.StageSelect);
					break;
				case StuntBroadcast.Content.ExitToNewStunt:
					ShowFrontEnd(FrontEndPage.StuntSelect);
					break;
				case StuntBroadcast.Content.ExitToFCMenu:
					ShowFrontEnd(FrontEndPage.FCSelect);
					break;
			}
		}
		return false;
	}

	//-------------------------------------------------------------------
	void LoadStunt()
	{
		LoadScene(GameState.Stunt, StuntDataManager.GetScene((int)selectedStunt));
	}

	/// <summary>
	/// Opens the front end at its top page, or at the page given. Leaving for the top page or
	/// a new stunt ends a goal; only the top page ends a friend challenge (a new stunt is the one
	/// chosen for it, after a concede or "set new challenge").
	/// </summary>
	void ShowFrontEnd(FrontEndPage page)
	{
		if (page == FrontEndPage.Top || page == FrontEndPage.StuntSelect)
		{
			selectedGoal = -1;
		}
		if (page == FrontEndPage.Top)
		{
			selectedFC = -1;
		}
		LoadScene(GameState.FrontEnd, FrontEndScene, page);
	}

	void LoadScene(GameState state, string scene, FrontEndPage page = FrontEndPage.Top)
	{
		StartCoroutine(LoadSceneCR(state, scene, page));
	}

	IEnumerator LoadSceneCR(GameState state, string scene, FrontEndPage page)
	{
		Dev.Log("Game: loading {0} ({1})", scene, state);
		LoadingScreen.comp.visible = true;
		if (onLoadingScreenShown != null)
		{
			onLoadingScreenShown();
		}

		// The level changes at the end of this frame; its objects start on the next.
		int fc = selectedFC;
		Application.LoadLevel(scene);
		// On a track the stunt state starts once its ChallengeManager has activated a challenge, as
		// the stunt starts: Car's stunt-state code reads it.
		if (state == GameState.Stunt)
		{
			yield return null;
			while (ChallengeManager.comp == null || ChallengeManager.comp.currentChallenge == null)
			{
				yield return null;
			}
		}
		m_GameState = state;
		yield return null;
		yield return null;

		// The main menu opens at its top page; a page further in is reached from there. The top
		// page ended the friend challenge as it opened: a new stunt for one keeps it.
		if (state == GameState.FrontEnd && page != FrontEndPage.Top)
		{
			selectedFC = page == FrontEndPage.StuntSelect ? fc : selectedFC;
			MainMenu menu = MainMenu.comp;
			NewMenuPage to = page == FrontEndPage.StuntSelect ? menu.m_StuntSelectPage : page == FrontEndPage.StageSelect ? menu.m_StageSelectPage : menu.m_FCSelectPage;
			BroadcastManager.comp.QueueBroadcast(new ChangeMenuPageBroadcast(new ChangeMenuPageBroadcast.Content(menu.m_TopPage, to)));
		}

		// The theme plays in the menus and the garage; each stunt plays the next of the stunt
		// tracks.
		MusicPlayer music = MusicPlayer.comp;
		MusicPlayer.Track last = music.previousTrack;
		music.currentTrack = state != GameState.Stunt ? MusicPlayer.Track.Theme : last >= MusicPlayer.Track.A && last < MusicPlayer.Track.D ? last + 1 : MusicPlayer.Track.A;
		music.Play();

		LoadingScreen.comp.visible = false;
		if (onLoadingScreenHidden != null)
		{
			onLoadingScreenHidden();
		}
	}
}
