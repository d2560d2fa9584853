/*
 * Runs one stunt as a singleton scene component: a small state machine advanced once per frame in
 * Update and fed by broadcasts from the UI, pause menu, HUD and challenge manager. Start publishes
 * the static instance, subscribes to those five broadcast names, passes camera overrides to
 * StuntCommon and applies skybox, fog, ambient light and shadow settings. Update moves from None
 * through Start to Introduction by itself, waits for a Play broadcast, then goes through Play to
 * Playing until the challenge manager reports success or failure. Each step queues a
 * StuntBroadcast. OnDestroy undoes the global time scale, fog and shadow-light changes.
 */
using UnityEngine;
using P31;


/// <summary>
/// Stunt.
/// </summary>
public class Stunt :
    CustomMonoBehaviour,
    IBroadcastListener
{
    /// <summary>
    /// Stunt measure.
    /// </summary>
    public enum Measure
    {
        distance,
        time,
        points,
        null_measure,
    }

    /// <summary>
    /// Stunts known by index: LIVE is the live show's stunt, the canyon jump.
    /// </summary>
    public enum Id
    {
        LIVE = 9,
    }

    /// <summary>
    /// Stunt type.
    /// </summary>
    public enum StuntType
    {
        LongJump,   // distance
        TimeTrial,  // speed time
        CarDarts,   // speed time
        Collectemup, // collect items
        HighJump,	// distance
        Null
    }

    /// <summary>
    /// State.
    /// </summary>
    enum State
    {
        /// <summary>
        /// None is the enum's zero value, so a fresh component starts in it, and Update reads it as
        /// the cue to begin the run.
        /// </summary>
        None,		// dummy
        Start,      // enter
        Introduction,
        Play,
        Playing,
        Completed,
        Failed,
    }

    /// <summary>
    /// Assigned only in Start; OnDestroy does not clear it, so comp keeps returning this instance
    /// after the object is destroyed.
    /// </summary>
    static Stunt m_Component = null;

    /// <summary>
    /// Accessor for singleton instance.
    /// </summary>
    public static Stunt comp
    {
        get { return m_Component; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is playing.
    /// </summary>
    /// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
    public bool isPlaying
    {
        // True only in Playing, not in the one-frame Play step that precedes it, nor in Completed
        // or Failed.
        get { return m_State == State.Playing; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is paused.
    /// </summary>
    /// <value><c>true</c> if this instance is paused; otherwise, <c>false</c>.</value>
    public bool isPaused
    {
        get { return m_IsPaused; }

        set
        {
            // Setting the value it already holds changes nothing: timeScale is not touched and no
            // second PauseStateChangedBroadcast is queued.
            if (value != m_IsPaused)
            {
                m_IsPaused = value;

                // pause/unpause the game
                Time.timeScale = m_IsPaused ? 0.0f : 1.0f;

                // The broadcast carries the new pause flag, true when time has just been frozen.
                BroadcastManager.comp.QueueBroadcast(new PauseStateChangedBroadcast(m_IsPaused));
            }
        }
    }

    bool m_IsPaused;
    /// <summary>
    /// Update reads m_State directly so its per-frame checks do not log, while Listen, Restart and
    /// the transitions go through the logging state property.
    /// </summary>
    State m_State;

    State state { get { Dev.Log("Stunt current state is {0}", m_State); return m_State; } set { Dev.Log("Stunt setting state to {0}", value); m_State = value; } }

    /// <summary>Light intensity.</summary>
    public float m_LightIntensity = 0.75f;

    /// <summary>Ambient light color.</summary>
    public Color m_AmbientLightColor = new Color(0.2f, 0.2f, 0.2f);

    /// <summary>The dynamic shadow color.</summary>
    public Color m_DynamicShadowColor = new Color(0.55f, 0.6f, 0.75f);

    /// <summary>Fog color.</summary>
    public Color m_FogColor = Color.gray;

    /// <summary>Fog enabled, start and end distances.</summary>
    public bool m_Fog;
    /// <summary>
    /// Used as linear fog distances by SetRenderSettings; with the defaults 0 and 300, fog thickens
    /// from the camera out to 300 units.
    /// </summary>
    public float m_FogStart;
    public float m_FogEnd = 300;

    /// <summary>The height below which is considered to be water.</summary>
    public float m_WaterHeight = -100000;

    /// <summary>
    /// Whether the camera rotates with the world.
    /// </summary>
    public bool m_WorldRotateCamera;

	/// <summary>
	/// When m_OverrideCamera is false, Start ignores the three camera fields below and StuntCommon
	/// keeps its own values.
	/// </summary>
	public bool m_OverrideCamera;
	public float m_CameraHeight;
	public float m_CameraDistance = 5f;
	public Vector3 m_CameraLookAt = Vector3.zero;

    /// <summary>The directional light.</summary>
    public Light m_DirectionalLight;

    /// <summary>
    /// Set in Start alongside comp and, like it, left set after destroy.
    /// </summary>
    private static GameObject m_GameObject = null;
    public static GameObject go { get { return m_GameObject; } }

    /// <summary>
    /// Dispatches on the broadcast's name string, so each branch name must match one registered in
    /// Start or it is never reached. Content is cast to that broadcast's own Content enum.
    /// </summary>
    bool IBroadcastListener.Listen(IBroadcast broadcast)
    {
        if (broadcast.name == "SettingsMenuBroadcast")
        {
            SettingsMenuBroadcast.Content content = (SettingsMenuBroadcast.Content)broadcast.content; 
            // A None setting-menu broadcast is deliberately ignored.
            if (content == SettingsMenuBroadcast.Content.None)
            {
            }
            else if (content == SettingsMenuBroadcast.Content.Closed)
            {
                // The settings menu is opened from the pause menu (see the Settings case below),
                // so closing it reopens the pause popup instead of resuming.
                StuntCommon.comp.pausePopupBox.Open();
            }
        }
        else if (broadcast.name == "StuntUIBroadcast")
        {
            StuntUIBroadcast.Content content = (StuntUIBroadcast.Content)broadcast.content;
            if (content == StuntUIBroadcast.Content.Play)
            {
                // Moves out of Introduction; the next Update runs the Play step, which queues the
                // Play broadcast and enters Playing.
                state = State.Play;
                Flurry.getAdForSpace("results_banner");
            }
            else if (content == StuntUIBroadcast.Content.PlayAgain)
            {
                // Restart also ends in Play, so the following Update performs the Play step.
                // Unpausing first puts timeScale back to 1 for the new run.
                state = State.Play;
                isPaused = false;
                Restart();
                Flurry.getAdForSpace("results_banner");
            }
            else if (content == StuntUIBroadcast.Content.NextChallenge)
            {
                ExitToNextChallenge();
            }
            else if (content == StuntUIBroadcast.Content.Garage)
            {
                Game.comp.analytics.AccessGarage();
                ExitToGarage();
            }
            else if (content == StuntUIBroadcast.Content.MainMenu)
            {
                Game.comp.analytics.AccessMainMenu();
                ExitToMainMenu();
            }
            else if (content == StuntUIBroadcast.Content.NewStunt)
            {
                ExitToNewStunt();
            }
            else if (content == StuntUIBroadcast.Content.FCMenu)
            {
                ExitToFCMenu();
            }
        }
        else if (broadcast.name == "PauseMenuBroadcast")
        {
            PauseMenuBroadcast.Content content = (PauseMenuBroadcast.Content)broadcast.content;
            if (content == PauseMenuBroadcast.Content.Continue)
            {
                isPaused = false;
            }
            else if (content == PauseMenuBroadcast.Content.Restart)
            {
                isPaused = false;
                Restart();
            }
            else if (content == PauseMenuBroadcast.Content.Settings)
            {
                SettingsMenu.comp.Open();
            }
            else if (content == PauseMenuBroadcast.Content.Garage)
            {
                Game.comp.analytics.AccessGarage();
                ExitToGarage();
            }
            else if (content == PauseMenuBroadcast.Content.MainMenu)
            {
                Game.comp.analytics.AccessMainMenu();
                ExitToMainMenu();
            }
        }
        else if (broadcast.name == "StuntHUDBroadcast")
        {
            StuntHUDBroadcast.Content content = (StuntHUDBroadcast.Content)broadcast.content;
            if (content == StuntHUDBroadcast.Content.Pause)
            {
                // Time.timeScale 0 freezes physics and scaled time, but Update still runs, so the
                // state machine keeps polling while paused.
                isPaused = true;
            }
            else if (content == StuntHUDBroadcast.Content.HireTheStig)
            {
                // The HireTheStig button also just pauses; resuming is left to whatever later sets
                // isPaused false.
                isPaused = true;
            }
        }
        else if (broadcast.name == "ChallengeManagerBroadcast")
        {
            ChallengeManagerBroadcast.Content content = (ChallengeManagerBroadcast.Content)broadcast.content;
            Dev.Log("Stunt listens to ChallengeManagerBroadcast: {0}", content);
            if (content == ChallengeManagerBroadcast.Content.ChallengeCompleted)
            {
                // Only honoured while Playing, so a late or repeated report is ignored. Completed
                // or Failed is broadcast at most once per run until Restart returns to Play.
                if (state == State.Playing)
                {
                    state = State.Completed;
                    BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.Completed));
                }
            }
            else if (content == ChallengeManagerBroadcast.Content.ChallengeFailed)
            {
                if (state == State.Playing)
                {
                    state = State.Failed;
                    BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.Failed));

                    // The failure is logged under the goal title when a goal is being played,
                    // otherwise under the stunt name with its stunt and challenge indices.
                    string eventID = string.Empty;
                    if (Game.comp.IsPlayingGoal())
                    {
                        eventID = Goals.GetGoalTitleString(Game.comp.selectedGoal);
                        Game.comp.analytics.GoalFailure(eventID, Game.comp.selectedGoal);

                    }
                    else
                    {
                        eventID = StuntDataManager.GetStuntName((int)Game.comp.selectedStunt);
                        Game.comp.analytics.StuntFailure(eventID, (int)Game.comp.selectedStunt, (int)Game.comp.selectedChallenge);
                    }

                }
            }
        }
        // Every branch falls through to false; nothing here is reported back as handled.
        return false;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected virtual void Start()
    {
        // set instance pointer
        m_GameObject = gameObject;
        // Other scripts reading comp or go before this Start runs will not see this instance.
        m_Component = this;

        // set up broadcast handling
        m_BroadcastListenerHelper = new BroadcastListenerHelper
        (
            BroadcastManager.comp,
            this,
            new string[] 
            {
                "SettingsMenuBroadcast",
                "StuntUIBroadcast",
                "PauseMenuBroadcast",
                "StuntHUDBroadcast",
                "ChallengeManagerBroadcast",
            }
        );
        // Attached here and detached in OnDestroy; the two must stay paired or a destroyed stunt
        // would keep receiving broadcasts.
        m_BroadcastListenerHelper.Attach();

        // Set the worldrotate in StuntsCommon to the state we specified.
        StuntCommon.comp.worldrotatecamera = m_WorldRotateCamera;

		// Set overridden camera variables if requested
		if( m_OverrideCamera )
		{
			// Written straight into StuntCommon, so these values persist there for as long as that
			// object lives.
			StuntCommon.comp.cameraHeight = m_CameraHeight;
			StuntCommon.comp.cameraDistance = m_CameraDistance;
			StuntCommon.comp.cameraLookAt = m_CameraLookAt;
		}

        // Set the skybox for this track
        Skybox skybox = GetComponent<Skybox>();
        if (skybox)
        {
            // Without a Skybox component the global skybox is left as it was; the exit methods set
            // it to null so it does not carry over.
            RenderSettings.skybox = GetComponent<Skybox>().material;
        }
        
		// Applied after the skybox so that ambient light and fog come from this component's
		// fields.
		SetRenderSettings();
		
		// Set directional light properties
		m_DirectionalLight.shadows = LightShadows.None;
		// Real-time shadows are turned off on the light; the dynamic shadow projector is given
		// this light instead and draws the car's shadow.
		m_DirectionalLight.intensity = m_LightIntensity;
		
		// Set the dynamic shadow light and colour
		CarCommon.comp.m_DynamicShadowProjector.directionalLight = m_DirectionalLight;
		// Global shader property, so every material that reads _ShadowColor picks up this tint.
		Shader.SetGlobalColor("_ShadowColor", m_DynamicShadowColor);
    }

	private void SetRenderSettings()
	{
        RenderSettings.ambientLight = m_AmbientLightColor;
		RenderSettings.fog = m_Fog;
		RenderSettings.fogColor = m_FogColor;
		RenderSettings.fogStartDistance = m_FogStart;
		RenderSettings.fogEndDistance = m_FogEnd;
        // Linear mode is what makes the start and end distances take effect.
        RenderSettings.fogMode = FogMode.Linear;        
	}
	
    /// <summary>
    /// Update this instance.
    /// </summary>
    protected virtual void Update()
    {
        // One transition per frame: frame 1 None queues Start, enters Start and spends a permit;
        // frame 2 queues Intro and enters Introduction, where it idles until a Play broadcast. In
        // Completed and Failed the engine is switched off on every frame.
        if (m_State == State.None)
        {
            BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.Start));
            state = State.Start;
            // The permit is spent on the first entry only; Restart spends again for each replay.
            SpendPermit();
        }
        else if (m_State == State.Start)
        {
            BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.Intro));
            state = State.Introduction;

            if (Game.comp.IsPlayingGoal())
            {
                Game.comp.analytics.EngageGoalStart(Game.comp.selectedGoal, PlayerProgress.m_lastgoalfailcount);
            }
            else
            {
                // The previous failure count is sent with the start event so repeated attempts can
                // be told apart.
                Game.comp.analytics.EngageStuntStart((int)Game.comp.selectedStunt, (int)Game.comp.selectedChallenge, PlayerProgress.m_laststuntfailcount);   // Flurry analytics
            }
            
        }
        else if (m_State == State.Introduction)
        {
        }
        else if (m_State == State.Play)
        {
            // The start lights are reset before the Play broadcast, so listeners see them zeroed
            // when play begins.
            StuntHUD.ZeroStartLights();
            BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.Play));
            state = State.Playing;

            if (Game.comp.IsPlayingGoal())
            {
                string eventID = Goals.GetGoalTitleString(Game.comp.selectedGoal);
                Game.comp.analytics.GoalStart(eventID, Game.comp.selectedGoal);   // Flurry analytics
                // Records what was last played, goal or stunt, only when play actually begins, not
                // during the introduction.
                PlayerProgress.SetLastGoalPlayed(Game.comp.selectedGoal);
            }
            else
            {
                string eventID = StuntDataManager.GetStuntName((int)Game.comp.selectedStunt);
                Game.comp.analytics.StuntStart(eventID, (int)Game.comp.selectedStunt, (int)Game.comp.selectedChallenge);   // Flurry analytics
                PlayerProgress.SetLastStuntPlayed((int)Game.comp.selectedStunt);
            }
        }
        else if (m_State == State.Playing)
        {
        }
        else if (m_State == State.Completed)
        {
            // engine off
            EnginePlayer.SwitchOnOffEngine(false);
        }
        else if (m_State == State.Failed)
        {
            // engine off
            EnginePlayer.SwitchOnOffEngine(false);
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected virtual void OnDestroy()
    {
        // The projector's light is cleared before this component and its light go away, and time
        // scale is put back to 1 so that leaving while paused does not freeze the next scene.
        CarCommon.comp.m_DynamicShadowProjector.directionalLight = null;
        m_BroadcastListenerHelper.Detach();
        Time.timeScale = 1.0f;
        // Fog is a global render setting and would otherwise stay on in whatever scene loads next.
        RenderSettings.fog = false;
    }

    /// <summary>
    /// Restart this instance.
    /// </summary>
    protected void Restart()
    {
        // Resets the lights, logs a fresh start, queues Restart, spends a permit and returns to
        // Play, so the next Update re-enters Playing.
        StuntHUD.ZeroStartLights();

        string eventID = string.Empty;
        if (Game.comp.IsPlayingGoal())
        {
            eventID = Goals.GetGoalTitleString(Game.comp.selectedGoal);
            Game.comp.analytics.GoalStart(eventID, Game.comp.selectedGoal);   // Flurry analytics
        }
        else
        {
            eventID = StuntDataManager.GetStuntName((int)Game.comp.selectedStunt);
            Game.comp.analytics.StuntStart(eventID, (int)Game.comp.selectedStunt, (int)Game.comp.selectedChallenge);   // Flurry analytics
        }

        // Queued, so listeners receive it after this call returns, not immediately.
        BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.Restart));
        SpendPermit();
        // Going back to Play re-arms the ChallengeManager handlers, which only respond while
        // Playing.
        state = State.Play;
    }

    /// <summary>
    /// The start and each restart spend a permit where one is needed and the player has one (the
    /// HUD shows it going as the lights start).
    /// </summary>
    void SpendPermit()
    {
        // A permit is taken only when this stunt and challenge need one and the player holds at
        // least one; with none left the run still starts, as nothing here blocks it.
        if (PlayerProgress.IsPermitNeeded(Game.comp.selectedStunt, Game.comp.selectedChallenge) && PlayerProgress.GetRacePermits() > 0)
        {
            RewardHandler.TakePermits(1);
        }
    }

    /// <summary>
    /// Exit to garage.
    /// </summary>
    protected void ExitToGarage()
    {
        // Each exit only clears the skybox and queues a StuntBroadcast naming the destination;
        // leaving the scene is left to whoever listens.
        RenderSettings.skybox = null;
        BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.ExitToGarage));
    }

    /// <summary>
    /// Exit to the main menu.
    /// </summary>
    protected void ExitToMainMenu()
    {
        // Same pattern as ExitToGarage, with the main menu as the destination.
        RenderSettings.skybox = null;
        BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.ExitToMainMenu));
    }

    /// <summary>
    /// Goto next challenge.
    /// </summary>
    protected void ExitToNextChallenge()
    {
        // Same pattern, asking listeners to go on to the next challenge.
        RenderSettings.skybox = null;
        BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.ExitToNextChallenge));
    }


    /// <summary>
    /// Goto the New Stunt Menu
    /// </summary>
    protected void ExitToNewStunt()
    {
        // Same pattern, with the new stunt menu as the destination.
        RenderSettings.skybox = null;
        BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.ExitToNewStunt));
    }

    /// <summary>
    /// Goto the Front Cover Menu
    /// </summary>
    protected void ExitToFCMenu()
    {
        // Same pattern, with the front cover menu as the destination.
        RenderSettings.skybox = null;
        BroadcastManager.comp.QueueBroadcast(new StuntBroadcast(StuntBroadcast.Content.ExitToFCMenu));
    }
}// class Stunt
