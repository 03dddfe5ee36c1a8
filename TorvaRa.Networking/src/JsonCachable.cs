#region — JsonCachable MK.Networking
using Newtonsoft.Json;
using UnityEngine;

namespace TorvaRa.Networking
{
    /// <summary>
    /// Provides a simple utility for "cachable" singleton management with JSON + Prefs as the backing store.
    /// A cachable I would define as some data you store on device to disk and can be overwritten by newer data as it becomes availble
    /// for later sessions.
    /// </summary>
    internal class JsonCachable<T> where T : IVersioned
    {
        /// <summary>
        /// Cached JSON data kept in PlayerPrefs under prefsKey. CachedVersion is -1 while Data is
        /// null.
        /// </summary>
        public T Data { get; private set; }
        public int CachedVersion => Data == null ? -1 : Data.Version;

        private string prefsKey;

        public JsonCachable(string prefsKey)
        {
            this.prefsKey = prefsKey;
        }

        public T TryLoadFromPrefs()
        {
            string cachedJson = PlayerPrefs.GetString(prefsKey, string.Empty);
            // A missing or empty prefs entry leaves Data as it was, so the return value may be
            // null or an earlier value.
            if (!string.IsNullOrEmpty(cachedJson))
            {
                Data = JsonConvert.DeserializeObject<T>(cachedJson);
            }

            return Data;
        }

        public void TrySaveIfNewer(string json)
        {
            if (json != CachedVersion.ToString())
            {
                var latestData = JsonConvert.DeserializeObject<T>(json);
                // Only non-null parsed data replaces Data, and the raw json string is what gets
                // stored.
                if (latestData != null)
                {
                    Data = latestData;
                    PlayerPrefs.SetString(prefsKey, json);
                }
            }
        }
    }
}
#endregion
