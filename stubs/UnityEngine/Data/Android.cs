// Engine stand-in: Android Java bridge (no Java here: calls do nothing and return empty values). Not Unity's code; only what the game's scripts use.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_className;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
        }

        public string className { get { return m_className; } }

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) { return Empty<T>(methodName); }

        public void CallStatic(string methodName, params object[] args) { }

        public T CallStatic<T>(string methodName, params object[] args) { return Empty<T>(methodName); }
        public T Get<T>(string fieldName) { return Empty<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Empty<T>(fieldName); }

        public void Set<T>(string fieldName, T val) { }

        public void SetStatic<T>(string fieldName, T val) { }


        public void Dispose() { }

        // "" for strings and an empty Java object for objects, so callers can go on; default otherwise.
        static T Empty<T>(string member)
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)string.Empty;
            }
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(member);
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className) { }
    }

    public static class AndroidJNI
    {
        public static IntPtr ExceptionOccurred() { return IntPtr.Zero; }

        public static void ExceptionClear() { }

        public static int AttachCurrentThread() { return 0; }
    }
}
