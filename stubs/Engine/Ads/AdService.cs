// Stand-in for the video ad network behind MKAdManager: no ad is ready unless a test's own call provides one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ads
{
    public static class AdService
    {
        private static readonly List<string> readyAds = new List<string>();

        public static void TestProvideAd(string placement)
        {
            readyAds.Add(placement);
        }

        public static bool IsReady(string placement)
        {
            return readyAds.Contains(placement);
        }

        public static void Show(string placement, Action<bool> onFinished)
        {
            bool shown = readyAds.Remove(placement);
            EngineLoop.Post(() =>
            {
                if (onFinished != null) onFinished(shown);
            });
        }
    }
}
