// Stand-in for UnityEngine (Unity engine core): Debug; errors and exceptions are kept for the host. Not Unity's code; written from the game's calls.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Engine.Write("", message); }
        public static void LogWarning(object message) { Engine.Write("Warning: ", message); }
        public static void LogError(object message) { Engine.Error(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Engine.Error(exception.ToString()); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }
}
