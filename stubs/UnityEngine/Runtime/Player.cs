// Engine stand-in: the object registry and the script lifecycle (Awake, OnEnable/OnDisable, Start, destroy). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class Player
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly HashSet<GameObject> Kept = new HashSet<GameObject>();

        // While a scene builder runs, Awake/OnEnable wait here until it returns.
        internal static bool Building;
        internal static List<Component> Pending = new List<Component>();

        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<double, Object>> s_timedDestroys = new List<KeyValuePair<double, Object>>();
        static GameObject s_creatingFor;

        internal static GameObject TakeCreatingFor()
        {
            GameObject go = s_creatingFor;
            s_creatingFor = null;
            return go;
        }

        internal static void RegisterObject(GameObject go)
        {
            Objects.Add(go);
        }

        // Creates the component object bound to go (no messages yet).
        internal static Component CreateComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("AddComponent: '" + type + "' is not a concrete Component type.");
            }
            Component c;
            s_creatingFor = go;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                s_creatingFor = null;
            }
            c.m_go = go;
            go.m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                Behaviours.Add(mb);
            }
            return c;
        }

        // AddComponent: required components first, then Awake/OnEnable at once (Start is queued).
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (Object.IsNull(go))
            {
                // Unity throws MissingReferenceException for a call on a destroyed GameObject,
                // while this stub throws InvalidOperationException.
                throw new InvalidOperationException("AddComponent on a destroyed GameObject.");
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && Lookup.First(go, req) == null)
                    {
                        AddComponent(go, req);
                    }
                }
            }
            Component c = CreateComponent(go, type);
            Sync(c);
            return c;
        }

        // Brings a component's messages up to date with its object's activation and its enabled flag.
        internal static void Sync(Component c)
        {
            if (c.m_destroyed || ReferenceEquals(c.m_go, null) || c.m_go.m_destroyed)
            {
                return;
            }
            if (Building)
            {
                if (!c.m_pending)
                {
                    c.m_pending = true;
                    Pending.Add(c);
                }
                return;
            }
            GameObject go = c.m_go;
            bool act = go.activeInHierarchy;
            if (act && !c.m_awoken)
            {
                c.m_awoken = true;
                Send(c, MessageTable.For(c.GetType()).Awake);
                if (c.m_destroyed)
                {
                    return;
                }
                act = go.activeInHierarchy;
            }
            Behaviour b = c as Behaviour;
            if (ReferenceEquals(b, null))
            {
                return;
            }
            bool live = act && b.m_enabled && c.m_awoken;
            MonoBehaviour mb = b as MonoBehaviour;
            if (!act && !ReferenceEquals(mb, null))
            {
                Scheduler.StopAll(mb);
            }
            if (live == b.m_live)
            {
                return;
            }
            b.m_live = live;
            MessageTable t = MessageTable.For(c.GetType());
            Send(c, live ? t.OnEnable : t.OnDisable);
        }

        internal static void SyncTree(GameObject root)
        {
            if (ReferenceEquals(root, null))
            {
                return;
            }
            foreach (GameObject go in Subtree(root))
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    Sync(c);
                }
            }
        }

        // Ends a scene build: Awake/OnEnable for everything the builder made.
        internal static void FlushPending()
        {
            List<Component> list = Pending;
            Pending = new List<Component>();
            foreach (Component c in list)
            {
                c.m_pending = false;
                Sync(c);
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(root.m_transform, list);
            return list;
        }

        static void AddSubtree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_go);
            foreach (Transform c in t.m_children.ToArray())
            {
                AddSubtree(c, list);
            }
        }

        // Calls a message method; a script's exception is logged and the frame goes on.
        internal static object Send(Object target, MethodInfo m, params object[] args)
        {
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static void SendMessage(Object target, string name)
        {
            Send(target, MessageTable.Find(target.GetType(), name));
        }

        // Start for every live component that has not started yet.
        internal static void StartPass()
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.m_live && !mb.m_started && !mb.m_destroyed)
                {
                    mb.m_started = true;
                    MethodInfo start = MessageTable.For(mb.GetType()).Start;
                    object r = Send(mb, start);
                    System.Collections.IEnumerator e = r as System.Collections.IEnumerator;
                    if (e != null && !mb.m_destroyed && mb.m_go.activeInHierarchy)
                    {
                        Scheduler.Start(mb, e, null);
                    }
                }
            }
        }

        internal enum Pass
        {
            FixedUpdate,
            Update,
            LateUpdate,
            OnGUI,
        }

        internal static void RunPass(Pass pass)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (!mb.m_live || !mb.m_started || mb.m_destroyed)
                {
                    continue;
                }
                MessageTable t = MessageTable.For(mb.GetType());
                MethodInfo m = pass == Pass.FixedUpdate ? t.FixedUpdate : pass == Pass.Update ? t.Update : pass == Pass.LateUpdate ? t.LateUpdate : t.OnGUI;
                Send(mb, m);
            }
        }

        // Sends a message with arguments to every live script on go (OnTrigger*, OnCollision*, OnApplicationPause).
        internal static void Broadcast(GameObject go, Func<MessageTable, MethodInfo> pick, params object[] args)
        {
            if (Object.IsNull(go))
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                // Disabled scripts are skipped here, so they get no OnTrigger* or OnCollision*
                // call. Unity sends trigger and collision messages to disabled MonoBehaviours too.
                if (ReferenceEquals(mb, null) || !mb.m_live || mb.m_destroyed)
                {
                    continue;
                }
                MethodInfo m = pick(MessageTable.For(mb.GetType()));
                if (m != null)
                {
                    Send(mb, m, m.GetParameters().Length == 0 ? new object[0] : args);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (delay > 0f)
            {
                s_timedDestroys.Add(new KeyValuePair<double, Object>(Time.s_time + delay, obj));
            }
            else if (!s_destroyQueue.Contains(obj))
            {
                s_destroyQueue.Add(obj);
            }
        }

        // End of frame: everything Destroy()ed this frame goes.
        internal static void ProcessDestroys()
        {
            for (int i = s_timedDestroys.Count - 1; i >= 0; i--)
            {
                if (s_timedDestroys[i].Key <= Time.s_time + 1e-6)
                {
                    QueueDestroy(s_timedDestroys[i].Value, 0f);
                    s_timedDestroys.RemoveAt(i);
                }
            }
            while (s_destroyQueue.Count > 0)
            {
                Object[] batch = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (!ReferenceEquals(go, null))
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            }
            else if (!ReferenceEquals(c, null))
            {
                DestroyComponent(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            MessageTable t = MessageTable.For(c.GetType());
            if (!ReferenceEquals(b, null) && b.m_live)
            {
                b.m_live = false;
                Send(c, t.OnDisable);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                Scheduler.StopAll(mb);
            }
            if (c.m_awoken)
            {
                Send(c, t.OnDestroy);
            }
            c.m_destroyed = true;
            if (!ReferenceEquals(c.m_go, null))
            {
                c.m_go.m_components.Remove(c);
            }
            if (!ReferenceEquals(mb, null))
            {
                Behaviours.Remove(mb);
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> all = Subtree(root);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (!ReferenceEquals(b, null) && b.m_live)
                    {
                        b.m_live = false;
                        Send(c, MessageTable.For(c.GetType()).OnDisable);
                    }
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyComponent(c);
                    }
                }
            }
            foreach (GameObject go in all)
            {
                go.m_transform.m_destroyed = true;
                go.m_destroyed = true;
                Objects.Remove(go);
                Kept.Remove(go);
            }
            Transform p = root.m_transform.m_parent;
            if (!ReferenceEquals(p, null))
            {
                p.m_children.Remove(root.m_transform);
            }
        }

        // Every root not kept across loads (LoadLevel), or every root (Reset).
        internal static void DestroyScene(bool all)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (!go.m_destroyed && ReferenceEquals(go.m_transform.m_parent, null) && (all || !Kept.Contains(go)))
                {
                    DestroyGameObject(go);
                }
            }
            ProcessDestroys();
        }

        internal static void Clear()
        {
            Objects.Clear();
            Behaviours.Clear();
            Kept.Clear();
            Pending.Clear();
            Building = false;
            s_destroyQueue.Clear();
            s_timedDestroys.Clear();
        }
    }
}
