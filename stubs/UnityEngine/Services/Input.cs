// Engine stand-in: Input (keys, acceleration, touches), fed by the host one frame at a time. Not Unity's code; only what the game's scripts use.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
            : this()
        {
            this.fingerId = fingerId;
            this.position = position;
            this.deltaPosition = deltaPosition;
            this.phase = phase;
            tapCount = 1;
        }

        public int fingerId { get; set; }
        public Vector2 position { get; set; }   // pixels, origin bottom-left
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] s_pendingTouches;
        internal static readonly List<KeyCode> s_pendingKeys = new List<KeyCode>();
        static Touch[] s_touches = new Touch[0];
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

        public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);

        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
        public static int touchCount { get { return s_touches.Length; } }

        // True during the one frame after the host pressed the key.
        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

        // Start of a frame: what the host queued becomes this frame's input.
        internal static void BeginFrame()
        {
            s_touches = s_pendingTouches ?? new Touch[0];
            s_pendingTouches = null;
            s_keysDown.Clear();
            foreach (KeyCode k in s_pendingKeys)
            {
                s_keysDown.Add(k);
            }
            s_pendingKeys.Clear();
            float dt = Time.deltaTime;
            for (int i = 0; i < s_touches.Length; i++)
            {
                if (s_touches[i].deltaTime == 0f)
                {
                    s_touches[i].deltaTime = dt;
                }
            }
        }

        internal static void Reset()
        {
            s_pendingTouches = null;
            s_pendingKeys.Clear();
            s_touches = new Touch[0];
            s_keysDown.Clear();
            acceleration = new Vector3(0f, 0f, -1f);
        }
    }
}
