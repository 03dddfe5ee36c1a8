// Stands in for UnityEngine.Debug: the log goes to standard output, errors and warnings prefixed.
using System;
using System.Reflection;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Fixed at false here; Unity returns true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        static void Write(LogType type, string message, string stackTrace = "")
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
            Console.Out.WriteLine(prefix + message);
            Application.RaiseLog(message, stackTrace, type);
        }

        public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null"); }
        public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null"); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            if (exception is TargetInvocationException t && t.InnerException != null) exception = t.InnerException;
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
            Console.Out.WriteLine(exception.StackTrace);
        }

        /// <summary>
        /// Draws nothing here; Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }
}
