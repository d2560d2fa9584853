using UnityEngine;

public class MainMenu : CustomMonoBehaviour, IBroadcastListener
{
	private static GameObject m_GameObject = null;
	private static MainMenu m_Component = null;
    public static Color m_LockedButtonColour = new Color(0.15f, 0.15f, 0.15f);
    public static Color m_LockedTextColour = new Color(0.25f, 0.25f, 0.25f);

	public static GameObject go { get{ return m_GameObject; } }
	public static MainMenu comp { get{ return m_Component; } }
	public static Color lockedButtonColour { get { return m_LockedButtonColour; } }
	public static Color lockedTextColour { get { return m_LockedTextColour; } }


	public NewMenuPage m_TopPage;
	public NewMenuPage m_StuntSelectPage;
	public NewMenuPage m_StageSelectPage;
	public NewMenuPage m_FCSelectPage;
	public NuiControlRenderer m_BackgroundRenderer;
	
	private NuiRoot m_Root;
	
	private NuiPicture m_Background;
	
    bool m_CanShowWelcomePopupBox;
    bool m_CanShowNagPopupBox;
    int m_stuntscompletedyesterday;

    public bool canShowWelcomePopupBox { get { return m_CanShowWelcomePopupBox; } }
    public bool canShowNagPopupBox { get { return m_CanShowNagPopupBox; } }
	public int stuntscompletedyesterday { get { return m_stuntscompletedyesterday; } }

    public void WelcomePopupBoxHasBeenShown()
    {
        m_CanShowWelcomePopupBox = false;
    }

    protected override void Awake()         // use awake as that is guaranteed to be done before any other functions are called on other scripts, such as start and update
    {
		m_GameObject = gameObject;
		m_Component = this;
        base.Awake();
    }

	protected virtual void Start()
	{
		m_GameObject = gameObject;
		m_Component = this;
			
		broadcasts = new string[]
		{
			"SettingsMenuBroadcast",
			"WidgetBarBroadcast"
		};
		listenToBroadcasts = true;
		
		m_Root = NuiRoot.Create("background root", transform);

		/////

		m_Background = NuiPicture.Create( "background", m_BackgroundRenderer, Vector3.zero, "FrontendBackground_Normal.png", Dravevia.UIDEPTH.X );
		m_Background.parent = m_Root;
		m_Background.scale = new Vector2(1.0f, 1.0f);


        m_CanShowWelcomePopupBox = false;

        m_stuntscompletedyesterday = PlayerProgress.Getstuntscompletedtoday();

        // check whether this is the first play of a new day
        System.DateTime now = System.DateTime.Now;
        // Day key is 365*year + day-of-year, compared with the stored key. It is not a true day
        // count across leap years: e.g. 31 Dec 2020 (day 366) and 1 Jan 2021 (day 1) map to 737666
        // and 737666, so they are seen as the same day.
        int today = 365 * now.Year + now.DayOfYear;
        int onedaysec = 86400;
        int lastplaydate = PlayerProgress.GetLastPlayDate();
        if (today > lastplaydate)
        {
            int daynum = 0;
            // Only consecutive days advance the 0 to 6 day counter; a gap of two or more days
            // resets it to 0.
            if (today - lastplaydate == 1)
            {
                // played yesterday, so move on to the next day of the week
                daynum = 1 + PlayerProgress.GetTodaysDayNum();
                if (daynum > 6) daynum = 0;
            }
            PlayerProgress.SetTodaysDayNum(daynum);
            PlayerProgress.SetLastPlayDate(today);
            // A stored date of 0 means no earlier play: the date is recorded but no welcome,
            // notifications or daily reset happen.
            if (lastplaydate > 0)
            {
                m_CanShowWelcomePopupBox = true;
                if (LocalNotifications.instance != null)
                {
                    // Cancels before scheduling so that repeated new-day launches don't pile up
                    // reminders; the delays are 1, 2 and 7 days in seconds.
                    LocalNotifications.instance.CancelAll();
                    LocalNotifications.instance.CreateNew(onedaysec, Dravevia.TextHandler.GetString("localnotificationnagMess"));
                    LocalNotifications.instance.CreateNew(172800, Dravevia.TextHandler.GetString("localnotificationnaglongtimeMess"));
                    LocalNotifications.instance.CreateNew(604800, Dravevia.TextHandler.GetString("localnotificationnaglongtimeMess"));
                }
                PlayerProgress.Zerostuntscompletedtoday();
                PlayerProgress.ShallIForceQuit();
            }
        }

        if (PlayerProgress.GetForceQuitFlag())
        {
            Game.comp.doUnloadUnusedAssets = false;
        }
        else
        {
            Game.comp.doUnloadUnusedAssets = true;
        }

        // A second route to the welcome popup: goal 19 has been beaten but spin-the-wheel has not
        // been seen. The day counter restarts at 0.
        if (!m_CanShowWelcomePopupBox && PlayerProgress.GetHasPlayerBeatenGoals(19) == 1 && PlayerProgress.GetHasSeenSpinTheWheel() == 0)
        {
            PlayerProgress.SetTodaysDayNum(0);
            PlayerProgress.SetLastPlayDate(today);
            m_CanShowWelcomePopupBox = true;
        }
        
		// nag popup box if internet version is newer
		if (Dravevia.AppVersion.IsNewerVersionAvailable()) m_CanShowNagPopupBox = true;

        // Show popup box to motivate player to do more stunts - Only after 3 stunts AND only a set time after last rate this app popup box was show, so as not to annoy the player
        if ( !PlayerProgress.GetNoMoreRateThisApp() && StuntDataManager.QuickCheckForBronzeTrophy(0,3) && ( Time.time > PlayerProgress.ratethisapptimer ))
        {
            // open the popup box  
            RateThisApp.instance.RateNow();
            // reset the timer
            int timebetweenrateappsec = Dravevia.ConfigHandler.GetInt("timeBetweenRateThisAppPopUps");
            // Time.time counts from app start, so the stored timer is compared against seconds
            // from this session's start.
            PlayerProgress.ratethisapptimer = (int)((float)Time.time+(float)timebetweenrateappsec);
            Dev.Log("BRING UP RATE THIS APP. time="+Time.time+" next time="+PlayerProgress.ratethisapptimer);
        }
        
		m_TopPage.Enable();
	}

  	protected virtual void OnDestroy ()
  	{
		listenToBroadcasts = false;
  	}

	public bool Listen(IBroadcast broadcast)
	{
        if( broadcast.name == "SettingsMenuBroadcast" )
        {
            SettingsMenuBroadcast.Content content = (SettingsMenuBroadcast.Content)(int)broadcast.content;
            if( content == SettingsMenuBroadcast.Content.Opened )
            {
            }
            else if( content == SettingsMenuBroadcast.Content.Closed )
            {
                m_TopPage.Enable();
            }
            else
            {
            }
        }
        else if( broadcast.name == "WidgetBarBroadcast" )
		{
			WidgetBarBroadcast.Content content = (WidgetBarBroadcast.Content)(int)broadcast.content;
			if( content == WidgetBarBroadcast.Content.Back )
			{
				// can only press back if we are on the top page - if not close the popup

				NewTopMenuPage topMenuPage = (NewTopMenuPage) m_TopPage;
                MoreMenuPage moreMenuPage = (MoreMenuPage)topMenuPage.m_MoreMenuPage;
                // Back only acts while the "more" page is inactive; it then closes spin-the-wheel
                // if it is showing and restarts the front-end animation.
                if (!moreMenuPage.gameObject.active)
				{			
					// check if stw is nearly open
					if (!STW.instance.hidden)
					{
						// close the nearly open stw
						STW.instance.Hide();
						// run the intro leaves animation to switch back to the logo on the front end
						Xmas.instance.Enable();
					}	
				}

			}
		}
		return false;
	}    
}
