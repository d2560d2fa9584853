// Engine stand-in: the coroutine scheduler (simulated time, nested routines, waits). Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives coroutines on simulated time. Each coroutine keeps a stack of enumerators, so a
    /// yielded IEnumerator runs nested within the same call, and any other yield sets a wait that
    /// Resume checks on each pass. Waits for seconds, for another coroutine or for a polled WWW or
    /// AsyncOperation are checked only in the NextFrame pass, never in the frame they were yielded.
    /// A coroutine that throws is logged and ended, and ending one resumes the routines waiting on
    /// it at once. The Stop methods only mark a coroutine done; Resume later drops it from the
    /// active list.
    /// </summary>
    internal static class Scheduler
    {
        static readonly List<Coroutine> s_active = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null.");
                return null;
            }
            if (Object.IsNull(owner) || Object.IsNull(owner.m_go) || !owner.m_go.activeInHierarchy)
            {
                string n = Object.IsNull(owner) ? "null" : owner.name;
                Debug.LogError("Coroutine couldn't be started because the the game object '" + n + "' is inactive!");
                return new Coroutine { m_done = true, m_owner = owner, m_name = name };
            }
            Coroutine co = new Coroutine { m_owner = owner, m_name = name, m_routine = routine };
            co.m_stack.Push(routine);
            s_active.Add(co);
            Advance(co);
            return co;
        }

        internal static Coroutine StartByName(MonoBehaviour owner, string methodName, object value, bool withArg)
        {
            MethodInfo m = MessageTable.FindCoroutine(owner.GetType(), methodName, withArg);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            IEnumerator e;
            try
            {
                e = (IEnumerator)m.Invoke(owner, args);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
                return null;
            }
            return Start(owner, e, methodName);
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                SetWait(co, y);
                return;
            }
        }

        static void SetWait(Coroutine co, object y)
        {
            co.m_waitObj = y;
            co.m_waitFrame = Time.frameCount;
            WaitForSeconds ws = y as WaitForSeconds;
            Coroutine other = y as Coroutine;
            if (ws != null)
            {
                co.m_waitKind = WaitKind.Seconds;
                co.m_waitUntil = Time.s_time + ws.m_seconds;
            }
            else if (y is WaitForFixedUpdate)
            {
                co.m_waitKind = WaitKind.FixedUpdate;
            }
            else if (y is WaitForEndOfFrame)
            {
                co.m_waitKind = WaitKind.EndOfFrame;
            }
            else if (other != null && !other.m_done)
            {
                co.m_waitKind = WaitKind.Routine;
                if (other.m_waiters == null)
                {
                    other.m_waiters = new List<Coroutine>();
                }
                other.m_waiters.Add(co);
            }
            else if (y is WWW || y is AsyncOperation)
            {
                co.m_waitKind = WaitKind.Poll;
            }
            else
            {
                co.m_waitKind = WaitKind.NextFrame;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_done = true;
            co.m_stack.Clear();
            List<Coroutine> waiters = co.m_waiters;
            co.m_waiters = null;
            if (waiters == null)
            {
                return;
            }
            // A routine waiting on this one goes on at once.
            foreach (Coroutine w in waiters)
            {
                if (!w.m_done && ReferenceEquals(w.m_waitObj, co))
                {
                    w.m_waitObj = null;
                    Advance(w);
                }
            }
        }

        // Nothing yielded resumes in the frame it was yielded in, except fixed/end-of-frame waits.
        static bool Ready(Coroutine co, WaitKind pass)
        {
            if (pass == WaitKind.NextFrame && Time.frameCount <= co.m_waitFrame)
            {
                return false;
            }
            switch (co.m_waitKind)
            {
                case WaitKind.NextFrame:
                    return pass == WaitKind.NextFrame;
                case WaitKind.Seconds:
                    return pass == WaitKind.NextFrame && Time.s_time >= co.m_waitUntil - 1e-6;
                case WaitKind.FixedUpdate:
                    return pass == WaitKind.FixedUpdate;
                case WaitKind.EndOfFrame:
                    return pass == WaitKind.EndOfFrame;
                case WaitKind.Routine:
                    Coroutine other = co.m_waitObj as Coroutine;
                    return pass == WaitKind.NextFrame && (other == null || other.m_done);
                case WaitKind.Poll:
                    if (pass != WaitKind.NextFrame)
                    {
                        return false;
                    }
                    WWW www = co.m_waitObj as WWW;
                    AsyncOperation op = co.m_waitObj as AsyncOperation;
                    return www != null ? www.isDone : op == null || op.isDone;
            }
            return false;
        }

        // Resumes every coroutine whose wait is over (pass: NextFrame after Update, FixedUpdate after FixedUpdate).
        internal static void Resume(WaitKind pass)
        {
            Coroutine[] snapshot = s_active.ToArray();
            s_active.RemoveAll(c => c.m_done);
            foreach (Coroutine co in snapshot)
            {
                if (!co.m_done && Ready(co, pass))
                {
                    Advance(co);
                }
            }
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null)
            {
                co.m_done = true;
                co.m_stack.Clear();
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_active)
            {
                if (ReferenceEquals(co.m_owner, owner))
                {
                    Stop(co);
                }
            }
        }

        internal static void StopByName(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in s_active)
            {
                if (ReferenceEquals(co.m_owner, owner) && co.m_name == name)
                {
                    Stop(co);
                }
            }
        }

        internal static void StopRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_active)
            {
                if (ReferenceEquals(co.m_owner, owner) && ReferenceEquals(co.m_routine, routine))
                {
                    Stop(co);
                }
            }
        }

        internal static void Clear()
        {
            s_active.Clear();
        }
    }
}
