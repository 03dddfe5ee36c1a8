#region — MKNetTime MK.Networking
using System;
using UnityEngine;

namespace TorvaRa.Networking
{
    public static class MKNetTime
    {
        private static DateTime epochZero = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Added to local UTC milliseconds to estimate server time. The value is cached in
        /// PlayerPrefs as a string, because prefs have no long type.
        /// </summary>
        private static long offsetFromServerMilliseconds = 0;
        private static bool needsCacheLoad = true;
        private static long trustworthyWindowMs = 0;

        private const string OFFSET_PREFS_KEY = "MKNet_Time_Delta_MS";
        private const string LAST_SYNC_PREFS_KEY = "MKNet_Time_LastSync";
        private static long LastSyncTimestamp
        {
            get
            {
                long ret = 0;
                // A missing or unparsable value reads as 0, meaning no sync has happened yet.
                string storedValue = PlayerPrefs.GetString(LAST_SYNC_PREFS_KEY, "0");
                long.TryParse(storedValue, out ret);
                return ret;
            }
            set { PlayerPrefs.SetString(LAST_SYNC_PREFS_KEY, value.ToString()); }
        }

        /// <summary>
        /// Returned the cached difference between the server time and local time (ms) or 0 if there is no cached value.
        /// </summary>
        public static long OffsetFromServerMilliseconds
        {
            get
            {
                // The prefs are read only on the first get in a session. A bad stored value is
                // reset to 0.
                if (needsCacheLoad)
                {
                    needsCacheLoad = false;
                    string stored = PlayerPrefs.GetString(OFFSET_PREFS_KEY, "0");
                    if (!long.TryParse(stored, out offsetFromServerMilliseconds))
                    {
                        Debug.LogError("Failed to load cached server offset, resetting to 0.");
                        offsetFromServerMilliseconds = 0;
                    }
                }
                return offsetFromServerMilliseconds;
            }
            private set
            {
                // Prefs are written only when the offset actually changes.
                if (offsetFromServerMilliseconds != value)
                {
                    offsetFromServerMilliseconds = value;
                    PlayerPrefs.SetString(OFFSET_PREFS_KEY, value.ToString());
                }
            }
        }

        // Primary — UTC
        public static long GetServerUTCNowTimestamp() => GetLocalUTCNowTimestamp() + OffsetFromServerMilliseconds;
        public static DateTime GetServerUTCNow() => ConvertToDateTime(GetServerUTCNowTimestamp());
        public static DateTime GetLocalUTCNow() => DateTime.UtcNow;
        /// <summary>
        /// Milliseconds since the Unix epoch, in UTC, with the fraction truncated.
        /// </summary>
        public static long GetLocalUTCNowTimestamp() => (long)(DateTime.UtcNow.Subtract(epochZero).TotalMilliseconds);

        // Convenience
        public static DateTime ConvertToDateTime(long timestamp) => epochZero.AddMilliseconds(timestamp);
        public static long ConvertToEpoch(DateTime dateTime) => (long)(dateTime.Subtract(epochZero).TotalMilliseconds);

        /// <summary>
        /// Trustworthy = we have synced with the server recently enough TrustworthyWindow milliseconds.
        /// This is a utility function to help keep our clocks close in sync with the backend time. Backend time is truth.
        /// This can prevent some local clock issues, such as players becoming invincible).
        /// TrustworthyWindow is a separate argument for assist with managing grace periods and cheating (and how to
        /// respond to people in a bad patch of network coverage).
        /// </summary>
        public static bool IsServerTimeTrustworthy()
        {
            return IsServerTimeTrustworthy(GetServerUTCNow());
        }

        /// <summary>
        /// The result is true only if the given server time lies within trustworthyWindowMs of the
        /// last sync. The window is 0 until one of the setters is called.
        /// </summary>
        public static bool IsServerTimeTrustworthy(DateTime future)
        {
            return ConvertToEpoch(future) - LastSyncTimestamp <= trustworthyWindowMs;
        }

        public static void SetTrustworthyWindow(long milliseconds)
        {
            trustworthyWindowMs = milliseconds;
        }

        public static void SetTrustWorthyWindow(TimeSpan timespan)
        {
            trustworthyWindowMs = (long)timespan.TotalMilliseconds;
        }

        /// <summary>
        /// Called manually from MKNet to determine the relative shift from the server time.
        /// </summary>
        /// <param name="clientSendTime">Millisecond timestamp of when we sent the request.</param>
        /// <param name="response">Response containing the server timestamp.</param>
        internal static void SetOffsetFromRequest(long clientSendTime, MKResponseData response)
        {
            // The server is assumed to stamp the response halfway through the round trip. For
            // example, with a send at 1000, a receive at 1200 and a server stamp of 5100, the
            // offset is 5100 - 1000 - 100 = 4000.
            var clientReceiveTime = GetLocalUTCNowTimestamp();
            var requestTime = clientReceiveTime - clientSendTime;

            OffsetFromServerMilliseconds = response.serverTimestamp - clientSendTime - requestTime / 2;
            // This must run after the offset update, so the sync time is recorded in the newly
            // corrected server time.
            LastSyncTimestamp = GetServerUTCNowTimestamp();
        }
    }
}
#endregion
