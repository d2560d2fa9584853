// Engine stand-in: ScriptableObject (data assets). Not Unity's code; only what the game's scripts use.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        // Creates the asset and sends it OnEnable, as the engine does when an asset loads.
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Player.SendMessage(so, "OnEnable");
            return so;
        }
    }
}
