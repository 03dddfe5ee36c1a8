/*
 * Fetches a remote key/value config and caches the last response locally, falling back to that
 * cache when the request fails. GetConfig loads the cache and posts its version to /config.
 * ConfigRequestCallback saves a newer response, rebuilds Config from the cached JSON string map,
 * passes trustworthyWindowMs to MKNetTime and then fires the stored callback once.
 */
using System.Collections.Generic;
using TorvaRa.Networking.AssetBundles;
using Newtonsoft.Json;
using UnityEngine;

namespace TorvaRa.Networking
{
    public static class MKConfig
    {
        public delegate void OnConfigUpdated();
        public delegate void ConfigResponseDelegate(ConfigData config);



        public static ConfigData Config { get; private set; }


        public class ConfigData
        {
            private Dictionary<string, string> data;

            public ConfigData(Dictionary<string, string> data)
            {
                this.data = data;
            }

            /// <summary>
            /// Uses Convert.ChangeType on the stored string, so "250" read as int gives 250. The
            /// default is returned only for a missing key; a string that cannot convert throws.
            /// </summary>
            public T TryGetValue<T>(string key, T defaltValue) where T : System.IConvertible
            {
                if (data.ContainsKey(key))
                {
                    return (T)System.Convert.ChangeType(data[key], typeof(T));
                }

                return defaltValue;
            }
        }

        private const string LOCAL_CACHE_KEY = "MKNet_Config_Data";
        private static JsonCachable<MKConfigResponse> config = new JsonCachable<MKConfigResponse>(LOCAL_CACHE_KEY);


        private static ConfigResponseDelegate onConfigRequestComplete;

        public static void GetConfig(ConfigResponseDelegate onComplete)
        {
            // Only one callback is held at a time. A second GetConfig before the first response
            // replaces it, and the first response then calls the newer callback.
            onConfigRequestComplete = onComplete;

            config.TryLoadFromPrefs();

            MKNet.SendPostRequest("/config", null, new MKRequestConfig(config.CachedVersion), ConfigRequestCallback);
        }

        private static void ConfigRequestCallback(MKNet.Response result)
        {
            if (result.IsError)
            {
                if (MKNetLogSettings.Instance.Config != LoggingMode.Silent)
                    Debug.LogError("[MKConfig] Error getting config: " + result.error);
            }
            else
            {
                if (MKNetLogSettings.Instance.Config == LoggingMode.Verbose)
                    Debug.Log("[MKConfig] Recived config response, attempting save if newer data.");

                config.TrySaveIfNewer(result.json);
            }

            // Without data, any Config built by an earlier call stays in place.
            if (config.Data != null)
            {
                Config = new ConfigData(JsonConvert.DeserializeObject<Dictionary<string, string>>(config.Data.config));
            }

            // If we don't load JSON data ever, use an empty dictionary
            if (Config == null)
            {
                Config = new ConfigData(new Dictionary<string, string>());
            }
            
            // -1 is passed when the key is absent.
            MKNetTime.SetTrustworthyWindow(Config.TryGetValue<int>("trustworthyWindowMs", -1));

            if (onConfigRequestComplete != null)
            {
                // The field is cleared before the call, so a callback that calls GetConfig again
                // keeps its newly registered callback.
                ConfigResponseDelegate callback = onConfigRequestComplete;
                onConfigRequestComplete = null;
                callback(Config);
            }
        }
    }
}
