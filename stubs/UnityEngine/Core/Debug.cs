// Stand-in for UnityEngine.Debug: logs to the console and to Application.logMessageReceived; drawing does nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// The context argument is ignored here; in Unity it links the message to that object in
        /// the Editor console.
        /// </summary>
        public static void Log(object message, Object context = null)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message, Object context = null)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message, Object context = null)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Report(text, type);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f)
        {
        }
    }

    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }
}
