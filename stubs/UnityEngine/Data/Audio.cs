// Engine stand-in: audio data holders (silent). Not Unity's code; only what the game's scripts use.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip() { }

        public AudioClip(string name)
        {
            this.name = name;
        }

        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        bool m_playing;

        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public bool isPlaying { get { return m_playing; } }

        /// <summary>
        /// isPlaying stays true until Stop or Pause, even after a non-looping clip would end,
        /// whereas Unity clears it then.
        /// </summary>
        public void Play() { m_playing = true; }
        public void Play(ulong delay) { m_playing = true; }
        public void Stop() { m_playing = false; }
        public void Pause() { m_playing = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioDistortionFilter : Behaviour
    {
    }
}
