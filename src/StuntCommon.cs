/*
 * Scene-wide hub for a stunt: one instance publishes itself and its sibling UI components through
 * static accessors for other objects to use. Awake caches the components, and Start subscribes to
 * "StuntBroadcast", shows the intro camera and turns off the game's audio listener. A Play
 * broadcast starts the start lights, resets the car at the current challenge's start point and
 * switches to the car camera. OnDestroy turns the audio listener back on and unsubscribes.
 */
using UnityEngine;

// NOTE: This class communicates events and state between the various
// NOTE: objects in the in the scene.

public class StuntCommon : CustomMonoBehaviour, IBroadcastListener
{
	/// <summary>
	/// Set in Awake, so the last instance to wake replaces any earlier one.
	/// </summary>
	static StuntCommon				m_Component;
	public bool					m_worldrotatecamera;
	public float					m_CameraHeight;
	public float					m_CameraDistance = 5.0f;
	public Vector3					m_CameraLookAt = Vector3.zero;
	public CarCamera				m_CarCamera;
	public IntroCamera				m_IntroCamera;
	public PausePopupBox			m_PausePopupBox;
	public EndOfStuntPopupBox		m_EndOfStuntPopupBox;
	public PauseExitConfirmPopupBox		m_PauseExitConfirmPopupBox;
	public ComingSoonPopupBox		m_ComingSoonPopupBox;
	public WonAMedalPopupBox		m_WonAMedalPopupBox;
	public SocialPostConfirmPopupBox	m_SocialPostConfirmPopupBox;
	public LevelPassUsedPopup		m_LevelPassUsedPopup;
	InStuntUI						m_InStuntUI;
	private InStuntHud				m_InStuntHud;
	StartLights						m_StartLights;
	InStuntScoreboard				m_InStuntScoreboard;
	ScoreboardController			m_ScoreboardController;
	//---------------------------------------------------------------------
	private static GameObject m_GameObject = null;
	/// <summary>
	/// Acts only on broadcasts named "StuntBroadcast" whose content is Play, and ignores every
	/// other broadcast.
	/// </summary>
	bool		IBroadcastListener.Listen( IBroadcast broadcast )
	{
		if(broadcast.name == "StuntBroadcast")
		{
			StuntBroadcast.Content bc = (StuntBroadcast.Content)broadcast.content;
			if(bc == StuntBroadcast.Content.Play)
			{
				// Relies on Awake having found a StartLights on this object, and on
				// ChallengeManager already having a current challenge.
				startLights.StartSequence();
				Transform startPoint = ChallengeManager.comp.currentChallenge.m_CarStartPoint;
				Car.comp.ResetCar(startPoint.position,startPoint.rotation);
								
				// Turns off the intro camera that Start turned on, and turns on the car camera.
				m_IntroCamera.gameObject.active = false;
				m_CarCamera.gameObject.active = true;
			}
		}
		// This only uses the broadcast but allows others to also listen in on the broadcast
		return false;
	}
	public static GameObject go
	{
		get { return m_GameObject; }
	}
	//--- PROPERTIES ---
	//------------------
	public static StuntCommon comp
	{
	   	get { return m_Component; }
	}
	public bool worldrotatecamera
	{
		get { return m_worldrotatecamera; }
		set { m_worldrotatecamera = value; }
	}
	public float cameraHeight
	{
		get { return m_CameraHeight; }
		set { m_CameraHeight = value; }
	}
	public float cameraDistance
	{
		get { return m_CameraDistance; }
		set { m_CameraDistance = value; }
	}
	public Vector3 cameraLookAt
	{
		get { return m_CameraLookAt; }
		set { m_CameraLookAt = value; }
	}
	public PausePopupBox pausePopupBox
	{
		get { return m_PausePopupBox; }
	}
	public EndOfStuntPopupBox endOfStuntPopupBox
	{
		get { return m_EndOfStuntPopupBox; }
	}
	public PauseExitConfirmPopupBox pauseExitConfirmPopupBox
	{
		get { return m_PauseExitConfirmPopupBox; }
	}
	public ComingSoonPopupBox comingSoonPopupBox
	{
		get { return m_ComingSoonPopupBox; }
	}
	public WonAMedalPopupBox WonAMedalPopupBox
	{
	    get { return m_WonAMedalPopupBox; }
	}
	public SocialPostConfirmPopupBox socialPostConfirmPopupBox
	{
		get { return m_SocialPostConfirmPopupBox; }
	}
	public LevelPassUsedPopup levelPassUsedPopup
	{
		get { return m_LevelPassUsedPopup; }
	}
	public InStuntUI inStuntUI
	{
	    get { return m_InStuntUI; }
	}
	public InStuntHud inStuntHud
	{
	    get { return m_InStuntHud; }
	}
	public StartLights startLights
	{
	    get { return m_StartLights; }
	}
	public InStuntScoreboard inStuntScoreboard
	{
	    get { return m_InStuntScoreboard; }
	}
	public ScoreboardController scoreboardController
	{
	    get { return m_ScoreboardController; }
	}

    protected override void Awake()
    {
		m_GameObject = gameObject;
		m_Component	= this;
		
		// Each GetComponent call looks only on this GameObject, so a missing component leaves its
		// property null.
		m_InStuntUI 		= GetComponent<InStuntUI>();
		m_InStuntHud 		= GetComponent<InStuntHud>();
		m_StartLights 		= GetComponent<StartLights>();
		m_InStuntScoreboard	= GetComponent<InStuntScoreboard>();
		m_ScoreboardController	= GetComponent<ScoreboardController>();
	   	
		// The base Awake runs after the static references and cached components are set.
		base.Awake();
	}
	protected virtual void Start()
	{
		// Subscribes in Start rather than Awake, and only for the "StuntBroadcast" name.
		m_BroadcastListenerHelper	= new BroadcastListenerHelper(BroadcastManager.comp,this,new string[]{"StuntBroadcast"});
		m_BroadcastListenerHelper.Attach();
	
		// The scene opens on the intro camera, and the car camera stays off until Play.
		m_CarCamera.gameObject.active	= false;
		m_IntroCamera.gameObject.active	= true;
		// The game's listener stays off while this object exists, and OnDestroy switches it back
		// on.
		if(Game.comp.audioListener != null)
			Game.comp.audioListener.enabled = false;
	}
	protected virtual void Update()
	{
	}
	
	protected virtual void OnDestroy()
	{
		if(Game.comp.audioListener != null)
			Game.comp.audioListener.enabled = true;
		// Assumes Start ran and created the helper before the object is destroyed.
		m_BroadcastListenerHelper.Detach();
	}
}
