// Engine stand-in: finds a script's message methods (Awake, Update, ...) by reflection, once per type. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MessageTable
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, MessageTable> s_cache = new Dictionary<Type, MessageTable>();
        static readonly Dictionary<(Type, string), MethodInfo> s_named = new Dictionary<(Type, string), MethodInfo>();

        public MethodInfo Awake, OnEnable, OnDisable, OnDestroy, Start;
        public MethodInfo FixedUpdate, Update, LateUpdate, OnGUI, OnPostRender;
        public MethodInfo OnApplicationPause, OnApplicationQuit;
        public MethodInfo OnTriggerEnter, OnTriggerStay, OnTriggerExit;
        public MethodInfo OnCollisionEnter, OnCollisionStay, OnCollisionExit;

        public static MessageTable For(Type type)
        {
            MessageTable t;
            if (!s_cache.TryGetValue(type, out t))
            {
                t = new MessageTable();
                t.Awake = Find(type, "Awake");
                t.OnEnable = Find(type, "OnEnable");
                t.OnDisable = Find(type, "OnDisable");
                t.OnDestroy = Find(type, "OnDestroy");
                t.Start = Find(type, "Start");
                t.FixedUpdate = Find(type, "FixedUpdate");
                t.Update = Find(type, "Update");
                t.LateUpdate = Find(type, "LateUpdate");
                t.OnGUI = Find(type, "OnGUI");
                t.OnPostRender = Find(type, "OnPostRender");
                t.OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool));
                t.OnApplicationQuit = Find(type, "OnApplicationQuit");
                t.OnTriggerEnter = Find(type, "OnTriggerEnter", typeof(Collider)) ?? Find(type, "OnTriggerEnter");
                t.OnTriggerStay = Find(type, "OnTriggerStay", typeof(Collider)) ?? Find(type, "OnTriggerStay");
                t.OnTriggerExit = Find(type, "OnTriggerExit", typeof(Collider)) ?? Find(type, "OnTriggerExit");
                t.OnCollisionEnter = Find(type, "OnCollisionEnter", typeof(Collision)) ?? Find(type, "OnCollisionEnter");
                t.OnCollisionStay = Find(type, "OnCollisionStay", typeof(Collision)) ?? Find(type, "OnCollisionStay");
                t.OnCollisionExit = Find(type, "OnCollisionExit", typeof(Collision)) ?? Find(type, "OnCollisionExit");
                s_cache[type] = t;
            }
            return t;
        }

        // The most-derived declaration with these parameters, searching the game's types only.
        public static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type k = type; k != null && k.Assembly != engine; k = k.BaseType)
            {
                MethodInfo m = k.GetMethod(name, Flags, null, parameters, null);
                if (m != null && !m.IsGenericMethodDefinition)
                {
                    return m;
                }
            }
            return null;
        }

        // An IEnumerator method by name taking 0 or 1 argument (for StartCoroutine(string)).
        public static MethodInfo FindCoroutine(Type type, string name, bool withArg)
        {
            var key = (type, name + (withArg ? "/1" : "/0"));
            MethodInfo found;
            if (s_named.TryGetValue(key, out found))
            {
                return found;
            }
            Assembly engine = typeof(Object).Assembly;
            MethodInfo fallback = null;
            for (Type k = type; k != null && k.Assembly != engine && found == null; k = k.BaseType)
            {
                foreach (MethodInfo m in k.GetMethods(Flags))
                {
                    if (m.Name != name || m.ReturnType != typeof(System.Collections.IEnumerator))
                    {
                        continue;
                    }
                    int n = m.GetParameters().Length;
                    if (n == (withArg ? 1 : 0))
                    {
                        found = m;
                        break;
                    }
                    if (n <= 1 && fallback == null)
                    {
                        fallback = m;
                    }
                }
            }
            found = found ?? fallback;
            s_named[key] = found;
            return found;
        }
    }
}
