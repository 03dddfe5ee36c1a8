/*
 * Tracks whether the server is reachable by posting to "connect" and publishing changes through
 * onConnectedStateChanged. Init creates one hidden object that survives scene loads. Its coroutine
 * runs a check every ConnectionTestFrequency seconds, and resuming the app triggers an extra
 * check. A frequency of 0 or less disables both.
 */
using System.Collections;
using UnityEngine;

namespace TorvaRa.Networking
{
    public class MKConnect : MonoBehaviour
    {
        private static MKConnect instance;
        private static bool connected;
        /// <summary>
        /// Forces the first assignment to raise the event even when it equals the default false, so
        /// listeners always receive an initial state.
        /// </summary>
        private static bool firstValueSet = true;

        public delegate void ConnectionStateChangeDelegate(bool connected);

        public static event ConnectionStateChangeDelegate onConnectedStateChanged;

        public static bool Connected
        {
            get
            {
                return connected;
            }

            set
            {
                if(firstValueSet || connected != value)
                {
                    firstValueSet = false;
                    connected = value;
                    if (onConnectedStateChanged != null)
                        onConnectedStateChanged(connected);
                }
            }
        }

        internal static void Init()
        {
            if(instance == null)
            {
                instance = new GameObject("MKConnect").AddComponent<MKConnect>();
                instance.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(instance.gameObject);
                
                if (MKNetSettings.Instance.ConnectionTestFrequency > 0)
                    instance.StartCoroutine(instance.Poll(MKNetSettings.Instance.ConnectionTestFrequency));
            }
        }

        IEnumerator Poll(int frequency)
        {
            while(true)
            {
                // WaitForSecondsRealtime ignores Time.timeScale, so pausing game time does not
                // stop polling.
                yield return new WaitForSecondsRealtime(frequency);
                TriggerConnectionCheck();
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (!paused && MKNetSettings.Instance.ConnectionTestFrequency > 0)
                TriggerConnectionCheck();
        }

        private void TriggerConnectionCheck()
        {
            MKNet.SendSilentPost("connect", null, new MKRequestBody(), (result) =>
            {
                // Any error response, whatever its cause, counts as disconnected.
                Connected = !result.IsError;
            });
        }
    }
}
