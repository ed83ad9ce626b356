// Stand-in for Unity's UnityEngine.Debug (printed to the console with its level, raised to Application.logMessageReceived), LogType, Gizmos.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogError(object message) => Write(LogType.Error, message);

        // An exception that the engine caught in a script's callback: reported even with the logger off, as Unity's player does.
        internal static void Uncaught(Exception exception) =>
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", true);

        static void Write(LogType type, object message, string stackTrace = null, bool always = false)
        {
            if (!always && !unityLogger.logEnabled) return;
            string text = message?.ToString() ?? "Null";
            Console.WriteLine($"[{type}] {text}");
            if (type == LogType.Exception) Console.WriteLine(stackTrace);
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    // Scene-view drawing: nothing is drawn here.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
