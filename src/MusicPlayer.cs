using UnityEngine;
using System.Collections.Generic;

public class MusicPlayer : MonoBehaviour
{
	/// <summary>
	/// None clears the clip. Every other value needs an entry in m_Clips.
	/// </summary>
	public enum Track
	{
		None,
		Theme,
		A,
		B,
		C,
		D,
		Halloween
	}
	
	//
	// Singleton stuff
	//
	
	private static MusicPlayer m_Component = null;

	public static MusicPlayer comp
	{
		get { return m_Component; }
	}
	
	//
	// Member data
	//
	
	public AudioClip m_Theme;
	public AudioClip m_A;
	public AudioClip m_B;
	public AudioClip m_C;
	public AudioClip m_D;
	public AudioClip m_Halloween;
	
	private Track m_CurrentTrack;
	private Track m_PreviousTrack;
	private Dictionary<Track, AudioClip> m_Clips;
	
	public Track currentTrack
	{
		get { return m_CurrentTrack; }
		set
		{
			if (m_CurrentTrack != value)
			{
				m_CurrentTrack = value;
				
				// Set the audio clip, will stop any currently playing clip
				if (m_CurrentTrack != Track.None)
				{
					AudioClip clip = m_Clips[m_CurrentTrack];
					m_AudioSource.clip = clip;
					
					// previousTrack remembers the last non-theme track, so the theme can be played
					// in between and the earlier track resumed.
					if (m_CurrentTrack != Track.Theme)
					{
						m_PreviousTrack = m_CurrentTrack;
					}
				}
				else
				{
					m_AudioSource.clip = null;
				}
			}
		}
	}
	
	public Track previousTrack
	{
		get { return m_PreviousTrack; }
	}
	
	private AudioSource m_AudioSource;
	
	public float m_VolumeScale = 1.0f;
	private float m_Volume = 1.0f;
	/// <summary>
	/// The applied volume is the setting times m_VolumeScale. An unchanged setting is skipped, so a
	/// new m_VolumeScale only takes effect on the next change or Play.
	/// </summary>
	private float volume
	{
		get { return m_Volume; }
		set
		{
			if (m_Volume != value)
			{
				m_Volume = value;
				m_AudioSource.volume = m_Volume * m_VolumeScale;
			}
		}
	}
	
	void Awake()
	{
		m_Component = this;
	}
	
	// Use this for initialization
	void Start()
	{
		m_AudioSource = GetComponent<AudioSource>();
		
		m_Clips = new Dictionary<Track, AudioClip>();
		m_Clips.Add(Track.Theme, m_Theme);
		m_Clips.Add(Track.A, m_A);
		m_Clips.Add(Track.B, m_B);
		m_Clips.Add(Track.C, m_C);
		m_Clips.Add(Track.D, m_D);
		m_Clips.Add(Track.Halloween, m_Halloween);
		
		// Tracks later changes to the music volume setting. The lambda is never removed.
		Settings.comp.onMusicVolumeChanged += () => volume = Settings.comp.musicVolume;
	}
	
	public void Play()
	{
		volume = Settings.comp.musicVolume;		// Not nice, but will catch anything that we've missed
		m_AudioSource.volume = m_Volume * m_VolumeScale;
		m_AudioSource.Play();
	}
	
	public void Stop()
	{
			m_AudioSource.Stop();
	}

	public void Pause()
	{
		m_AudioSource.Pause();
	}
}
