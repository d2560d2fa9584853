// Engine stand-in: what a coroutine may yield (YieldInstruction, WaitForSeconds, WaitForFixedUpdate, Coroutine, AsyncOperation). Not Unity's code; only what the game's scripts use.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // A running coroutine; yield it to wait until it ends.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_name;
        internal IEnumerator m_routine;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal WaitKind m_waitKind;
        internal int m_waitFrame;
        internal double m_waitUntil;
        internal object m_waitObj;
        internal List<Coroutine> m_waiters;

        internal Coroutine() { }
    }

    internal enum WaitKind
    {
        NextFrame,
        Seconds,
        FixedUpdate,
        EndOfFrame,
        Routine,
        Poll,
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;

        public bool isDone { get { return m_done; } }
        public float progress { get { return m_done ? 1f : 0f; } }
        public int priority { get; set; }
    }
}
