using UnityEngine;

namespace TorvaRa
{
    // The colours that callers name for a log line.
    public static class MKColor
    {
        public const string green = "green";
    }

    // The game's log: each line goes to the Unity console, tinted with a rich-text colour when
    // one is given, as in Log("Quest started.", "green").
    public static class MKLog
    {
        public static void Log(string message, string color = null)
        {
            Debug.Log(Tint(message, color));
        }

        public static void LogError(string message, string color = null)
        {
            Debug.LogError(Tint(message, color));
        }

        static string Tint(string message, string color)
        {
            return string.IsNullOrEmpty(color) ? message : string.Format("<color={0}>{1}</color>", color, message);
        }
    }
}
