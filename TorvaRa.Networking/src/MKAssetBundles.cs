/*
 * Downloads Unity asset bundles listed in a server manifest and tracks the bundles kept in memory.
 * Initialize must run first: it loads any cached manifest, asks the server for a newer one, and
 * moves State from Uninitialized through Initializing to Ready, or back to Uninitialized if no
 * manifest data exists. CreateBundleTicket then returns a BundleTicket that wraps either an
 * already loaded bundle or a pending web request. Load on the ticket finishes the load and asks
 * its onComplete delegate whether to keep or unload the bundle. Kept bundles live in the static
 * loadedBundles dictionary, keyed by name and shared by tickets and the unload methods.
 */
using System;
using System.Collections.Generic;
using TorvaRa.Networking.AssetBundles;
using Newtonsoft.Json;
using UnityEngine;

namespace TorvaRa.Networking
{
    public static class MKAssetBundles
    {
        private const string CACHED_MANIFEST_KEY = "MKNet_BundleManifest";

        /// <summary>
        /// A ticket handles one bundle load. If it is built with a request, it downloads; if it is
        /// built with an already loaded bundle, request stays null and Load completes at once.
        /// </summary>
        public class BundleTicket
        {
            private UnityEngine.Networking.UnityWebRequest request;
            /// <summary>
            /// Set this before calling Load. Its return value picks the action Finalize applies; if
            /// it is left null, the bundle is kept loaded.
            /// </summary>
            public PostLoadActionDelegate onComplete;

            internal BundleTicket(string bundleName, UnityEngine.Networking.UnityWebRequest request)
            {
                this.request = request;
                BundleName = bundleName;
            }
            internal BundleTicket(string bundleName, AssetBundle bundle)
            {
                Bundle = bundle;
                BundleName = bundleName;
            }

            public string BundleName { get; private set; }
            public AssetBundle Bundle { get; private set; }

            /// <summary>
            /// Without a request, progress is all-or-nothing: 1 while a bundle is held and 0
            /// otherwise, for example after Finalize unloaded it.
            /// </summary>
            public float Progress
            {
                get
                {
                    if (request == null)
                        return Bundle == null ? 0 : 1;

                    return request.downloadProgress;
                }
            }

            public string Error
            {
                get
                {
                    // Tickets built over an already loaded bundle never report an error.
                    return request == null ? null : request.error;
                }
            }

 
            /// <summary>
            /// Bundle is assigned only when there is no network or HTTP error. On failure,
            /// ProcessOnComplete still runs, but Finalize finds no bundle and does nothing.
            /// </summary>
            private void OnRequestComplete(AsyncOperation asyncOp)
            {
                if(!request.isNetworkError && !request.isHttpError)
                    Bundle = ((UnityEngine.Networking.DownloadHandlerAssetBundle)request.downloadHandler).assetBundle;

                ProcessOnComplete();
            }

            /// <summary>
            /// A ticket over a loaded bundle finishes synchronously. KeepLoaded then registers the
            /// same instance again, which leaves loadedBundles unchanged.
            /// </summary>
            public void Load()
            {
                if (request != null)
                    request.SendWebRequest().completed += OnRequestComplete;
                else
                    ProcessOnComplete();
            }

            private void ProcessOnComplete()
            {
                if (onComplete != null)
                    Finalize(onComplete());
                else
                    Finalize(PostLoadAction.KeepLoaded);
            }

            /// <summary>
            /// Only UnloadAllObjects passes true to Unload, which also destroys objects already
            /// loaded from the bundle. Both unload actions remove the name from loadedBundles and
            /// clear the ticket's Bundle.
            /// </summary>
            public void Finalize(PostLoadAction action)
            {
                if (Bundle != null)
                {
                    switch (action)
                    {
                        case PostLoadAction.KeepLoaded:
                            KeepBundleLoaded(BundleName, Bundle);
                            break;
                        case PostLoadAction.Unload:
                        case PostLoadAction.UnloadAllObjects:
                            Bundle.Unload(action == PostLoadAction.UnloadAllObjects);
                            loadedBundles.Remove(BundleName);
                            Bundle = null;
                            break;
                    }
                }
            }
        }


        public enum PostLoadAction
        {
            KeepLoaded = 0,
            Unload = 1,
            UnloadAllObjects = 2
        }


        /// <summary>
        /// Created by Initialize and null before then. Tickets are only issued once State is Ready,
        /// by which point this dictionary exists.
        /// </summary>
        private static Dictionary<string, AssetBundle> loadedBundles;

        private static JsonCachable<MKBundleManifest> manifest = new JsonCachable<MKBundleManifest>(CACHED_MANIFEST_KEY);
        public static State CurrentState { get { return currentState; } }

        private static State currentState = State.Uninitialized;
        

        /// <summary>
        /// Held only while State is Initializing; CompleteInitialization clears it after calling
        /// it.
        /// </summary>
        private static SuccessFailDelegate onInitializeComplete;

        public delegate PostLoadAction PostLoadActionDelegate();

        public enum State
        {
            Uninitialized = 0,
            Initializing = 1,
            Ready = 2
        }

        public static void Initialize(SuccessFailDelegate onInitializeComplete)
        {
            // Calls made while Initializing or Ready are ignored, and their callback is not
            // invoked.
            if (currentState == State.Uninitialized)
            {
                MKAssetBundles.onInitializeComplete = onInitializeComplete;
                currentState = State.Initializing;

                loadedBundles = new Dictionary<string, AssetBundle>();

                manifest.TryLoadFromPrefs();
                // The cached manifest's version goes with the request, and TrySaveIfNewer decides
                // whether the response replaces the cache.
                MKNet.SendPostRequest("assetbundle", null, new MKRequestBundleManifest(manifest.CachedVersion), (result) => {

                    if (result.IsError)
                    {
                        if(MKNetLogSettings.Instance.AssetBundles != LoggingMode.Silent)
                            Debug.LogError("[MKAssetBundles] Failed to acquire manifest, will load cached if available.");
                    } else {

                        if (MKNetLogSettings.Instance.AssetBundles == LoggingMode.Verbose)
                            Debug.Log("[MKAssetBundles] Acquired Manifest.");

                        manifest.TrySaveIfNewer(result.json);
                    }

                    // This runs whether or not the request failed, so a failed request still
                    // reaches Ready if a cached manifest was loaded.
                    CompleteInitialization();
                });
            }
        }


        
        /// <summary>
        /// Readiness depends only on whether manifest data exists. Going back to Uninitialized lets
        /// Initialize be called again.
        /// </summary>
        private static void CompleteInitialization()
        {
            if (manifest.Data == null)
            {
                currentState = State.Uninitialized;
                onInitializeComplete(false);
            } else {
                
                currentState = State.Ready;
                onInitializeComplete(true);
            }

            onInitializeComplete = null;

        }


        public static void UnloadBundle(string bundleName, bool includeAllObjects)
        {
            if (loadedBundles != null)
            {
                if(loadedBundles.ContainsKey(bundleName))
                {
                    loadedBundles[bundleName].Unload(includeAllObjects);
                    loadedBundles.Remove(bundleName);
                }
            }
        }

        public static void UnloadAllBundles(bool includeAllObjects)
        {
            if (loadedBundles != null)
            {
                // Each bundle is unloaded during the loop, and the dictionary is cleared
                // afterwards, because removing keys while enumerating Keys would invalidate the
                // enumerator.
                foreach (string bndl in loadedBundles.Keys)
                    loadedBundles[bndl].Unload(includeAllObjects);

                loadedBundles.Clear();
            }
        }
        
        /// <summary>
        /// Returns null, with a log unless logging is Silent, when not Ready or when the name is
        /// not in the manifest. Otherwise the ticket still needs Load to be called.
        /// </summary>
        public static BundleTicket CreateBundleTicket(string bundle)
        {
            if (currentState != State.Ready || manifest == null)
            {
                if(MKNetLogSettings.Instance.AssetBundles != LoggingMode.Silent)
                    Debug.LogError("[MKAssetBundles] Cannot call LoadAssetBundle before manifest loaded, call Initialize first.");
                
                return null;
            }

            if (!manifest.Data.Contains(bundle))
            {
                if(MKNetLogSettings.Instance.AssetBundles != LoggingMode.Silent)
                    Debug.LogError("[MKAssetBundles] Unable to locate bundle in manifest.");

                return null;
            }

            return LoadAssetBundle(manifest.Data[bundle]);
        }

        private static BundleTicket LoadAssetBundle(MKBundleManifest.ManifestEntry manifestEntry)
        {
            if (string.IsNullOrEmpty(MKNetSettings.Instance.AssetBundleServer))
            {
                if(MKNetLogSettings.Instance.AssetBundles != LoggingMode.Silent)
                    Debug.LogError("[MKAssetBundles] Unsupported Platform");

                return null;
            }

            // An already loaded bundle gets a ticket over the existing instance, so no download
            // happens.
            if (loadedBundles.ContainsKey(manifestEntry.bundle))
            {
                if(MKNetLogSettings.Instance.AssetBundles == LoggingMode.Verbose)
                    Debug.Log("[MKAssetBundles]Bundle already loaded.");

                return new BundleTicket(manifestEntry.bundle, loadedBundles[manifestEntry.bundle]);
            }
            
            string bundleURL = GetBundleURL(manifestEntry.bundle);

            if(MKNetLogSettings.Instance.AssetBundles == LoggingMode.Verbose)
                Debug.Log(string.Format("[MKAssetBundles]Attempting bundle load from url: {0}", bundleURL));

            // The manifest's hash and CRC let Unity's cache serve a stored copy of this exact
            // version and verify the downloaded data.
            return new BundleTicket(manifestEntry.bundle, UnityEngine.Networking.UnityWebRequest.GetAssetBundle(bundleURL, Hash128.Parse(manifestEntry.hash), manifestEntry.crc));
        }

        /// <summary>
        /// If a different instance is already registered under the name, the old one is unloaded
        /// with all its objects before being replaced. The same instance is left untouched.
        /// </summary>
        private static void KeepBundleLoaded(string bundleName, AssetBundle bundle)
        {
            if (loadedBundles.ContainsKey(bundleName))
            {
                if (loadedBundles[bundleName] != bundle)
                {
                    loadedBundles[bundleName].Unload(true);
                    loadedBundles[bundleName] = bundle;
                }
            }
            else
            {
                loadedBundles.Add(bundleName, bundle);
            }
        }


        public static bool IsBundleLoaded(string name)
        {
            if (loadedBundles == null)
                return false;

            return loadedBundles.ContainsKey(name);
        }


        /// <summary>
        /// True only when the manifest lists the name and Unity's cache holds the manifest's hash
        /// for it.
        /// </summary>
        public static bool HasLatestVersionCached(string name)
        {
            if (manifest != null && manifest.Data.Contains(name))
                return HasLatestVersionCached(manifest.Data[name]);

            return false;
        }

        /// <summary>
        /// Appends to fillList when one is given, without clearing its existing entries. It reads
        /// manifest.Data, so manifest data must have been loaded first.
        /// </summary>
        public static List<string> GetAllBundlesToUpdate(List<string> fillList = null)
        {
            List<string> updateList = fillList == null ? new List<string>() : fillList;

            for (int i = 0; i < manifest.Data.Length; i++)
            {
                if (!HasLatestVersionCached(manifest.Data[i]))
                    updateList.Add(manifest.Data[i].bundle);
            }

            return updateList;
        }
        
        private static bool HasLatestVersionCached(MKBundleManifest.ManifestEntry manifestEntry)
        {
            return UnityEngine.Caching.IsVersionCached(manifestEntry.bundle, Hash128.Parse(manifestEntry.hash));
        }


        /// <summary>
        /// Example: with AssetBundleServer "S", build version 3, Android and bundle "ui", the
        /// result is "S/assetbundles/v-3/Android/ui". A trailing slash on S is not doubled.
        /// </summary>
        private static string GetBundleURL(string bundleName)
        {
            string urlFormat = string.Empty;
            string platform = GetPlatform();

            string rawURL = MKNetSettings.Instance.AssetBundleServer;

            if (rawURL.EndsWith("/"))
                urlFormat = "{0}assetbundles/v-{1}/{2}/{3}";
            else
                urlFormat = "{0}/assetbundles/v-{1}/{2}/{3}";

            return string.Format(urlFormat, rawURL, manifest.Data.buildVersion, platform, bundleName);
        }

        /// <summary>
        /// The Windows editor shares the Windows player's segment. Any other platform yields null.
        /// </summary>
        private static string GetPlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android: return "Android";
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer: return "StandaloneWindows";
                case RuntimePlatform.IPhonePlayer: return "iOS";
                default: return null;
            }
        }
    }
}
