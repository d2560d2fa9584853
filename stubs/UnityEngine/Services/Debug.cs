// Engine stand-in: Debug (to the host's log sink). Not Unity's code; only what the game's scripts use.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Sends all output to the host log with Warning, Error or Exception prefixes; unlike Unity,
    /// context objects are ignored and DrawLine draws nothing.
    /// </summary>
    public static class Debug
    {
        public static bool isDebugBuild { get { return StandIn.Engine.DebugBuild; } }

        public static void Log(object message) { Engine.WriteLog(Text(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Engine.WriteLog("Warning: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Engine.WriteLog("Error: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            Engine.WriteLog("Exception: " + exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }


        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
