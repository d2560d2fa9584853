// Engine stand-in: Component and Behaviour. Not Unity's code; only what the game's scripts use.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_go;
        internal bool m_awoken;
        internal bool m_pending;

        public Component()
        {
            m_go = Player.TakeCreatingFor();
        }

        internal override string GetName() { return ReferenceEquals(m_go, null) ? string.Empty : m_go.name; }

        internal override void SetName(string value)
        {
            if (!ReferenceEquals(m_go, null))
            {
                m_go.name = value;
            }
        }

        /// <summary>
        /// Unlike Unity, which throws when the game reads gameObject of a destroyed component, this
        /// stub still returns the owner it had.
        /// </summary>
        public GameObject gameObject { get { return m_go; } }
        public Transform transform { get { return ReferenceEquals(m_go, null) ? null : m_go.m_transform; } }

        public T GetComponent<T>() { return (T)(object)Lookup.First(m_go, typeof(T)); }
        public Component GetComponent(Type type) { return Lookup.First(m_go, type); }
        public T[] GetComponents<T>() { return Lookup.All<T>(m_go, false, true); }
        public T GetComponentInChildren<T>() { return (T)(object)Lookup.InChildren(m_go, typeof(T)); }
        public T[] GetComponentsInChildren<T>() { return Lookup.All<T>(m_go, true, false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Lookup.All<T>(m_go, true, includeInactive); }

        // Old shortcut properties (Unity 3/4).
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        // Engine state a clone must not inherit.
        internal virtual void ResetForClone(GameObject owner)
        {
            m_go = owner;
            m_awoken = false;
            m_pending = false;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal bool m_live;   // OnEnable sent and no OnDisable since

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                Player.Sync(this);
            }
        }

        internal override void ResetForClone(GameObject owner)
        {
            base.ResetForClone(owner);
            m_live = false;
        }
    }
}
