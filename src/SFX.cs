/*
 * Plays named sound effects through one shared instance: Awake publishes it, Start caches the
 * AudioSource, and Play looks up the clip by name.
 */
using UnityEngine;

public class SFX : MonoBehaviour 
{	public ObjectListAsset m_Clips;

	private AudioSource m_AudioSource;

	private static SFX m_Instance;
	public static SFX	instance { get { return m_Instance; } }

	void Awake()
	{	m_Instance = this;
	}		

	void Start()
	{	m_AudioSource = GetComponent<AudioSource>();
	}
		
	public void Play(string clipName)
	{	AudioClip clip = m_Clips.GetObject<AudioClip>(clipName);

		// Names with no matching clip are ignored silently.
		if (clip != null)
		{	m_AudioSource.PlayOneShot(clip, Settings.comp.sfxVolume);
		}
	}
}
