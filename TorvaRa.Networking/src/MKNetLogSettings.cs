/*
 * A ScriptableObject loaded from Resources that holds the log levels for MKNet and its modules.
 * Requests has its own level, while every other module uses its own logMode only when its
 * overrideDefault flag is set and otherwise falls back to DefaultLogMode. Instance loads the asset
 * on first access and caches it.
 */
#region — MKNetLogSettings MK.Networking
using UnityEngine;

namespace TorvaRa.Networking
{
    [CreateAssetMenu(fileName = "MKNet_LogSettings.asset", menuName = "TorvaRa/MKNet/LogSettings")]
    public class MKNetLogSettings : ScriptableObject
    {
        public const string RESOURCE_LOCATION = "MKNet_LogSettings";

        private static MKNetLogSettings instance;

        [SerializeField, Tooltip("Controlls the default log setting if perModuleControl is set to false.")]
        private LoggingMode defaultLogMode = default;

        [SerializeField, Tooltip("Log settings for Request/Response system.")]
        private LoggingMode requests = default;

        [Header("Overrides"), SerializeField, Tooltip("Log settings for User Identification system.")]
        private LogSetting userID = default;

        [SerializeField, Tooltip("Log settings for Config system.")]
        private LogSetting config = default;

        [SerializeField, Tooltip("Log settings for User Data system.")]
        private LogSetting userData = default;

        [SerializeField, Tooltip("Log settings for Content Codes system.")]
        private LogSetting contentCodes = default;

        [SerializeField, Tooltip("Log settings for AssetBundles system.")]
        private LogSetting assetBundles = default;

        [SerializeField, Tooltip("Log settings for notifications.")]
        private LogSetting notifications = default;

        [SerializeField, Tooltip("Log settings for ABTesting system.")]
        private LogSetting abTesting = default;

        [SerializeField, Tooltip("Log settings for UserFiles system.")]
        private LogSetting userFiles = default;

        /// <summary>
        /// Loads the asset from "MKNet_LogSettings" in a Resources folder. If it is not found, an
        /// error is logged and null is returned, and the load is tried again on each access until
        /// it succeeds.
        /// </summary>
        public static MKNetLogSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load<MKNetLogSettings>(RESOURCE_LOCATION);

                    if (instance == null)
                        Debug.LogError("[MKNetLogSettings] Failed to load settings asset from resources.");
                }

                return instance;
            }
        }

        public static class LogPreference
        {
            /// <summary>
            /// Disabled is another name for LoggingMode.NoLogging.
            /// </summary>
            public const LoggingMode Disabled = LoggingMode.NoLogging;
        }

        /// <summary>
        /// One of these is serialized per module; logMode starts as ErrorsOnly but only has an
        /// effect when overrideDefault is true.
        /// </summary>
        [System.Serializable]
        public class LogSetting
        {
            public bool overrideDefault;
            public LoggingMode logMode = LoggingMode.ErrorsOnly;
        }

        public LoggingMode DefaultLogMode => defaultLogMode;

        /// <summary>
        /// Requests is set directly and takes no part in the override scheme, so DefaultLogMode
        /// never affects MKNet's request logging.
        /// </summary>
        public LoggingMode Requests => requests;

        /// <summary>
        /// For example, with overrideDefault false this returns DefaultLogMode, and with
        /// overrideDefault true and logMode Verbose it returns Verbose; the properties below follow
        /// the same rule.
        /// </summary>
        public LoggingMode UserID => userID.overrideDefault ? userID.logMode : DefaultLogMode;

        public LoggingMode Config => config.overrideDefault ? config.logMode : DefaultLogMode;

        public LoggingMode UserData => userData.overrideDefault ? userData.logMode : DefaultLogMode;

        public LoggingMode ContentCodes => contentCodes.overrideDefault ? contentCodes.logMode : DefaultLogMode;

        public LoggingMode AssetBundles => assetBundles.overrideDefault ? assetBundles.logMode : DefaultLogMode;

        public LoggingMode Notifications => notifications.overrideDefault ? notifications.logMode : DefaultLogMode;

        public LoggingMode ABTesting => abTesting.overrideDefault ? abTesting.logMode : DefaultLogMode;

        public LoggingMode UserFiles => userFiles.overrideDefault ? userFiles.logMode : DefaultLogMode;
    }
}
#endregion
