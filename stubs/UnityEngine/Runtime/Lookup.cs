// Engine stand-in: GetComponent searches (exact or derived type). Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Lookup
    {
        internal static Component First(GameObject go, Type type)
        {
            if (ReferenceEquals(go, null))
            {
                return null;
            }
            foreach (Component c in go.m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        // Self first, then children depth first; only active objects (Unity 4).
        internal static Component InChildren(GameObject go, Type type)
        {
            if (ReferenceEquals(go, null) || !go.activeInHierarchy)
            {
                return null;
            }
            Component c = First(go, type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform t in go.m_transform.m_children)
            {
                c = InChildren(t.m_go, type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        internal static T[] All<T>(GameObject go, bool children, bool includeInactive)
        {
            List<T> list = new List<T>();
            if (!ReferenceEquals(go, null))
            {
                Collect(go, children, includeInactive, list);
            }
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool children, bool includeInactive, List<T> list)
        {
            // When includeInactive is false, an inactive object yields nothing here, even with
            // children false. Unity's GetComponents still returns the components of an inactive
            // object.
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_components)
            {
                if (!c.m_destroyed && c is T)
                {
                    list.Add((T)(object)c);
                }
            }
            if (children)
            {
                foreach (Transform t in go.m_transform.m_children)
                {
                    Collect(t.m_go, true, includeInactive, list);
                }
            }
        }
    }
}
