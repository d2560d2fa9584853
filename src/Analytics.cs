// Engage.HandleEngageResponsePositive is Conditional on this symbol: defined here, at its call site,
// so that an engage offer reaches the game's offer popups.
#define HANDLE_POSITIVE_RESPONSE
using System;
using System.Collections;
using System.Diagnostics;
using RenbeZo;
using UnityEngine;

//------------------------------------------------------------------------------
// A behaviour that provides methods for each of the analytics scenarios
// outlined in the event design.
//
// Metrics specific to each event instance are passed as custom field values,
// while metrics common to many events, such as player progress and settings,
// are passed via a GoalCountCollection to each event.
//
// This behaviour is responsible for creating a new session id whenever the
// application starts. The session id serves to connect multiple aalytics events.
//
// This behaviour is a singleton because there can be only one session.
//------------------------------------------------------------------------------

public class Analytics : GABehaviour
{
    public enum STWSpinPrize { Unknown = 0, Token, Nut, Dollar, Permit, HireTheStig, FreeSpin };
    public enum STWMysteryBoxPrize { Unknown = 0, Nut, Dollar, Permit, HireTheStig, FreeSpin };

    private string m_SessionId; // GA session for the player
    private int m_Version; // Version of the data config file deployed
    private static Analytics m_Instance; // The Analytics singleton
    private bool m_GameEndOnApplicationPause = true;

    private string sessionId { get { return m_SessionId; } }
    private int version { get { return m_Version; } }

    //--------------------------------------------------------------------------
    // Wait for all dependent modules to be ready
    //--------------------------------------------------------------------------

    IEnumerator Start()
    {
        // Polls once per frame until the data version string exists, because _Start reads it for
        // m_Version. Only a null value keeps it waiting; an empty string lets it continue.
        while ((Game.comp == null) || (Game.comp.textFiles == null) || (Game.comp.textFiles.dataVersion == null))
            yield return null;

        // GameStart, at the end of _Start, reads jail-break and crack flags from Integrity, so
        // Integrity must be ready before _Start runs.
        yield return Integrity.WaitUntilReady();

        // The API keys are read from Dravevia.ConfigHandler in _Start, so this wait must come
        // before _Start.
        yield return Dravevia.ConfigHandler.WaitUntilReady();

        // Without ANALYTICS_ENABLED this call is removed at compile time, so no session id is
        // created and every event method is also removed.
        _Start();
    }

    //--------------------------------------------------------------------------
    // Submit the GameEnd event when the behaviour is destroyed
    //--------------------------------------------------------------------------

    void OnDestroy()
    {
         _OnDestroy();
    }

    //--------------------------------------------------------------------------
    // Handle pause and resume the application 
    //--------------------------------------------------------------------------

    void OnApplicationPause(bool b)
    {
        _OnApplicationPause(b);
    }

    //--------------------------------------------------------------------------
    // Handle response from Engage API
    //--------------------------------------------------------------------------

    protected override void HandleEngageResponsePositive(string scenario, EngagementResponse response)
    {
        _HandleEngageResponsePositive(scenario, response);
    }

    //--------------------------------------------------------------------------
    // Handle response from Engage API
    //--------------------------------------------------------------------------

    protected override void HandleEngageResponseNegative(string scenario, EngagementResponse response)
    {
        _HandleEngageResponseNegative(scenario, response);
    }

    //--------------------------------------------------------------------------
    // Handle response from Engage API
    //--------------------------------------------------------------------------

    protected override void HandleEngageResponseError(string scenario, EngagementResponse response)
    {
        _HandleEngageResponseError(scenario, response);
    }

    //------------------------------------------------------------------------------

    private int _permits
    {
        get
        {
            return PlayerProgress.GetRacePermits();
        }
    }

    //------------------------------------------------------------------------------

    private int _nuts
    {
        get
        {
            return PlayerProgress.GetStigCoins();
        }
    }

    //------------------------------------------------------------------------------

    private int _dollars
    {
        get
        {
            return PlayerProgress.GetStigDollars();
        }
    }

    //------------------------------------------------------------------------------

    private int _xpPoints
    {
        get
        {
            return PlayerProgress.GetXPPoints();
        }
    }

    //------------------------------------------------------------------------------

    private int _viewers
    {
        get
        {
            return PlayerProgress.GetTotalViewerFigures();
        }
    }

    //------------------------------------------------------------------------------

    private string _missionType
    {
        get
        {
            return Game.comp.IsPlayingGoal() ? CHALLENGE : STUNT;
        }
    }

    //------------------------------------------------------------------------------

    private int _missionId
    {
        get
        {
            return Game.comp.IsPlayingGoal() ? Game.comp.selectedGoal : (int)Game.comp.selectedStunt;
        }
    }    

    //------------------------------------------------------------------------------

    private int _missionStage
    {
        get
        {
            return Game.comp.IsPlayingGoal() ? 0 : (int)Game.comp.selectedChallenge;            
        }
    }

    //------------------------------------------------------------------------------

    private int _power
    {
        get
        {
            return PlayerProgress.m_powerfromGarage;
        }
    }

    //------------------------------------------------------------------------------

    private int _grip
    {
        get
        {
            return PlayerProgress.m_drygripfromGarage;
        }
    }

    //------------------------------------------------------------------------------

    private int _drag
    {
        get
        {
            return PlayerProgress.m_dragfromGarage;
        }
    }

    //------------------------------------------------------------------------------

    private int _brakes
    {
        get
        {
            return PlayerProgress.m_brakesfromGarage;
        }
    }

    //------------------------------------------------------------------------------

    private int _weight
    {
        get
        {
            return PlayerProgress.m_frontweightfromGarage + PlayerProgress.m_backweightfromGarage;
        }
    }

    //------------------------------------------------------------------------------

    private int _viewerAppeal
    {
        get
        {
            return PlayerProgress.m_viewerappealfromGarage;
        }
    }

    //------------------------------------------------------------------------------

    public string userId
    {
        get
        {
            return GA.Instance.GetUserId();
        }
    }

    //------------------------------------------------------------------------------

    public static Analytics instance
    {
        get
        {
            return m_Instance;
        }
    }

    //------------------------------------------------------------------------------
    // A string that describes how two different apks are handled on the
    // dravevia configuration server. Workshop allows us to maintain a separate
    // set of Analytics parameters for the Pro and Free apks
    //------------------------------------------------------------------------------

    public string ConfigKey(string key)
    {
        // Appends the edition, so a key of "AndroidDevKey" becomes "AndroidDevKey.Pro" or
        // "AndroidDevKey.Free". The keys looked up in _Start must exist in both forms.
        return string.Format("{0}.{1}", key, Game.isPro ? "Pro" : "Free");
    }

    //------------------------------------------------------------------------------
    // Some events require sequencing which can't be guaranteed when AppLevel
    // events occur
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void NoGameEndOnApplicationPause()
    {
        // This lasts for one background and foreground cycle only. _OnApplicationPause sets it
        // back to true when the app resumes.
        m_GameEndOnApplicationPause = false;
    }

    //------------------------------------------------------------------------------
    // Singleton
    //------------------------------------------------------------------------------

    void Awake()
    {
        // The most recent Awake wins. Before any Awake, instance returns null.
        m_Instance = this;
    }

    //------------------------------------------------------------------------------
    // Create a new game analytics session, start the session by posting a
    // GameStart event, and register a handler for engagement responses
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void _Start()
    {
        //----------------------------------------------------------------------
        // Get the data version valie from TextFiles and assign it to the field

        string version = Game.comp.textFiles.dataVersion;

        // m_Version keeps its default of 0 when the string is empty or not an integer. For
        // example, "12" gives 12 and "1.2" leaves 0.
        if (!string.IsNullOrEmpty(version))
        {
            int val = 0;

            if (int.TryParse(version, out val))
            {
                m_Version = val;
            }
        }

        // Logs 0 when the data version could not be parsed.
        Dev.Log("Analytics version = {0}", m_Version);

        //----------------------------------------------------------------------
        // Remove this field for the UK version

        string userId = null;

        // userId is null here and is passed to InitGA in that state.
        Dev.Log("Analytics userId = {0}", userId);

        //----------------------------------------------------------------------
        // Assign API keys for the development or live deployments

        string logUrl;
        string apiKey;
        string engageUrl;

        // Debug builds use the dev collect and engage hosts and dev keys. Release builds use the
        // live ones. Each then picks between the Amazon key and the Google Play key.
        if (UnityEngine.Debug.isDebugBuild)
        {
            logUrl = "https://dev.collect.renbezo.net";
            engageUrl = "https://dev.engage.renbezo.net";

            if (AndroidUtils.isAmazonBuild)
            {
                apiKey = Dravevia.ConfigHandler.GetString(ConfigKey("AndroidDevKey"));
            }
            else
            {
                apiKey = Dravevia.ConfigHandler.GetString(ConfigKey("AndroidGooglePlayDevKey"));
            }
        }
        else
        {
            logUrl = "https://tgssr.collect.renbezo.net";
            engageUrl = "https://tgssr.engage.renbezo.net";

            if (AndroidUtils.isAmazonBuild)
            {
                apiKey = Dravevia.ConfigHandler.GetString(ConfigKey("AndroidLiveKey"));
            }
            else
            {
                apiKey = Dravevia.ConfigHandler.GetString(ConfigKey("AndroidGooglePlayLiveKey"));
            }
        }

        // Logs only whether a key was found, so the key value stays out of the log.
        Dev.Log("Analytics API key set = {0}", !string.IsNullOrEmpty(apiKey));

        //----------------------------------------------------------------------
        // Binds the Analytics session to the current API key and sets the basic
        // information required by all the logging calls

        InitGA(userId, logUrl, apiKey, engageUrl);

        // InitGA must run first, because these settings are written on GA.Instance after the
        // session has been bound.
        GA.Instance.GA_DEBUG = UnityEngine.Debug.isDebugBuild;

        //----------------------------------------------------------------------
        // These settings are important for the Engage

        GA.Instance.GA_REQUEST_POLLING_FREQUENCY = 1.0f;

        //----------------------------------------------------------------------
        // Timeout for Engage requests

        if (UnityEngine.Debug.isDebugBuild)
        {
            // Debug builds allow a longer Engage timeout, 5.5 seconds, than release builds, 1.5
            // seconds.
            GA.Instance.GA_ENGAGE_TIMEOUT = 5.5f;
        }
        else
        {
            GA.Instance.GA_ENGAGE_TIMEOUT = 1.5f;
        }

        //----------------------------------------------------------------------

        StartNewSession();

        //----------------------------------------------------------------------

        GameStart();
    }

    //------------------------------------------------------------------------------
    // Called when the game behaviour is destroyed
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void _OnDestroy()
    {
        // Posts GameEnd with whatever session id is current when the behaviour is destroyed.
        GameEnd();
    }

    //------------------------------------------------------------------------------
    // Called when the app is paused or resumed - intended to be a drop-in for
    // OnApplicationPause without opening a separate messages file to be edited in
    // parallel
    //
    // The GameEnd message is logged when the app is sent to the background, and
    // a new session is started with a GameStart message when it is returned to
    // the foreground, unless NoGameEndOnApplicationPause was called beforehand.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void _OnApplicationPause(bool pause)
    {
        // sessionId stays null until _Start has run, so pause and resume events that arrive before
        // initialisation are ignored.
        if (this.sessionId != null)
        {
            if (pause == true)
            {
                //--------------------------------------------------------------
                // Post a GameEnd event if the pause parameter is true. This
                // event has the side effect of ending the analytics session.
                // If there are any Engage messages for the current session
                // that haven't been closed, this will impact reporting on Engage

                Dev.Log("Analytics: App sent to background - GameEnd={0}", m_GameEndOnApplicationPause);

                // When NoGameEndOnApplicationPause was called, the current session carries on
                // through the background period.
                if (m_GameEndOnApplicationPause == true)
                {
                    GameEnd();
                }
            }
            else
            {
                //--------------------------------------------------------------
                // Post a GameStart event if the pause parameter is false

                Dev.Log("Analytics: App returned to foreground - GameStart={0}", m_GameEndOnApplicationPause);

                // Skipping this keeps the session id from before the pause, which matches the
                // GameEnd that was skipped on pause.
                if (m_GameEndOnApplicationPause == true)
                {
                    this.StartNewSession();

                    GameStart();
                }

                // Re-arms the default, so the next pause ends the session again.
                m_GameEndOnApplicationPause = true;
            }
        }
    }

    //------------------------------------------------------------------------------
    // Flush the events to the server
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void AttemptUploadToServer()
    {
        // Sends any queued events to the server now instead of waiting for the SDK's own schedule.
        Upload();
    }

    //--------------------------------------------------------------------------
    // A session is typically created when the application starts
    //--------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void StartNewSession()
    {
        // The id is the UTC tick count as a decimal string, for example "635000000000000000". Two
        // calls within the same tick produce the same id.
        m_SessionId = DateTime.UtcNow.Ticks.ToString();
    }

    //------------------------------------------------------------------------------
    // Get More Permits, Get More Nuts - get More Dollars?
    //------------------------------------------------------------------------------

    private static string OPEN_PURCHASE_STUNT { get { return "Open Purchase Stunt"; } }
    private static string OPEN_PURCHASE_CARPART { get { return "Open Purchase Car Part"; } }
    private static string OPEN_GET_MORE_CURRENCY { get { return "Open Get More Currency"; } }

    //------------------------------------------------------------------------------
    // Unlock a stunt or challenge, a car part, or a purchasable item in the Stig Store
    //------------------------------------------------------------------------------

    private static string BUY_STUNT { get { return "Buy Stunt"; } }
    private static string BUY_CARPART { get { return "Buy Car Part"; } }
    private static string BUY_STIG_STORE_ITEM { get { return "Buy Stig Store Item"; } }
    private static string BUY_PERMITS_FOR_NUTS { get { return "Buy Permits With Nuts"; } }
    private static string BUY_PERMITS_FOR_DOLLARS { get { return "Buy Permits With Dollars"; } }

    //------------------------------------------------------------------------------
    // Strings used to compose SubType2 values on mission state events
    //------------------------------------------------------------------------------

    private static string STUNT { get { return "Stunt"; } }
    private static string CHALLENGE { get { return "Challenge"; } }
    private static string GOLD { get { return "Gold"; } }
    private static string SILVER { get { return "Silver"; } }
    private static string BRONZE { get { return "Bronze"; } }

    //------------------------------------------------------------------------------
    // Custom events for customer interaction
    //------------------------------------------------------------------------------

    private static string ACHIEVEMENT_UNLOCKED { get { return "Achievement Unlocked"; } }
    private static string PART_UNLOCKED { get { return "Part Unlocked"; } }
    private static string CHALLENGE_UNLOCKED { get { return "Challenge Unlocked"; } }
    private static string LEVEL_UP { get { return "Level Up"; } }

    //------------------------------------------------------------------------------

    private static string NUTS { get { return "Nuts"; } }
    private static string DOLLARS { get { return "Dollars"; } }
    private static string PERMITS { get { return "Permits"; } }

    //------------------------------------------------------------------------------
    // Strings used to compose SubType values on access state events
    //------------------------------------------------------------------------------

    private static string ACCESS { get { return "Access"; } }
    private static string CUSTOMISE_SNAPSHOT { get { return "Customise Snapshot"; } }
    private static string ACHIEVEMENTS { get { return "Achievements"; } }
    private static string LEADERBOARDS { get { return "Leader Boards"; } }
    private static string GAMECIRCLE { get { return "GameCircle_Dashboard"; } }
    private static string EVLEDEX { get { return "EVLEDEX"; } }
    private static string MORE_FROM_THE_EVLEDEX { get { return "More From The EVLEDEX"; } }
    private static string OPTIONS { get { return "Options"; } }
    private static string SETTINGS { get { return "Settings"; } }
    private static string MAIN_MENU { get { return "Main Menu"; } }
    private static string GARAGE { get { return "Garage"; } }
    private static string STIG_STORE { get { return "Stig Store"; } }

    //------------------------------------------------------------------------------
    // Strings used to compose SubType values on social events
    //------------------------------------------------------------------------------

    private static string SOCIAL { get { return "Social"; } }
    private static string FACEBOOK { get { return "Facebook"; } }
    private static string TWITTER { get { return "Twitter"; } }

    //------------------------------------------------------------------------------
    // Strings used to compose Reward messages on engagement events
    //------------------------------------------------------------------------------

    private static string REWARDS { get { return "Rewards"; } }

    //------------------------------------------------------------------------------
    // Strings used to submit engagement requests
    //------------------------------------------------------------------------------

    private static string ENGAGE_STUNT_SELECT { get { return "ssl"; } }
    private static string ENGAGE_CHALLENGE_SELECT { get { return "csl"; } }
    private static string ENGAGE_LEVEL_START { get { return "lst"; } }
    private static string ENGAGE_MISSION_FAILED { get { return "mif"; } }
    private static string ENGAGE_MISSION_SUCCEEDED { get { return "mis"; } }

    //------------------------------------------------------------------------------
    // Strings used to compose SubType values on custom events
    //------------------------------------------------------------------------------

    private static string CAR_SECTION_CHASSIS { get { return "Chassis"; } }
    private static string CAR_SECTION_ENGINE { get { return "Engine"; } }
    private static string CAR_SECTION_WHEELS { get { return "Wheels"; } }
    private static string CAR_SECTION_BRAKES { get { return "Brakes"; } }
    private static string CAR_SECTION_ROOF { get { return "Roof"; } }
    private static string CAR_SECTION_REAR { get { return "Rear"; } }
    private static string CAR_SECTION_FRONT { get { return "Front"; } }
    private static string CAR_SECTION_SIDES { get { return "Sides"; } }

    //------------------------------------------------------------------------------
    // Use this opportunity to supply the build version as the level value for
    // the following events
    //
    //     GameStart
    //
    // The value comprises batch round-number and courier app version concatenated
    // into a single value c.f. AndroidUtils.bundleVersionNum

    [Conditional("ANALYTICS_ENABLED")]
    private void AddBuildVersionToGoalCountCollection(GoalCountCollection collection)
    {
        // A value that is not a whole number leaves versionCode at 0, because TryParse sets its
        // out value to 0 on failure.
        string value = AndroidUtils.bundleVersionNum;

        long versionCode = 0;

        Int64.TryParse(value, out versionCode);

        // The build number goes in the level slot, so GameStart uses level differently from
        // mission events, where level holds the stage.
        collection.level = versionCode;
    }

    //------------------------------------------------------------------------------
    // Use this opportunity to supply player progress as experience points,
    // currencies, goalCount2 and goalCount3

    [Conditional("ANALYTICS_ENABLED")]
    private void AddPlayerProgressToGoalCountCollection(GoalCountCollection collection)
    {
        // Balances are read live from PlayerProgress when the event is built, not when the action
        // happened.
        collection.experiencePoints = (long)_xpPoints;
        collection.grindCurrency = (long)_nuts;
        collection.paidCurrency = (long)_dollars;
        // goalCount2 holds permits and goalCount3 holds viewers. Mission events use the same slots
        // for the same values.
        collection.goalCount2 = _permits;
        collection.goalCount3 = _viewers;
    }

    //------------------------------------------------------------------------------
    // Use this opportunity to supply control settings as goalCount4 - goalCount6
    //
    //     GameStart
    //
    //     GameEnd

    [Conditional("ANALYTICS_ENABLED")]
    private void AddSettingsToGoalCountCollection(GoalCountCollection collection)
    {
        // Control type is sent as its enum number.
        collection.goalCount4 = (int)Settings.comp.controlType;
        // Sensitivities are scaled by 100 and truncated toward zero, so 0.75 gives 75 and 0.999
        // gives 99.
        collection.goalCount5 = (int)(Settings.comp.accelerometerSensitivity * 100.0f);
        collection.goalCount6 = (int)(Settings.comp.touchSensitivity * 100.0f);
    }

    //------------------------------------------------------------------------------
    // Use the goalCount7 - goalCount9 metrics to record whether or not the app is
    // genuine, if the device is jail-broken or rooted, and if the binary has been
    // cracked
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void AddIntegrityToGoalCountCollection(GoalCountCollection collection)
    {
        // goalCount7 is null when no genuine check is available, so the server can tell "unknown"
        // apart from 0, which means not genuine.
        if (Application.genuineCheckAvailable == true)
        {
            collection.goalCount7 = Application.genuine ? 1 : 0;
        }
        else
        {
            collection.goalCount7 = null;
        }

        //----------------------------------------------------------------------

        bool isJailBroken = Integrity.instance.IsJailBroken();
        bool isCracked = Integrity.instance.IsCracked();

        // The integrity flags go out as 1 or 0 so they can be summed in reports.
        collection.goalCount8 = isJailBroken ? 1 : 0;
        collection.goalCount9 = isCracked ? 1 : 0;

        Dev.Log("Analytics: isJailBroken={0}, isCracked={1}", isJailBroken, isCracked);

        //----------------------------------------------------------------------

        collection.goalCount10 = 0;
    }

    //------------------------------------------------------------------------------
    // Post a mission state change, supplying the stage and player balances as
    // custom metrics in a GoalCountCollection
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void MissionEvent(string name, GA_MISSION_STATE state, string type, int stunt, int stage, string rank, int? nuts, int? dollars, int? permits, int? xp, int? viewers)
    {
        // The stunt or goal number becomes the mission id sent to EvtMissions.
        int mission = stunt;

        GoalCountCollection collection = new GoalCountCollection();

        // Stage goes in the level slot. Goal events always pass 0 here.
        collection.level = stage;
        // A null balance stays null instead of becoming 0. The StuntStart family always passes
        // values, so null only arrives from other callers.
        collection.paidCurrency = dollars != null ? (long)dollars : (long?)null;
        collection.experiencePoints = xp != null ? (long)xp : (long?)null;
        collection.grindCurrency = nuts != null ? (long)nuts : (long?)null;
        collection.goalCount2 = permits;
        collection.goalCount3 = viewers;

        GA.Instance.EvtMissions(this.sessionId, mission, state, name, type, rank, collection);
    }

    //------------------------------------------------------------------------------
    // Supply parameters and player progress data as custom metrics, using a
    // GoalCountCollection to specify goalCount1 - goalCount10 (parameters for 
    // analytics exploration), and the player progress elements
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void RealMoneySpend(string price, string currencyCode, string receipt, string virtualCurrency, int virtualCurrencyAmount, int? engagementId)
    {
        GoalCountCollection collection = new GoalCountCollection();

        // goalCount1 holds the amount of virtual currency bought, which is 1 for a store item.
        collection.goalCount1 = virtualCurrencyAmount;

        // Progress and integrity are added after goalCount1 and do not overwrite it.
        AddPlayerProgressToGoalCountCollection(collection);
        AddIntegrityToGoalCountCollection(collection);

        // Removes both separators before parsing, so "0.99" gives 99, "1,234.56" gives 123456 and
        // "10" gives 10.
        price = price.Replace(".", string.Empty);
        price = price.Replace(",", string.Empty);

        int val = 0;

        // Any other character, such as a currency symbol or a space, makes the parse fail, and the
        // revenue is then sent as 0.
        Int32.TryParse(price, out val);

        Dev.Log("EvtRevenueWithCurrency {0} {1}", val, currencyCode);

        // engagementId ties the purchase to an Engage offer when one led to it. It is null
        // otherwise.
        GA.Instance.EvtRevenueWithCurrency(this.sessionId, val, currencyCode, engagementId, virtualCurrency, receipt, collection);
    }

    //------------------------------------------------------------------------------
    // Analytics on open purchase, logs the type of currency that was selected
    // Corresponds to the OpenNutsPurchase, OpenPermitsPurchase and OpenDollarsPurchase wrappers.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void OpenCurrencyPurchase(string type)
    {
        // The currency name, such as PERMITS or NUTS, goes in the subType2 position.
        string subType2 = type;
        
        GA.Instance.EvtCustom(this.sessionId, OPEN_GET_MORE_CURRENCY, null, null, null, null, subType2);
    }

    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void PlayerInfo(int birthYear, GA_GENDER gender, string country)
    {
        GA.Instance.EvtPlayerInformation(sessionId, birthYear, gender, country);
    }

    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void Engagement(long engagementId, int messageId, GA_ENGAGEMENT_STATE engagementState)
    {
        // engagementId arrives as long and is narrowed to int for the SDK call. The three text
        // fields are sent empty.
        GA.Instance.EvtEngagement(this.sessionId, (int)engagementId, messageId, engagementState, string.Empty, string.Empty, string.Empty);
    }

    //------------------------------------------------------------------------------
    // Called when items are purchased with in-game currency
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void BuyItem(string sessionId, int itemId, long itemValue, string itemName, string subType2, string subType3, GoalCountCollection goalCounts)
    {
        // itemValue is the dollar amount. Nuts travel separately in goalCounts.grindCurrency.
        Dev.Log("Analytics.BuyItem: itemId={0}, itemName={1}, itemValue={2}", itemId, itemName, itemValue);

        GA.Instance.EvtBuyItem(sessionId, itemId, itemValue, itemName, subType2, subType3, goalCounts);
    }

    //------------------------------------------------------------------------------
    // Analytics on Social logging
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void Social(string site)
    {
        // Records whether the post happened while playing a goal or a stunt, using the same test
        // as _missionType.
        string subType3 = Game.comp.IsPlayingGoal() ? CHALLENGE : STUNT;

        GoalCountCollection goalCounts = new GoalCountCollection();

        AddPlayerProgressToGoalCountCollection(goalCounts);

        GA.Instance.EvtCustom(this.sessionId, SOCIAL, null, null, null, null, subType3, site, string.Empty, goalCounts);
    }

    //------------------------------------------------------------------------------
    // Analytics on car customisation logging
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void CustomiseSnapshot(int partId, string partName, string sectionOfCar)
    {
        GoalCountCollection collection = new GoalCountCollection();

        AddPlayerProgressToGoalCountCollection(collection);

        // Car customisation reuses goalCount4 to goalCount9 for garage stats. The same slots hold
        // settings and integrity values on other events, so reports must read them by event type.
        collection.goalCount4 = _power;
        collection.goalCount5 = _grip;
        collection.goalCount6 = _drag;
        collection.goalCount7 = _brakes;
        // Weight is sent as front weight plus back weight.
        collection.goalCount8 = _weight;
        collection.goalCount9 = _viewerAppeal;

        string type = CUSTOMISE_SNAPSHOT;
        string displayText = null;

        // When a goal is being played, the mission is selectedGoal and the stage is 0. Otherwise
        // the mission is selectedStunt and the stage selectedChallenge.
        int? mission = _missionId;
        int? level = _missionStage;
        int? id = partId;

        string subType2 = sectionOfCar;
        string subType3 = partName;
        string subType4 = _missionType;

        GA.Instance.EvtCustom(this.sessionId, type, displayText, mission, level, id, subType2, subType3, subType4, collection);
    }

    //--------------------------------------------------------------------------
    // Start a coroutine to make an asynchronous engage request from the server
    //--------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void StartEngageCoroutine(string scenario, EngagementValueCollection collection)
    {
        // The request runs as a coroutine. Its reply comes back later through the
        // HandleEngageResponse overrides.
        StartCoroutine(Engage(this.sessionId, scenario, Game.systemLanguage, collection));
    }

    //--------------------------------------------------------------------------
    // Routine for making engagement requests
    //--------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void Engage(string scenario, int permits, int nuts, int dollars, int? v4, int? v5, string v6, string v7 = "")
    {
        Dev.Log("RenbeZo.Engage: {0} {1} {2} {3} {4} {5} {6} {7}", scenario, permits, nuts, dollars, v4, v5, v6, v7);

        EngagementValueCollection collection = new EngagementValueCollection();

        // v1 to v3 always hold permits, nuts and dollars in that order. The Engage scenarios
        // configured on the server depend on this order.
        collection.v1 = permits;
        collection.v2 = nuts;
        collection.v3 = dollars;
        // v4 and v5 stay null when not given, rather than becoming 0.
        collection.v4 = v4 != null ? (long)v4 : (long?)null;
        collection.v5 = v5 != null ? (long)v5 : (long?)null;
        collection.v6 = v6;
        // v7 is "" unless the caller passes a stage string.
        collection.v7 = v7;

        StartEngageCoroutine(scenario, collection);
    }

    //--------------------------------------------------------------------------
    // Routine for making engagement requests
    //--------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void Engage(string scenario, int permits, int nuts, int dollars)
    {
        // The balance-only form sends null for v4 to v6 and the default "" for v7.
        Engage(scenario, permits, nuts, dollars, null, null, null);
    }

    //--------------------------------------------------------------------------
    // Log the contents of an engagement response
    //--------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void DumpResponse(EngagementResponse response)
    {
        Dev.Log("Engage={0}", response.Engage);
        Dev.Log("Error={0}", response.Error);
        Dev.Log("Status={0}", response.Status);
        Dev.Log("ErrorMessage={0}", response.ErrorMessage);
        Dev.Log("EngagementId={0}", response.EngagementId);
        Dev.Log("MessageId={0}", response.MessageId);
        Dev.Log("MessageText={0}", response.MessageText);
        Dev.Log("MessageFormattedText={0}", response.MessageFormattedText);

        // Writes one log line per parameter in the response.
        foreach (EngagementResponseParameter p in response.MessageParameters)
        {
            Dev.Log("ParameterId={0} ParameterValue={1} ParameterType={2}", p.ParameterId, p.ParameterValue, p.ParameterType);
        }

        Dev.Log("DurationSeconds={0}", response.DurationSeconds);
    }

    //--------------------------------------------------------------------------
    // Forward to base to show the message
    //--------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void _HandleEngageResponsePositive(string scenario, EngagementResponse response)
    {
        // These handlers run only for the scenarios that were requested through Engage above.
        Dev.Log("RenbeZo.HandleEngageResponsePositive: {0}", scenario);

        // The game's engage component handles the reply first, and then the base class shows the
        // message.
        Game.comp.engage.HandleEngageResponsePositive(scenario, response);

        base.HandleEngageResponsePositive(scenario, response);
    }

    //--------------------------------------------------------------------------
    // Forward to base to show the message
    //--------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void _HandleEngageResponseNegative(string scenario, EngagementResponse response)
    {
        Dev.Log("RenbeZo.HandleEngageResponseNegative: {0}", scenario);

        Game.comp.engage.HandleEngageResponseNegative(scenario, response);

        base.HandleEngageResponseNegative(scenario, response);
    }

    //--------------------------------------------------------------------------
    // Forward to base to show the message
    //--------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    private void _HandleEngageResponseError(string scenario, EngagementResponse response)
    {
        Dev.Log("RenbeZo.HandleEngageResponseError: {0}", scenario);

        Game.comp.engage.HandleEngageResponseError(scenario, response);

        base.HandleEngageResponseError(scenario, response);
    }

    //------------------------------------------------------------------------------
    // Event: 1001
    // Description: Called when an engagement message is sent to the device
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngagementPromoted(long engagementId, int messageId)
    {
        // These three states are reported with the ids from the engagement response.
        Engagement(engagementId, messageId, GA_ENGAGEMENT_STATE.PROMOTED);
    }

    //------------------------------------------------------------------------------
    // Event: 1002
    // Description: Called when an engagement message is viewed
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngagementViewed(long engagementId, int messageId)
    {
        Engagement(engagementId, messageId, GA_ENGAGEMENT_STATE.VIEWED);
    }

    //------------------------------------------------------------------------------
    // Event: 1003
    // Description: Called when an engagement message is actioned
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngagementActioned(long engagementId, int messageId)
    {
        Engagement(engagementId, messageId, GA_ENGAGEMENT_STATE.ACTIONED);
    }

    //------------------------------------------------------------------------------
    // Event: 2001
    // Description: Called when a game session is started
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void GameStart()
    {
        // Build version, settings, progress and integrity together fill level, goalCount2 to
        // goalCount9, and the progress fields.
        GoalCountCollection collection = new GoalCountCollection();

        AddBuildVersionToGoalCountCollection(collection);
        AddSettingsToGoalCountCollection(collection);
        AddPlayerProgressToGoalCountCollection(collection);
        AddIntegrityToGoalCountCollection(collection);

        // version is 0 when the data version could not be parsed.
        GA.Instance.EvtGameStart(this.sessionId, version, collection);
    }

    //------------------------------------------------------------------------------
    // Event: 2002
    // Description: Called when a game session is finished
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void GameEnd()
    {
        // GameEnd carries settings and progress but no build version or integrity, so level and
        // goalCount7 to goalCount9 are left unset.
        GoalCountCollection collection = new GoalCountCollection();

        AddSettingsToGoalCountCollection(collection);
        AddPlayerProgressToGoalCountCollection(collection);

        GA.Instance.EvtGameEnd(this.sessionId, version, collection);
    }

    //------------------------------------------------------------------------------
    // Event: 2003
    // Description: Called when the string gender is Female or Male
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void PlayerInfo(string gender, string country)
    {
        // The match ignores case, so "male" and "Male" both map to MALE. A null gender throws
        // here. Anything unrecognised is sent as UNKNOWN.
        if (gender.ToUpper() == "MALE")
        {
            // Birth year is always sent as 0.
            PlayerInfo(0, GA_GENDER.MALE, country);
        }
        else if (gender.ToUpper() == "FEMALE")
        {
            PlayerInfo(0, GA_GENDER.FEMALE, country);
        }
        else
        {
            PlayerInfo(0, GA_GENDER.UNKNOWN, country);
        }
    }

    //------------------------------------------------------------------------------
    // Event: 3001
    // Description: Called when Access Achievements UI / Logged in
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void AccessAchievements()
    {
        // The ACCESS event puts the screen name in the first subtype position. Screens inside
        // Options add a second subtype.
        string subType1 = ACHIEVEMENTS;

        GA.Instance.EvtCustom(this.sessionId, ACCESS, null, null, null, null, subType1);
    }

    //------------------------------------------------------------------------------
    // Event: 3002
    // Description: Called when Access Leader Boards UI / Logged in
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void AccessLeaderboards()
    {
        string subType1 = LEADERBOARDS;

        GA.Instance.EvtCustom(this.sessionId, ACCESS, null, null, null, null, subType1);
    }

    //------------------------------------------------------------------------------
    // Event: 3003
    // Description: Called when Access gamecircle_Dashboard UI
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void AccessGameCircle()
    {
        string subType1 = GAMECIRCLE;

        GA.Instance.EvtCustom(this.sessionId, ACCESS, null, null, null, null, subType1);
    }

    //------------------------------------------------------------------------------
    // Event: 3004
    // Description: Called when an item in More From The EVLEDEX is accessed
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void AccessMoreFromTheEVLEDEX(string item)
    {
        string subType1 = EVLEDEX;
        string subType2 = MORE_FROM_THE_EVLEDEX;
        string subType3 = item;

        GA.Instance.EvtCustom(this.sessionId, ACCESS, null, null, null, null, subType1, subType2, subType3);
    }

    //------------------------------------------------------------------------------
    // Event: 3005
    // Description: Called when Access Options menu
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void AccessSettings()
    {
        string subType1 = OPTIONS;
        string subType2 = SETTINGS;

        GA.Instance.EvtCustom(this.sessionId, ACCESS, null, null, null, null, subType1, subType2);
    }

    //------------------------------------------------------------------------------
    // Event: 3006
    // Description: Called when Access Main Menu
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void AccessMainMenu()
    {
        string subType1 = OPTIONS;
        string subType2 = MAIN_MENU;
        // An empty string is sent in the third subtype position, where AccessSettings and
        // AccessGarage leave it out.
        string subType3 = string.Empty;

        GA.Instance.EvtCustom(this.sessionId, ACCESS, null, null, null, null, subType1, subType2, subType3);
    }

    //------------------------------------------------------------------------------
    // Event: 3007
    // Description: Called when Access Garage
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void AccessGarage()
    {
        string subType1 = OPTIONS;
        string subType2 = GARAGE;
   
        GA.Instance.EvtCustom(this.sessionId, ACCESS, null, null, null, null, subType1, subType2);
    }

    //------------------------------------------------------------------------------
    // Event: 3008
    // Description: Called when Access Stig Store
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void AccessStigStore()
    {
        string subType1 = STIG_STORE;

        GA.Instance.EvtCustom(this.sessionId, ACCESS, null, null, null, null, subType1);
    }

    //------------------------------------------------------------------------------
    // Event: 3009
    // Description: Called when The Spin the Wheel
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void SpinTheWheel(int cost, STWSpinPrize spinPrize, int prizeQuantity)
    {
        // Quantity goes in the id position and cost in the mission position. The type is always
        // NUTS, whatever the prize.
        int id = prizeQuantity;

        int mission = cost;

        string type = NUTS;

        // The prize is sent by its enum name, such as "Dollar", so renaming an enum member changes
        // the reported value.
        string mechanism = spinPrize.ToString();

        GA.Instance.EvtCustom(this.sessionId, "spw", null, mission, null, id, type, mechanism);
    }

    //------------------------------------------------------------------------------
    // Event: 3010
    // Description: Called when the player wins a car part prize
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void SpinTheWheelWinCarPart(string chassisId, int level, int numTokens)
    {
        // The part id is derived from the chassis and level. It goes in the mission position, and
        // the stage is fixed at 1.
        int id = CarPartData.CalculatePartID(chassisId, level);

        int mission = id;

        int stage = 1;

        int value = numTokens;

        string type = "CarPart";

        string mechanism = chassisId;

        GA.Instance.EvtCustom(this.sessionId, "sww", null, mission, stage, value, type, mechanism);
    }

    //------------------------------------------------------------------------------
    // Event: 3011
    // Description: Called when the player wins a mystery box
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void SpinTheWheelWinMysteryBox(STWMysteryBoxPrize mysteryBoxPrize, int numTokens, int prizeQuantity)
    {
        // Int32.MaxValue marks "unknown" here, where a mystery box has no part id.
        int id = Int32.MaxValue; // unknown

        int mission = prizeQuantity;

        int stage = numTokens;

        string type = "MysteryBox";

        // The prize is sent by enum name, so renaming a member changes the reported value.
        string mechanism = mysteryBoxPrize.ToString();

        GA.Instance.EvtCustom(this.sessionId, "sww", null, id, mission, stage, type, mechanism);
    }

    //------------------------------------------------------------------------------
    // Event: 5001
    // Description: Called when permits are purchased with real money
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void RealMoneySpendOnPermits(string price, string currencyCode, string receipt, int numPermits, int? engagementId = null)
    {
        // The amount of permits bought becomes goalCount1 in RealMoneySpend.
        RealMoneySpend(price, currencyCode, receipt, PERMITS, numPermits, engagementId);
    }

    //------------------------------------------------------------------------------
    // Event: 5002
    // Description: Called when nuts are purchased with real money
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void RealMoneySpendOnNuts(string price, string currencyCode, string receipt, int numNuts, int? engagementId = null)
    {
        RealMoneySpend(price, currencyCode, receipt, NUTS, numNuts, engagementId);
    }

    //------------------------------------------------------------------------------
    // Event: 5003
    // Description: Called when dollars are purchased with real money
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void RealMoneySpendOnDollars(string price, string currencyCode, string receipt, int numDollars, int? engagementId = null)
    {
        RealMoneySpend(price, currencyCode, receipt, DOLLARS, numDollars, engagementId);
    }

    //------------------------------------------------------------------------------
    // Event: 5004
    // Description: Called when an item is purchased in the Stig Store with real money
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void RealMoneySpendOnStigStoreItem(string price, string currencyCode, string receipt, string item, int? engagementId = null)
    {
        // A store item always counts as a quantity of 1, and its name takes the place of the
        // currency name.
        RealMoneySpend(price, currencyCode, receipt, item, 1, engagementId);
    }

    //------------------------------------------------------------------------------
    // Event: 5005
    // Description: Called when the opens the stunt purchase screen
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void OpenStuntPurchase(int stunt)
    {
        GA.Instance.EvtCustom(this.sessionId, OPEN_PURCHASE_STUNT, null, null, null, stunt);
    }

    //------------------------------------------------------------------------------
    // Event: 5006
    // Description: Called when the opens the car part purchase screen
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void OpenCarPartPurchase(int partId)
    {
        GA.Instance.EvtCustom(this.sessionId, OPEN_PURCHASE_CARPART, null, null, null, partId);
    }

    //------------------------------------------------------------------------------
    // Event: 5007
    // Description: Called when the player posts to Facebook
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void FacebookPost()
    {
        Social(FACEBOOK);
    }

    //------------------------------------------------------------------------------
    // Event: 5008
    // Description: Called when the player posts to Twitter
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void TwitterPost()
    {
        Social(TWITTER);
    }

    //------------------------------------------------------------------------------
    // Event: 5009
    // Description: Called when the opens the permit purchase screen
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void OpenPermitsPurchase()
    {
        OpenCurrencyPurchase(PERMITS);
    }

    //------------------------------------------------------------------------------
    // Event: 5010
    // Description: Called when the opens the nut purchase screen
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void OpenNutsPurchase()
    {
        OpenCurrencyPurchase(NUTS);
    }

    //------------------------------------------------------------------------------
    // Event: 5011
    // Description: Called when the opens the dollar purchase screen
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void OpenDollarsPurchase()
    {
        OpenCurrencyPurchase(DOLLARS);
    }

    //------------------------------------------------------------------------------
    // Event: 5012
    // Description: Called when Permits purchased for nuts (BuyItem)
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void PermitsPurchasedForNuts(string name, int permits, int nuts)
    {
        // This local named sessionId is the item id given to BuyItem, here the number of permits.
        // The session itself is this.sessionId.
        int sessionId = permits;

        // Item value 0 means no dollars were spent. The nut cost goes in grindCurrency.
        int itemValue = 0; // explictly no cash spend

        int grindCurrency = nuts;

        GoalCountCollection goalCounts = new GoalCountCollection();

        goalCounts.grindCurrency = grindCurrency;

        BuyItem(this.sessionId, sessionId, itemValue, name, BUY_PERMITS_FOR_NUTS, string.Empty, goalCounts);
    }

    //------------------------------------------------------------------------------
    // Event: 5013
    // Description: Called when Permits purchased with dollars (BuyItem)
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void PermitsPurchasedForDollars(string name, int permits, int dollars)
    {
        int sessionId = permits;

        // The dollar cost is the item value, and grindCurrency is set to 0 explicitly.
        int itemValue = dollars;

        int grindCurrency = 0; // explictly no nuts spend

        GoalCountCollection goalCounts = new GoalCountCollection();

        goalCounts.grindCurrency = grindCurrency;

        BuyItem(this.sessionId, sessionId, itemValue, name, BUY_PERMITS_FOR_DOLLARS, string.Empty, goalCounts);
    }

    //------------------------------------------------------------------------------
    // Event: 5014
    // Description: Called when stunt purchased with nuts (BuyItem)
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void StuntPurchased(string name, int stunt, int nuts, int dollars)
    {
        int sessionId = (int)stunt;

        GoalCountCollection goalCounts = new GoalCountCollection();

        goalCounts.grindCurrency = nuts;

        // The stunt number is the item id. The dollar price becomes itemValue and the nut price
        // becomes grindCurrency.
        BuyItem(this.sessionId, sessionId, dollars, name, BUY_STUNT, string.Empty, goalCounts);
    }

    //------------------------------------------------------------------------------
    // Event: 5015
    // Description: Called when car part purchased with nuts (BuyItem)
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void CarPartPurchased(string name, int partId, int nuts, int dollars)
    {
        int sessionId = partId;

        GoalCountCollection goalCounts = new GoalCountCollection();

        goalCounts.grindCurrency = (long)nuts;

        BuyItem(this.sessionId, sessionId, dollars, name, BUY_CARPART, string.Empty, goalCounts);
    }

    //------------------------------------------------------------------------------
    // Event: 5016
    // Description: Called when an item purchased in the stig store (BuyItem)
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void StigStoreItemPurchased(string name, int nuts, int dollars)
    {
        // Int32.MaxValue is used as the item id for all store items, because no numeric id is
        // passed in.
        int sessionId = Int32.MaxValue;

        GoalCountCollection goalCounts = new GoalCountCollection();

        goalCounts.grindCurrency = (long)nuts;

        BuyItem(this.sessionId, sessionId, dollars, name, BUY_STIG_STORE_ITEM, string.Empty, goalCounts);
    }

    //------------------------------------------------------------------------------
    // Event: 6001
    // Description: AchievementUnlocked
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void AchievementUnlocked(int achievementId)
    {
        // Unlock events put the unlocked id in the fifth position, which is the id slot of
        // EvtCustom.
        GA.Instance.EvtCustom(this.sessionId, ACHIEVEMENT_UNLOCKED, null, null, null, achievementId);
    }

    //------------------------------------------------------------------------------
    // Event: 6002
    // Description: PartUnlocked
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void PartUnlocked(int partId)
    {
        GA.Instance.EvtCustom(this.sessionId, PART_UNLOCKED, null, null, null, partId);
    }

    //------------------------------------------------------------------------------
    // Event: 6003
    // Description: GoalUnlocked
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void GoalUnlocked(int goal)
    {
        GA.Instance.EvtCustom(this.sessionId, CHALLENGE_UNLOCKED, null, null, null, goal);
    }

    //------------------------------------------------------------------------------
    // Event: 6004
    // Description: LevelUp
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void LevelUp(int level)
    {
        GoalCountCollection goalCounts = new GoalCountCollection();

        AddPlayerProgressToGoalCountCollection(goalCounts);

        // The new level goes in the level position, with current progress attached.
        GA.Instance.EvtCustom(this.sessionId, LEVEL_UP, null, null, level, null, string.Empty, string.Empty, string.Empty, goalCounts);
    }

    //------------------------------------------------------------------------------
    // Event: 7001
    // Description: StuntStart
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void StuntStart(string name, int stunt, int stage)
    {
        // Start, abort and failure send live balances. Success events send the values passed in by
        // the caller.
        MissionEvent(name, GA_MISSION_STATE.STARTED, STUNT, stunt, stage, string.Empty, _nuts, _dollars, _permits, _xpPoints, _viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 7002
    // Description: StuntAbort
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void StuntAbort(string name, int stunt, int stage)
    {
        MissionEvent(name, GA_MISSION_STATE.ABORTED, STUNT, stunt, stage, string.Empty, _nuts, _dollars, _permits, _xpPoints, _viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 7003
    // Description: StuntFailure
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void StuntFailure(string name, int stunt, int stage)
    {
        MissionEvent(name, GA_MISSION_STATE.COMPLETE_FAILED, STUNT, stunt, stage, string.Empty, _nuts, _dollars, _permits, _xpPoints, _viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 7004
    // Description: StuntSuccess
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void StuntSuccess(string name, int stunt, int stage, int nuts, int dollars, int permits, int xp, int viewers)
    {
        MissionEvent(name, GA_MISSION_STATE.COMPLETE_SUCCESS, STUNT, stunt, stage, string.Empty, nuts, dollars, permits, xp, viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 7005
    // Description: StuntSuccessBronze
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void StuntSuccessBronze(string name, int stunt, int stage, int nuts, int dollars, int permits, int xp, int viewers)
    {
        // Every success event uses COMPLETE_SUCCESS. Only the rank string separates bronze, silver
        // and gold.
        MissionEvent(name, GA_MISSION_STATE.COMPLETE_SUCCESS, STUNT, stunt, stage, BRONZE, nuts, dollars, permits, xp, viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 7006
    // Description: StuntSuccessSilver
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void StuntSuccessSilver(string name, int stunt, int stage, int nuts, int dollars, int permits, int xp, int viewers)
    {
        MissionEvent(name, GA_MISSION_STATE.COMPLETE_SUCCESS, STUNT, stunt, stage, SILVER, nuts, dollars, permits, xp, viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 7007
    // Description: StuntSuccessGold
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void StuntSuccessGold(string name, int stunt, int stage, int nuts, int dollars, int permits, int xp, int viewers)
    {
        MissionEvent(name, GA_MISSION_STATE.COMPLETE_SUCCESS, STUNT, stunt, stage, GOLD, nuts, dollars, permits, xp, viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 7008
    // Description: GoalStart
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void GoalStart(string name, int goal)
    {
        // Goals have no stages, so the stage is always 0.
        MissionEvent(name, GA_MISSION_STATE.STARTED, CHALLENGE, goal, 0, string.Empty, _nuts, _dollars, _permits, _xpPoints, _viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 7009
    // Description: GoalAbort
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void GoalAbort(string name, int goal)
    {
        MissionEvent(name, GA_MISSION_STATE.ABORTED, CHALLENGE, goal, 0, string.Empty, _nuts, _dollars, _permits, _xpPoints, _viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 7010
    // Description: GoalFailure
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void GoalFailure(string name, int goal)
    {
        MissionEvent(name, GA_MISSION_STATE.COMPLETE_FAILED, CHALLENGE, goal, 0, string.Empty, _nuts, _dollars, _permits, _xpPoints, _viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 7011
    // Description: GoalSuccess
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void GoalSuccess(string name, int goal, int nuts, int dollars, int permits, int xp, int viewers)
    {
        MissionEvent(name, GA_MISSION_STATE.COMPLETE_SUCCESS, CHALLENGE, goal, 0, string.Empty, nuts, dollars, permits, xp, viewers);
    }

    //------------------------------------------------------------------------------
    // Event: 9001
    // Description: Triggered on selection of 'Chassis' part in Editor UI.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void CarPartChassis(int partId, string partName)
    {
        // Each car section only changes the subType2 label. Everything else comes from
        // CustomiseSnapshot.
        CustomiseSnapshot(partId, partName, CAR_SECTION_CHASSIS);
    }

    //------------------------------------------------------------------------------
    // Event: 9002
    // Description: Triggered on selection of 'Engine' part in Editor UI.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void CarPartEngine(int partId, string partName)
    {
        CustomiseSnapshot(partId, partName, CAR_SECTION_ENGINE);
    }

    //------------------------------------------------------------------------------
    // Event: 9003
    // Description: Triggered on selection of 'Wheels' part in Editor UI.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void CarPartWheels(int partId, string partName)
    {
        CustomiseSnapshot(partId, partName, CAR_SECTION_WHEELS);
    }

    //------------------------------------------------------------------------------
    // Event: 9004
    // Description: Triggered on selection of 'Brakes' part in Editor UI.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void CarPartBrakes(int partId, string partName)
    {
        CustomiseSnapshot(partId, partName, CAR_SECTION_BRAKES);
    }

    //------------------------------------------------------------------------------
    // Event: 9005
    // Description: Triggered on selection of 'Roof' part in Editor UI.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void CarPartRoof(int partId, string partName)
    {
        CustomiseSnapshot(partId, partName, CAR_SECTION_ROOF);
    }

    //------------------------------------------------------------------------------
    // Event: 9006
    // Description: Triggered on selection of 'Rear' part in Editor UI.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void CarPartRear(int partId, string partName)
    {
        CustomiseSnapshot(partId, partName, CAR_SECTION_REAR);
    }

    //------------------------------------------------------------------------------
    // Event: 9007
    // Description: Triggered on selection of 'Front' part in Editor UI.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void CarPartFront(int partId, string partName)
    {
        CustomiseSnapshot(partId, partName, CAR_SECTION_FRONT);
    }

    //------------------------------------------------------------------------------
    // Event: 9008
    // Description: Triggered on selection of 'Sides' part in Editor UI.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void CarPartSides(int partId, string partName)
    {
        CustomiseSnapshot(partId, partName, CAR_SECTION_SIDES);
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Stunt Select
    // Reporting Event: 10001
    // Helpful for when the Player first starts the game.
    // Only the Player's balances are needed for this case.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageStuntSelect()
    {
        // Sends only balances, so v4 to v6 are null.
        Engage(ENGAGE_STUNT_SELECT, _permits, _nuts, _dollars);
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Stunt Select
    // Reporting Event: 10002
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageStuntSelectAfterStunt(int lastStunt, int failCount)
    {
        // The last stunt goes in v4, the fail count in v5 and the mission type in v6.
        Engage(ENGAGE_STUNT_SELECT, _permits, _nuts, _dollars, lastStunt, failCount, STUNT);
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Stunt Select
    // Reporting Event: 10003
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageStuntSelectAfterGoal(int lastGoal, int failCount)
    {
        Engage(ENGAGE_STUNT_SELECT, _permits, _nuts, _dollars, lastGoal, failCount, CHALLENGE);
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Challenge Select
    // Reporting Event: 10004
    // Helpful for when the Player first starts the game.
    // Only the Player's balances are needed for this case.
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageGoalSelect()
    {
        Engage(ENGAGE_CHALLENGE_SELECT, _permits, _nuts, _dollars);
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Challenge Select
    // Reporting Event: 10005
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageGoalSelectAfterStunt(int lastStunt, int failCount)
    {
        Engage(ENGAGE_CHALLENGE_SELECT, _permits, _nuts, _dollars, lastStunt, failCount, STUNT);
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Challenge Select
    // Reporting Event: 10006
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageGoalSelectAfterGoal(int lastGoal, int failCount)
    {
        Engage(ENGAGE_CHALLENGE_SELECT, _permits, _nuts, _dollars, lastGoal, failCount, CHALLENGE);
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Level Start
    // Reporting Event: 10007
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageStuntStart(int stunt, int stage, int failCount)
    {
        // Stunt scenarios add the stage as a string in v7. Goal scenarios leave v7 as "".
        Engage(ENGAGE_LEVEL_START, _permits, _nuts, _dollars, stunt, failCount, STUNT, stage.ToString());
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Level Start
    // Reporting Event: 10008
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageGoalStart(int goal, int failCount)
    {
        Engage(ENGAGE_LEVEL_START, _permits, _nuts, _dollars, goal, failCount, CHALLENGE);
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Mission Failed
    // Reporting Event: 10009
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageStuntFail(int stunt, int stage, int failCount)
    {
        Engage(ENGAGE_MISSION_FAILED, _permits, _nuts, _dollars, stunt, failCount, STUNT, stage.ToString());
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Mission Failed
    // Reporting Event: 10010
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageGoalFail(int goal, int failCount)
    {
        Engage(ENGAGE_MISSION_FAILED, _permits, _nuts, _dollars, goal, failCount, CHALLENGE);
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Mission Succeeded
    // Reporting Event: 10011
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageStuntSuccess(int stunt, int stage, int failCount)
    {
        Engage(ENGAGE_MISSION_SUCCEEDED, _permits, _nuts, _dollars, stunt, failCount, STUNT, stage.ToString());
    }

    //------------------------------------------------------------------------------
    // Engage Scenario: Mission Succeeded
    // Reporting Event: 10012
    //------------------------------------------------------------------------------

    [Conditional("ANALYTICS_ENABLED")]
    public void EngageGoalSuccess(int goal, int failCount)
    {
        Engage(ENGAGE_MISSION_SUCCEEDED, _permits, _nuts, _dollars, goal, failCount, CHALLENGE);
    }
}
