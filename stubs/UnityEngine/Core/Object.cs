// Engine stand-in: Object, the base of everything the engine owns. Not Unity's code; only what the game's scripts use.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;

        int m_id;
        string m_name;
        internal bool m_destroyed;

        public Object()
        {
            // IDs here count up from 1 in creation order, and a clone takes the next one in
            // CloneRaw; Unity gives objects made at run time negative IDs.
            m_id = ++s_nextId;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_name ?? string.Empty; }
        internal virtual void SetName(string value) { m_name = value; }

        public int GetInstanceID() { return m_id; }

        // A destroyed object is "null" to the game.
        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return m_destroyed;
            }
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode() { return m_id; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Removed at the end of the frame (OnDestroy is called then).
        public static void Destroy(Object obj)
        {
            Player.QueueDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Player.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (!ReferenceEquals(c, null))
            {
                go = c.gameObject;
            }
            if (!ReferenceEquals(go, null))
            {
                Engine.KeepAcrossLoads(go);
            }
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, true, position, rotation);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        // Shallow copy with a fresh identity (used by Instantiate).
        internal Object CloneRaw()
        {
            Object o = (Object)MemberwiseClone();
            o.m_id = ++s_nextId;
            o.m_destroyed = false;
            return o;
        }
    }
}
