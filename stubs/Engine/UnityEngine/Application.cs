// Stands in for UnityEngine.Application, RuntimePlatform, ApplicationInstallMode and SystemInfo.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum ApplicationInstallMode { Unknown = 0, Store = 1, DeveloperBuild = 2, Adhoc = 3, Enterprise = 4, Editor = 5 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        static string dataFolder = Path.Combine(Path.GetTempPath(), "engine-standin-data");

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>
        /// Settable here, unlike Unity's read-only path, and the getter creates the folder on each
        /// read.
        /// </summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataFolder); return dataFolder; }
            set { dataFolder = value; }
        }

        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string version { get { return "1.0.0"; } }
        public static string productName { get { return "Game"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static string installerName { get { return ""; } }
        public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.Unknown; } }
        public static bool IsQuitting { get; private set; }

        public static void OpenURL(string url) { Debug.Log("[Application] OpenURL: " + url); }

        /// <summary>
        /// The process keeps running: Quit only sends OnApplicationQuit, raises quitting and saves
        /// PlayerPrefs, once until Reset.
        /// </summary>
        public static void Quit()
        {
            if (IsQuitting) return;
            IsQuitting = true;
            EngineLoop.SendToAll("OnApplicationQuit");
            quitting?.Invoke();
            PlayerPrefs.Save();
        }

        internal static void RaiseLog(string message, string stackTrace, LogType type) { logMessageReceived?.Invoke(message, stackTrace, type); }

        internal static void Reset() { IsQuitting = false; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A random id saved in the data folder, not one read from the hardware.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "DeviceId.txt");
                if (!File.Exists(file))
                    File.WriteAllText(file, Convert.ToHexString(SHA1.HashData(Guid.NewGuid().ToByteArray())).ToLowerInvariant());
                return File.ReadAllText(file).Trim();
            }
        }

        public static string deviceModel { get { return "PC"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static int systemMemorySize { get { return 4096; } }
        public static string processorType { get { return "Generic CPU"; } }
    }
}
