// Engine stand-in: Instantiate (deep copy of a GameObject hierarchy, references remapped into the copy). Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component comp = original as Component;
            GameObject go = !ReferenceEquals(comp, null) ? comp.m_go : original as GameObject;
            if (ReferenceEquals(go, null))
            {
                return original.CloneRaw();
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component> clones = new List<Component>();
            GameObject root = CloneTree(go, null, map, clones);
            root.name = go.name + "(Clone)";
            Transform rt = root.m_transform;
            rt.m_localPosition = place ? position : go.m_transform.position;
            rt.m_localRotation = place ? rotation : go.m_transform.rotation;
            rt.m_localScale = go.m_transform.m_localScale;
            foreach (Component c in clones)
            {
                Remap(c, map);
            }
            Player.SyncTree(root);
            return !ReferenceEquals(comp, null) ? (Object)map[comp] : root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> clones)
        {
            GameObject dst = new GameObject(src.name);
            dst.m_activeSelf = src.m_activeSelf;
            dst.layer = src.layer;
            map[src] = dst;
            Transform st = src.m_transform;
            Transform dt = dst.m_transform;
            map[st] = dt;
            dt.m_localPosition = st.m_localPosition;
            dt.m_localRotation = st.m_localRotation;
            dt.m_localScale = st.m_localScale;
            if (!ReferenceEquals(parent, null))
            {
                dt.m_parent = parent;
                parent.m_children.Add(dt);
            }
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed)
                {
                    continue;
                }
                Component cc = (Component)c.CloneRaw();
                cc.ResetForClone(dst);
                dst.m_components.Add(cc);
                MonoBehaviour mb = cc as MonoBehaviour;
                if (!ReferenceEquals(mb, null))
                {
                    Player.Behaviours.Add(mb);
                }
                map[c] = cc;
                clones.Add(cc);
            }
            foreach (Transform child in st.m_children)
            {
                CloneTree(child.m_go, dt, map, clones);
            }
            return dst;
        }

        // Script fields that point into the original now point into the copy; arrays and lists are copied.
        static void Remap(Component c, Dictionary<object, object> map)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Every writable reference field declared in the game's classes is handled
                    // here, private and non-serialized fields included. Unity's Instantiate copies
                    // and remaps only serialized fields, so there a non-serialized field of the
                    // copy does not carry the original's value.
                    if (f.IsInitOnly || f.FieldType.IsValueType)
                    {
                        continue;
                    }
                    object v = f.GetValue(c);
                    object nv;
                    if (v == null)
                    {
                        continue;
                    }
                    if (v is Object)
                    {
                        if (map.TryGetValue(v, out nv))
                        {
                            f.SetValue(c, nv);
                        }
                    }
                    else if (v is Array)
                    {
                        Array a = (Array)((Array)v).Clone();
                        if (a.Rank == 1)
                        {
                            for (int i = 0; i < a.Length; i++)
                            {
                                object e = a.GetValue(i);
                                if (e != null && map.TryGetValue(e, out nv))
                                {
                                    a.SetValue(nv, i);
                                }
                            }
                        }
                        f.SetValue(c, a);
                    }
                    else if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        IList list = (IList)Activator.CreateInstance(v.GetType());
                        foreach (object e in (IList)v)
                        {
                            list.Add(e != null && map.TryGetValue(e, out nv) ? nv : e);
                        }
                        f.SetValue(c, list);
                    }
                }
            }
        }
    }
}
