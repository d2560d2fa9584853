// Engine stand-in: MonoBehaviour (coroutines). Declares no message methods: the loop finds them by reflection. Not Unity's code; only what the game's scripts use.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;


        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Scheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return Scheduler.StartByName(this, methodName, null, false);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Scheduler.StartByName(this, methodName, value, true);
        }

        // Stops only the coroutines that were started by this name.
        public void StopCoroutine(string methodName)
        {
            Scheduler.StopByName(this, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Scheduler.StopRoutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scheduler.Stop(routine);
        }

        public void StopAllCoroutines()
        {
            Scheduler.StopAll(this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal override void ResetForClone(GameObject owner)
        {
            base.ResetForClone(owner);
            m_started = false;
        }
    }
}
