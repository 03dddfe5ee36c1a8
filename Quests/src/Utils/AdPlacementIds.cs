/*
 * Holds the ad placement names shared by the ad code.
 */
namespace Utils
{
    // Placements of MKAdManager.ShowAd.
    public static class AdPlacementIds
    {
        /// <summary>
        /// AdAvailable checks only this placement, whatever placement ShowAd is given.
        /// </summary>
        public const string Default = "rewardedVideo";
    }
}
