/*
 * Serializable lure settings: a base cost and max limit, a base coin cost per level band, and
 * minimum lure counts for special and candy rewards. GetBaseCoinCostForLevel picks the value for a
 * level's band.
 */
using UnityEngine;

[System.Serializable]
public struct PlayerDataLures {

    public int BaseCost;

    public int MaxLimit;

    [Header("Base coin costs")]
    public int BaseCoinsLevels1To11;
    public int BaseCoinsLevels12To21;
    public int BaseCoinsLevels22To31;
    public int BaseCoinsLevels32To41;
    public int BaseCoinsLevels42To51;
    public int BaseCoinsLevels52To61;
    public int BaseCoinsLevels62To71;
    public int BaseCoinsLevels72To80;

    [Header("Minimum Lures For Special Reward")]
    public int MinimumLureCountForSpecialReward;

    public int MinimumLureCountForCandyReward;

    /// <summary>
    /// Level 41 returns BaseCoinsLevels32To41 and level 42 returns BaseCoinsLevels42To51;
    /// out-of-range levels clamp to the end bands.
    /// </summary>
    public int GetBaseCoinCostForLevel(int level) {

        if (level > 71) {
            return BaseCoinsLevels72To80;
        }

        if (level > 61) {
            return BaseCoinsLevels62To71;
        }

        if (level > 51) {
            return BaseCoinsLevels52To61;
        }

        if (level > 41) {
            return BaseCoinsLevels42To51;
        }

        if (level > 31) {
            return BaseCoinsLevels32To41;
        }

        if (level > 21) {
            return BaseCoinsLevels22To31;
        }

        if (level > 11) {
            return BaseCoinsLevels12To21;
        }

        return BaseCoinsLevels1To11;
    }
}
