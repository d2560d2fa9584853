// Engine stand-in: GameObject (components, activation, old shortcut properties). Not Unity's code; only what the game's scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        int m_layer;

        public GameObject()
            : this("New Game Object") { }

        public GameObject(string name)
        {
            SetName(name);
            m_transform = (Transform)Player.CreateComponent(this, typeof(Transform));
            Player.RegisterObject(this);
        }

        public GameObject(string name, params Type[] components)
            : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub keeps any int, whereas Unity rejects layer values outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer { get { return m_layer; } set { m_layer = value; } }

        // Unity 4: the setter sets this object's own flag; the getter answers "active in hierarchy".
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }


        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; !ReferenceEquals(t, null); t = t.m_parent)
                {
                    if (!t.m_go.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            m_activeSelf = value;
            Player.SyncTree(this);
        }

        // Sets the flag on this object and every descendant.
        public void SetActiveRecursively(bool state)
        {
            foreach (GameObject go in Player.Subtree(this))
            {
                go.m_activeSelf = state;
            }
            Player.SyncTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Player.AddComponent(this, typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Player.AddComponent(this, componentType);
        }

        public T GetComponent<T>() { return (T)(object)Lookup.First(this, typeof(T)); }
        public Component GetComponent(Type type) { return Lookup.First(this, type); }
        public T[] GetComponents<T>() { return Lookup.All<T>(this, false, true); }
        public T GetComponentInChildren<T>() { return (T)(object)Lookup.InChildren(this, typeof(T)); }
        public T[] GetComponentsInChildren<T>() { return Lookup.All<T>(this, true, false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Lookup.All<T>(this, true, includeInactive); }

        // Old shortcut properties (Unity 3/4).
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        // Legacy animation sampling: nothing is animated here.
        public void SampleAnimation(AnimationClip animation, float time) { }
    }
}
