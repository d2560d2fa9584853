/*
 * Plays sound effects tied to the player's fitted roof, rear and front car parts, driven by stunt,
 * special-use and pause broadcasts. Listen only records a new state in m_State, and Update acts on
 * it in the next frame. The one-frame states (setting up clips, starting loops, the button press,
 * stunt end and stopping loops) each run once and then move on, ending in Waiting, where
 * pitch-bend loops follow the throttle. Every frame, Update first moves the audio host toward the
 * car and recomputes pitch and volume from input. It finishes by muting all playing sources while
 * the game is in the garage.
 */
using UnityEngine;

/// <summary>
///      Controls playing add-on sound effects.
/// </summary>
public class AddOnPlayer : CustomMonoBehaviour, IBroadcastListener
{
    /// <summary>
    /// Idle lasts until the first Play broadcast; every state other than Idle, Waiting and Paused
    /// is handled for a single frame by Update, which then moves to the next state.
    /// </summary>
    private enum States
    {
        Idle,
        Waiting,
        SetUpClips,
        KickLoops,
        BigRedButtonPressed,
        StuntComplete,
        StopLoops,
        Paused,
    }

    /// <summary>
    /// Pairs a created source with its control type, which decides which states play, stop or
    /// retune it.
    /// </summary>
    private struct sourceData
    {
        public AudioSource          Source;
        public CarPartData.sfxcontrol  Type;
    }

    // ----------------------------------------------------------------------------
    // Variables
    // ----------------------------------------------------------------------------

    private States          m_State;
    /// <summary>
    /// Has a fixed capacity of ten; only the first numSources entries are filled, in the order
    /// SetUpClip adds them.
    /// </summary>
    private sourceData []   addOnPlayerAudioSource;
    private AudioClip       addOnPlayerAudioClip;
    /// <summary>
    /// Counts the filled entries; SetUpClip advances it only when a clip is found.
    /// </summary>
    private int             numSources;
    /// <summary>
    /// UpdatePitch keeps this within 1 to 2, and it is applied to playing pitch-bend loops only
    /// while Waiting.
    /// </summary>
    private float           pitch;
    /// <summary>
    /// Derived from pitch every frame, so the value set in Start is overwritten before any use.
    /// </summary>
    private float           volume;

    /// <summary>
    /// Child object that carries every AudioSource created here, so moving it moves all add-on
    /// sounds together.
    /// </summary>
    public GameObject       audioHost;


    // -----------------------------------------------------------------------------
    #region Startup
    // -----------------------------------------------------------------------------

    void Start()
    {
        // Setup messages host should be listening to
        broadcasts      = new string[] { "StuntBroadcast", "SpecialTypeBroadcast", "PauseStateChangedBroadcast" };
        listenToBroadcasts = true;

        // Create containing object
        audioHost = new GameObject("Audio Host Object");
        audioHost.transform.parent = gameObject.transform;

        // Initialise state
        m_State               = States.Idle;
        addOnPlayerAudioSource   = new sourceData[10];
        numSources            = 0;

        pitch                 = 1.0f;
        volume                = 0.0f;
    }


    // -----------------------------------------------------------------------------
    #endregion
    #region Update
    // -----------------------------------------------------------------------------

    void Update()
    {
        // Moves the host toward the car's position and rotation by at most 10 units per axis per
        // frame, so a large jump is followed over several frames.
        AudioHelper.UpdateTransforms(audioHost);

        // Pitch and volume are recomputed every frame in every state, including Idle and Paused,
        // so they keep tracking throttle even while they are not applied.
        UpdatePitch();

        switch(m_State)
        {
        case States.Idle:
            {
                break;
            }
        case States.SetUpClips:
            {
                // Sources from any earlier setup are stopped and destroyed before the new ones are
                // added.
                SetUpAllClips();
                m_State = States.KickLoops;

                break;
            }
        case States.KickLoops:
            {
                for(int loop = 0; loop < numSources; loop++)
                {
                    // Loops start at zero volume; Waiting raises them to the throttle-driven
                    // volume on the following frames.
                    if(addOnPlayerAudioSource[loop].Type == CarPartData.sfxcontrol.SFXControl_LoopPitchBend)
                    {
                        addOnPlayerAudioSource[loop].Source.loop = true;
                        addOnPlayerAudioSource[loop].Source.Play();
                        addOnPlayerAudioSource[loop].Source.volume = 0.0f;
                    }
                }

                m_State = States.Waiting;

                break;
            }
        case States.BigRedButtonPressed:
            {
                for(int loop = 0; loop < numSources; loop++)
                {
                    // Only red-start one-shots play here; other sources keep their current state.
                    if(addOnPlayerAudioSource[loop].Type == CarPartData.sfxcontrol.SFXControl_OneShotRedStart)
                    {
                        addOnPlayerAudioSource[loop].Source.Play();
                        addOnPlayerAudioSource[loop].Source.volume = Settings.comp.sfxVolume;
                    }
                }

                m_State = States.Waiting;

                break;
            }
        case States.StuntComplete:
            {
                for(int loop = 0; loop < numSources; loop++)
                {
                    if(addOnPlayerAudioSource[loop].Type == CarPartData.sfxcontrol.SFXControl_LoopPitchBend)
                    {
                        // Loops restart at the full effect volume together with the end one-shots;
                        // on the next frame StopLoops stops the loops, leaving the end one-shots
                        // to finish.
                        addOnPlayerAudioSource[loop].Source.Play();
                        addOnPlayerAudioSource[loop].Source.volume = Settings.comp.sfxVolume;
                    }

                    if(addOnPlayerAudioSource[loop].Type == CarPartData.sfxcontrol.SFXControl_OneShotEnd)
                    {
                        addOnPlayerAudioSource[loop].Source.Play();
                        addOnPlayerAudioSource[loop].Source.volume = Settings.comp.sfxVolume;
                    }
                }

                m_State = States.StopLoops;

                break;
            }
        case States.StopLoops:
            {
                for(int loop = 0; loop < numSources; loop++)
                {
                    if(addOnPlayerAudioSource[loop].Type == CarPartData.sfxcontrol.SFXControl_LoopPitchBend)
                    {
                        addOnPlayerAudioSource[loop].Source.Stop();
                    }
                }

                m_State = States.Waiting;

                break;
            }
        case States.Waiting:
            {
                UpdateLoopingEffects();
                break;
            }
        case States.Paused:
            {
                // This is reapplied every frame while paused. After unpausing, Waiting restores
                // only the pitch-bend loops, so one-shots silenced here stay silent.
                for(int loop = 0; loop < numSources; loop++)
                {
                    if(addOnPlayerAudioSource[loop].Source.isPlaying)
                    {
                        addOnPlayerAudioSource[loop].Source.volume = 0.0f;
                    }
                }

                break;
            }
        }

        // Runs after the state switch, so in the garage it overrides any volume set above in the
        // same frame.
        UpdateGarageVolumes();
    }

    /// <summary>
    /// Pitch rises by 0.005 per frame while forward input exceeds 0.1 and falls by 0.0025
    /// otherwise, so climbing from 1 to 2 takes 200 frames and falling back takes 400.
    /// </summary>
    void UpdatePitch()
    {
        if(Car.comp.inputVertical > 0.1f)
        {
            pitch += 0.005f;
        }
        else
        {
            pitch -= 0.0025f;
        }

        if(pitch > 2.0f)
        {
            pitch = 2.0f;
        }
        if(pitch < 1.0f)
        {
            pitch = 1.0f;
        }

        // pitch range: [1.0f, 2.0f]
        // desired volume range: [0.2f, 0.8f]
        // y = mx + c
        volume = 0.2f + ((pitch - 1.0f) * 0.6f);
    }

    /// <summary>
    /// Only loops that are currently playing are updated, so loops stopped by StopLoops stay
    /// silent; the effect volume setting scales the result.
    /// </summary>
    void UpdateLoopingEffects()
    {
        for(int loop = 0; loop < numSources; loop++)
        {
            if(addOnPlayerAudioSource[loop].Type == CarPartData.sfxcontrol.SFXControl_LoopPitchBend)
            {
                if(addOnPlayerAudioSource[loop].Source.isPlaying)
                {
                    addOnPlayerAudioSource[loop].Source.pitch = pitch;
                    addOnPlayerAudioSource[loop].Source.volume = volume * Settings.comp.sfxVolume;
                }
            }
        }
    }

    /// <summary>
    /// Checked every frame, so any source that is playing in the garage is muted by the end of that
    /// frame's Update.
    /// </summary>
    void UpdateGarageVolumes()
    {
        if(Game.comp.GetGameState() == Game.GameState.Garage)
        {
            for(int loop = 0; loop < numSources; loop++)
            {
                if(addOnPlayerAudioSource[loop].Source.isPlaying)
                {
                    addOnPlayerAudioSource[loop].Source.volume = 0.0f;
                }
            }
        }
    }


    /// <summary>
    ///      Set up the required audio clips.
    /// </summary>
    void SetUpAllClips()
    {
        // stop all playing sources
        // release all sources
        for (int loop = 0 ; loop < numSources ; loop++)
        {
            // A destroyed Unity object compares as false, so entries already released are skipped.
            if (addOnPlayerAudioSource[loop].Source)
            {
                addOnPlayerAudioSource[loop].Source.Stop();
                Destroy(addOnPlayerAudioSource[loop].Source);
            }
        }

        // get roof sound
        CarPartData.sfxdata CarPart = PlayerProgress.FindCarPartSFXData(CarPartData.carpartType.T_Roof);
        SetUpClip(CarPart.name.ToString(), CarPart.control);

        // get back sound
        CarPart = PlayerProgress.FindCarPartSFXData(CarPartData.carpartType.T_Rear);
        SetUpClip(CarPart.name.ToString(), CarPart.control);
        
        // get front sound
        CarPart = PlayerProgress.FindCarPartSFXData(CarPartData.carpartType.T_Front);
        SetUpClip(CarPart.name.ToString(), CarPart.control);
    }

    /// <summary>
    ///     Set up a single clip.
    /// </summary>
    /// <param name="clipName"> Name of the clip.</param>
    /// <param name="type">Type.</param>
    void SetUpClip(string clipName, CarPartData.sfxcontrol type)
    {
        // get clip
        addOnPlayerAudioClip = null;
        // A name with no matching clip leaves the result null, and no slot is used.
        addOnPlayerAudioClip = AddOnAudio.comp.getClipByName(clipName);
        
        // if got it
        if(addOnPlayerAudioClip != null)
        {
            // add source
            addOnPlayerAudioSource[numSources].Source = AudioHelper.InitAudioSourceNoLoop(addOnPlayerAudioClip, 1.0f, audioHost);
            addOnPlayerAudioSource[numSources].Type = type;
            numSources++;
        }
    }


    /// <summary>
    /// Only records state changes, leaving the audio work to Update; it returns false for every
    /// broadcast.
    /// </summary>
    public bool Listen(IBroadcast broadcast)
    {
        if(broadcast.name == "StuntBroadcast")
        {
            StuntBroadcast.Content message = (StuntBroadcast.Content)broadcast.content;
            
            // tricks completed, player pressed start
            if(message == StuntBroadcast.Content.Play)
            {
                // Play is ignored unless Idle, so clips are set up only from Idle.
                if(m_State == States.Idle)
                {
                    m_State = States.SetUpClips;
                }
            }
            
            // tricks completed
            if(message == StuntBroadcast.Content.Completed)
            {
                // Completed, Restart and Failed take effect from any state, including Idle and
                // Paused.
                m_State = States.StuntComplete;
            }
            
            // tricks completed, start again pressed
            if(message == StuntBroadcast.Content.Restart)
            {
                // Restart reuses the existing sources and only restarts the loops.
                m_State = States.KickLoops;
            }
            
            // player pressed stop
            if(message == StuntBroadcast.Content.Failed)
            {
                m_State = States.StopLoops;
            }
        }

        if(broadcast.name == "SpecialTypeBroadcast")
        {
            SpecialTypeBroadcast.Content message = (SpecialTypeBroadcast.Content)broadcast.content;
            
            // Only BeginUse has an effect; ContinueUse and EndUse are accepted and ignored.
            if(message.m_Id == SpecialTypeBroadcast.Id.BeginUse)
            {
                m_State = States.BigRedButtonPressed;
            }

            if(message.m_Id == SpecialTypeBroadcast.Id.ContinueUse)
            {
            }
            
            if(message.m_Id == SpecialTypeBroadcast.Id.EndUse)
            {
            }
        }

        if(broadcast.name == "PauseStateChangedBroadcast")
        {
            bool message = (bool)broadcast.content;
            
            if(message == true)
            {
                // Staying Idle while paused keeps a later Play able to trigger setup.
                if(m_State != States.Idle)
                {
                    m_State = States.Paused;
                }
            }
            else
            {
                // Unpausing goes to Waiting, unless still Idle before the first Play.
                if(m_State != States.Idle)
                {
                    m_State = States.Waiting;
                }
            }
        }
        
        return false;
    }


    // -----------------------------------------------------------------------------
    #endregion
    // -----------------------------------------------------------------------------
}
