/*
 * Serializable exploration tuning data: cat and furniture find settings, coin and XP reward ranges
 * per level band, a coin reward chance, repeat-exploration coin bonuses and candy drop rate
 * ranges. The four getters map a player level to one of eight bands and return that band's field,
 * so the min and max values for a given level always come from the same band. The struct only
 * stores values; what they mean in play is decided by the code that reads them.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct PlayerDataExploration {

    public int MaxLimitOfCatsPerLocation;

    [Header("Furniture find chances")]
    public float FurnitureRewardChance;
    public float FurnitureLowFindChance;
    public float FurnitureMediumFindChance;
    public float FurnitureHighFindChance;

    [Header("Rare cats")]
    public int RareCatFindTotal;
    public int RareCatFindDuration;
    public int RareCatFindCount;

    [Header("Common cats")]
    public int CommonCatFindTotal;
    public int CommonCatFindDuration;
    public int CommonCatFindCount;

    [Header("Furniture items")]
    public int FurnitureFindTotal;
    public int FurnitureFindDuration;
    public int FurnitureFindCount;

    [Header("Min coin returns")]
    public int MinCoinsLevels1To11;
    public int MinCoinsLevels12To21;
    public int MinCoinsLevels22To31;
    public int MinCoinsLevels32To41;
    public int MinCoinsLevels42To51;
    public int MinCoinsLevels52To61;
    public int MinCoinsLevels62To71;
    public int MinCoinsLevels72To80;

    [Header("Max coin returns")]
    public int MaxCoinsLevels1To11;
    public int MaxCoinsLevels12To21;
    public int MaxCoinsLevels22To31;
    public int MaxCoinsLevels32To41;
    public int MaxCoinsLevels42To51;
    public int MaxCoinsLevels52To61;
    public int MaxCoinsLevels62To71;
    public int MaxCoinsLevels72To80;

    /// <summary>
    /// Range only bounds the Inspector slider to 0–100; values set from code are not clamped here.
    /// </summary>
    [SerializeField, Range(0, 100)]
    public int CoinRewardChance;

    [SerializeField]
    public List<ExplorationManager.RepeatExplorationCoinBonus> RandomExplorationCoinBonuses;

    [SerializeField]
    public int RandomExplorationCoinBonusMinimumWait;

    [Header("Min XP returns")]
    public int MinXPLevels1To11;
    public int MinXPLevels12To21;
    public int MinXPLevels22To31;
    public int MinXPLevels32To41;
    public int MinXPLevels42To51;
    public int MinXPLevels52To61;
    public int MinXPLevels62To71;
    public int MinXPLevels72To80;

    [Header("Max XP returns")]
    public int MaxXPLevels1To11;
    public int MaxXPLevels12To21;
    public int MaxXPLevels22To31;
    public int MaxXPLevels32To41;
    public int MaxXPLevels42To51;
    public int MaxXPLevels52To61;
    public int MaxXPLevels62To71;
    public int MaxXPLevels72To80;

    /// <summary>
    /// Paired minimum and maximum rates for three candy sizes; nothing in this struct checks that
    /// each minimum is at most its maximum.
    /// </summary>
    [Header("Candy drop rates")]
    public int MinSmallCandyDropRate;
    public int MaxSmallCandyDropRate;
    public int MinMediumCandyDropRate;
    public int MaxMediumCandyDropRate;
    public int MinLargeCandyDropRate;
    public int MaxLargeCandyDropRate;

    /// <summary>
    /// Bands are tested from the top down, each check comparing against the band's lower bound
    /// minus one: level 12 passes "level &gt; 11" and gets the 12To21 value, while level 11 gets
    /// the 1To11 value. Levels above 80 fall into the 72To80 band, and zero or negative levels into
    /// 1To11.
    /// </summary>
    public int GetMinCoinsForLevel(int level) {

        if (level > 71) {
            return MinCoinsLevels72To80;
        }

        if (level > 61) {
            return MinCoinsLevels62To71;
        }

        if (level > 51) {
            return MinCoinsLevels52To61;
        }

        if (level > 41) {
            return MinCoinsLevels42To51;
        }

        if (level > 31) {
            return MinCoinsLevels32To41;
        }

        if (level > 21) {
            return MinCoinsLevels22To31;
        }

        if (level > 11) {
            return MinCoinsLevels12To21;
        }

        return MinCoinsLevels1To11;
    }

    /// <summary>
    /// Same band boundaries as GetMinCoinsForLevel; keep the two in step so a level's max never
    /// comes from a different band than its min.
    /// </summary>
    public int GetMaxCoinsForLevel(int level) {

        if (level > 71) {
            return MaxCoinsLevels72To80;
        }

        if (level > 61) {
            return MaxCoinsLevels62To71;
        }

        if (level > 51) {
            return MaxCoinsLevels52To61;
        }

        if (level > 41) {
            return MaxCoinsLevels42To51;
        }

        if (level > 31) {
            return MaxCoinsLevels32To41;
        }

        if (level > 21) {
            return MaxCoinsLevels22To31;
        }

        if (level > 11) {
            return MaxCoinsLevels12To21;
        }

        return MaxCoinsLevels1To11;
    }

    /// <summary>
    /// Uses the same eight bands as the coin getters; e.g. level 72 returns MinXPLevels72To80 and
    /// level 71 returns MinXPLevels62To71.
    /// </summary>
    public int GetMinXPForLevel(int level) {

        if (level > 71) {
            return MinXPLevels72To80;
        }

        if (level > 61) {
            return MinXPLevels62To71;
        }

        if (level > 51) {
            return MinXPLevels52To61;
        }

        if (level > 41) {
            return MinXPLevels42To51;
        }

        if (level > 31) {
            return MinXPLevels32To41;
        }

        if (level > 21) {
            return MinXPLevels22To31;
        }

        if (level > 11) {
            return MinXPLevels12To21;
        }

        return MinXPLevels1To11;
    }

    /// <summary>
    /// Mirrors GetMinXPForLevel band for band, so a caller drawing a value between the two gets
    /// matching limits.
    /// </summary>
    public int GetMaxXPForLevel(int level) {

        if (level > 71) {
            return MaxXPLevels72To80;
        }

        if (level > 61) {
            return MaxXPLevels62To71;
        }

        if (level > 51) {
            return MaxXPLevels52To61;
        }

        if (level > 41) {
            return MaxXPLevels42To51;
        }

        if (level > 31) {
            return MaxXPLevels32To41;
        }

        if (level > 21) {
            return MaxXPLevels22To31;
        }

        if (level > 11) {
            return MaxXPLevels12To21;
        }

        return MaxXPLevels1To11;
    }
}
