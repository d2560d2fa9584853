// Engine stand-in: legacy animation (data holders) and AnimationCurve (evaluated for real). Not Unity's code; only what the game's scripts use.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        bool m_playing;

        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return m_playing; } }

        public bool Play() { m_playing = !Object.IsNull(clip); return m_playing; }
        /// <summary>
        /// Starts playing for any name, even one with no clip, where Unity returns false for an
        /// animation it cannot find.
        /// </summary>
        public bool Play(string animation) { m_playing = true; return true; }
        public void Stop() { m_playing = false; }
        /// <summary>
        /// Stops everything here, not only the named animation as in Unity.
        /// </summary>
        public void Stop(string name) { m_playing = false; }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value)
            : this()
        {
            this.time = time;
            this.value = value;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
            : this(time, value)
        {
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    // Linear between keys, clamped outside them; 0 without keys.
    public sealed class AnimationCurve
    {
        List<Keyframe> m_keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve() { }

        public Keyframe[] keys
        {
            get { return m_keys.ToArray(); }
            set
            {
                m_keys = new List<Keyframe>(value ?? new Keyframe[0]);
                m_keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return m_keys.Count; } }
        public Keyframe this[int index] { get { return m_keys[index]; } }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        /// <summary>
        /// A key at a time already taken is inserted beside it; Unity refuses it and returns -1.
        /// </summary>
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_keys.Count && m_keys[i].time < key.time)
            {
                i++;
            }
            m_keys.Insert(i, key);
            return i;
        }

        /// <summary>
        /// Tangents are ignored here; Unity uses them to shape the curve between keys.
        /// </summary>
        public float Evaluate(float time)
        {
            int n = m_keys.Count;
            if (n == 0)
            {
                return 0f;
            }
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            if (time >= m_keys[n - 1].time)
            {
                return m_keys[n - 1].value;
            }
            for (int i = 1; i < n; i++)
            {
                Keyframe b = m_keys[i];
                if (time <= b.time)
                {
                    Keyframe a = m_keys[i - 1];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * ((time - a.time) / span);
                }
            }
            return m_keys[n - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }
}
