using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Stunt audio.
/// </summary>
public class StuntAudio :
    CustomMonoBehaviour,
    IBroadcastListener
{
    static StuntAudio m_Component = null;

    /// <summary>
    /// Gets the <see cref="StuntAudio"/> component instance.
    /// </summary>
    /// <value>The component.</value>
    public static StuntAudio comp
    {
        get { return m_Component; }
    }

    /// <summary>
    /// The audio clip challenge completed.
    /// </summary>
    public AudioClip m_ChallengeCompleted;

    /// <summary>
    /// The audio clip challenge failed.
    /// </summary>
    public AudioClip m_ChallengeFailed;

    /// <summary>
    /// The red.
    /// </summary>
    public AudioClip m_Red;

    /// <summary>
    /// The red amber.
    /// </summary>
    public AudioClip m_RedAmber;

    /// <summary>
    /// The green.
    /// </summary>
    public AudioClip m_Green;
    
    /// <summary>
    /// The volume scale.
    /// </summary>
    public float m_VolumeScale = 1.0f;

    /// <summary>The pick up default.</summary>
    public AudioClip m_PickUpDefault;

    /// <summary>The pick up big.</summary>
    public AudioClip m_PickUpBig;

    /// <summary>The pick up pumpkin.</summary>
    public AudioClip m_PickUpPumpkin;

    /// <summary>
    /// Clip identifier
    /// </summary>
    public enum Clip
    {
        None,
        PickUpDefault,
        PickUpBig,
        PickUpPumpkin,
    }

    /// <summary>
    /// Clip ids map to inspector clips; None has no entry, so Play(Clip.None) plays nothing.
    /// </summary>
    private Dictionary<Clip, AudioClip> m_Clips;
    
    private AudioSource m_AudioSource;

    /// <summary>
    /// Broadcast callback.
    /// </summary>
    /// <param name="broadcast"></param>
    bool IBroadcastListener.Listen(IBroadcast broadcast)
    {
        if (broadcast.name == "StuntBroadcast")
        {
            // Stunt broadcast
            StuntBroadcast.Content content = (StuntBroadcast.Content)broadcast.content;  
            if (content == StuntBroadcast.Content.Completed)
            {
                PlayAudioClip(m_ChallengeCompleted);
            }
            else if (content == StuntBroadcast.Content.Failed)
            {
                PlayAudioClip(m_ChallengeFailed);
            }
        }
        return false;
    }

    /// <summary>
    /// Raises the start event.
    /// </summary>
    protected virtual void Start()
    {
        m_Component = this;

        // listen to BroadcastManager events
        m_BroadcastListenerHelper = new BroadcastListenerHelper
        (
            BroadcastManager.comp,
            this,
            new string[] { "StuntBroadcast" }
        );
        m_BroadcastListenerHelper.Attach();

        // An AudioSource on the same object is required; every sound plays through it.
        m_AudioSource = GetComponent<AudioSource>();

        // Generic audio
        m_Clips = new Dictionary<Clip, AudioClip>();
        m_Clips.Add(Clip.PickUpDefault, m_PickUpDefault);
        m_Clips.Add(Clip.PickUpBig, m_PickUpBig);
        m_Clips.Add(Clip.PickUpPumpkin, m_PickUpPumpkin);

        // These handlers are added but never removed, so the start lights keep calling this
        // component after it is destroyed.
        StuntCommon.comp.startLights.onRed +=  () => PlayAudioClip( m_Red );
        StuntCommon.comp.startLights.onRedAmber +=  () => PlayAudioClip( m_RedAmber );
        StuntCommon.comp.startLights.onGreen +=  () => PlayAudioClip( m_Green );
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected virtual void OnDestroy()
    {
        m_BroadcastListenerHelper.Detach();        
    }    

    /// <summary>
    /// Play the specified Clip.
    /// </summary>
    /// <param name="clip"></param>
    public void Play(Clip clip)
    {
        // Generic audio
        AudioClip audioClip;
        m_Clips.TryGetValue(clip, out audioClip);
        // An unassigned inspector slot is skipped without error.
        if (audioClip != null)
        {
            PlayAudioClip(audioClip);
        }
    }    
    
    /// <summary>
    /// Play the specified Audio Clip.
    /// </summary>
    /// <param name="audioClip"></param>
    private void PlayAudioClip(AudioClip audioClip)
    {
        // Volume is this component's scale times the settings SFX volume, for example 0.5 × 0.8 =
        // 0.4.
        float volume = m_VolumeScale * Settings.comp.sfxVolume;
        m_AudioSource.PlayOneShot(audioClip, volume);
    }

} // class StuntAudio
