/*
 * A ScriptableObject loaded from Resources that holds MKNet's configuration: server roots,
 * connection test frequency, retry count, timeout, compression mode and upload limit. Each server
 * entry picks a localhost, staging or production address from the editor and debug-build state
 * when it is read. All values are exposed as read-only properties, and Instance loads the asset on
 * first access.
 */
#region — MKNetSettings MK.Networking
using UnityEngine;

namespace TorvaRa.Networking
{
    [CreateAssetMenu(fileName = "MKNet_Settings.asset", menuName = "TorvaRa/MKNet/Settings")]
    public class MKNetSettings : ScriptableObject
    {
        public const string RESOURCE_LOCATION = "MKNet_Settings";

        private static MKNetSettings instance;

        public enum CompressionMode
        {
            None,
            CompressAll,
            CompressOnRelease
        }

        [System.Serializable]
        private struct ServerDefinition
        {
            [SerializeField]
            private string production;

            [SerializeField]
            private string staging;

            [SerializeField]
            private string localhost;

            [SerializeField]
            private bool useLocalInEditor;

            /// <summary>
            /// Chooses the address on each read: the editor with useLocalInEditor gives localhost,
            /// the editor otherwise or any debug build gives staging, and only non-debug player
            /// builds give production.
            /// </summary>
            public string Address
            {
                get
                {
                    if (Application.isEditor && useLocalInEditor)
                        return localhost;
                    else if (Application.isEditor || Debug.isDebugBuild)
                        return staging;
                    else
                        return production;
                }
            }
        }

        [Header("Server URLS")]
        [SerializeField, Tooltip("URLs of the target server for this project.")]
        private ServerDefinition server = default;

        [SerializeField, Tooltip("URLs of the target asset bundle server for this project.")]
        private ServerDefinition assetBundleServer = default;

        [Header("Module settings")]
        [SerializeField, Tooltip("Frequency in seconds that MKNet will check to see if it can reach the server.")]
        private int connectionTestFrequency = default;

        [SerializeField, Tooltip("If true, MKUserData.Set operations will not push changes to player prefs until Save is called, if false they will be pushed to player prefs imediately.")]
        private bool deferPrefSaves = default;

        [Header("Web Request Settings")]
        [SerializeField, Tooltip("How many times should a request attempt to complete before reporting failure.")]
        private int sendAttempts = 1;

        /// <summary>
        /// Each attempt gets the full timeout, so with 10 seconds and 3 attempts a request that
        /// keeps failing can take up to about 30 seconds before its callback runs.
        /// </summary>
        [SerializeField, Tooltip("Timeout to apply to any web requests going through MKNet.")]
        private int requestTimeoutSeconds = 10;

        [SerializeField, Tooltip("Controlls if the traffic send through MKNet is compressed/encrypted or not.")]
        private CompressionMode compression = CompressionMode.CompressOnRelease;

        [SerializeField, Tooltip("Max number of kb allowed per upload from MKUserFiles module.")]
        private int maxUploadSizeKb = 1024;

        /// <summary>
        /// Uses the same lazy load as the log settings: null when "MKNet_Settings" is missing, with
        /// the load tried again on the next access.
        /// </summary>
        public static MKNetSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load<MKNetSettings>(RESOURCE_LOCATION);

                    if (instance == null)
                        Debug.LogError("[MKNetSettings] Failed to load settings asset from resources.");
                }

                return instance;
            }
        }

        public string Server => server.Address;

        public string AssetBundleServer => assetBundleServer.Address;

        public int SendAttempts => sendAttempts;

        public int RequestTimeoutSeconds => requestTimeoutSeconds;

        public CompressionMode Compression => compression;

        public int ConnectionTestFrequency => connectionTestFrequency;

        public bool DeferPrefSaves => deferPrefSaves;

        /// <summary>
        /// Converts the kilobyte setting to bytes by multiplying by 1024, so the default of 1024
        /// gives 1,048,576 bytes.
        /// </summary>
        public int MaxUploadSizeBytes => maxUploadSizeKb * 1024;
    }
}
#endregion
