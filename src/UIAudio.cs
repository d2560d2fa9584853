/*
 * Plays UI sound effects chosen by enum through the AudioSource on the same GameObject, mapping
 * each Clip value to a clip set in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using Dravevia;

public class UIAudio : MonoBehaviour
{
  public AudioClip m_DefaultSelect;
  public AudioClip m_DefaultBack;
  public AudioClip m_DefaultLocked;

  public float m_VolumeScale = 1.0f;

  static UIAudio m_Component = null;

  public enum Clip
  {
    None,
    DefaultSelect,
    DefaultBack,
    DefaultLocked
  }

  Dictionary<Clip, AudioClip> m_Clips = null;

  AudioSource m_AudioSource = null;

  public static UIAudio comp
  {
    get
    {
      return m_Component;
    }
  }

  void Start()
  {
    m_Component = this;

    m_AudioSource = GetComponent<AudioSource>();

    m_Clips = new Dictionary<Clip, AudioClip>();
    m_Clips.Add(Clip.DefaultSelect, m_DefaultSelect);
    m_Clips.Add(Clip.DefaultBack, m_DefaultBack);
    m_Clips.Add(Clip.DefaultLocked, m_DefaultLocked);
  }

  public void Play(Clip clip)
  {
    AudioClip ac;
    // Clip.None has no entry and unassigned clips are null, so in both cases nothing plays.
    m_Clips.TryGetValue(clip, out ac);

    if (ac != null)
    {
      // Example: a volume scale of 0.8 with an sfxVolume of 0.5 plays the clip at 0.4.
      float volume = m_VolumeScale * Settings.comp.sfxVolume;

      m_AudioSource.PlayOneShot(ac, volume);
    }
  }
}
