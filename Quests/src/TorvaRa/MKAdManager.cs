using System;
using Ads;

namespace TorvaRa
{
    // Rewarded video ads through the ad service. ShowAd calls onWatched once the ad has been
    // watched to the end; when no ad is ready or it was not watched to the end it calls onFailed
    // with the reason, and nothing is rewarded.
    public static class MKAdManager
    {
        public static bool AdsEnabled = true;

        public static bool AdAvailable()
        {
            return AdService.IsReady(global::Utils.AdPlacementIds.Default);
        }

        public static void ShowAd(string placement, Action onWatched, Action<string> onFailed)
        {
            if (!AdsEnabled || !AdService.IsReady(placement))
            {
                if (onFailed != null)
                {
                    onFailed("No ad ready for " + placement);
                }
                return;
            }

            AdService.Show(placement, watched =>
            {
                if (watched)
                {
                    if (onWatched != null)
                    {
                        onWatched();
                    }
                }
                else if (onFailed != null)
                {
                    onFailed("Ad not watched to the end: " + placement);
                }
            });
        }
    }
}
