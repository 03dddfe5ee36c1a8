/*
 * Serializable house settings: the cost of adding cats per level band, extra cats allowed per room
 * and visiting cat duration in minutes. GetCostOfAddingCatsForLevel picks the cost for a level's
 * band.
 */
using UnityEngine;

[System.Serializable]
public struct PlayerDataHouse {

    [Header("Adding cats")]
    public int CostOfAddingCatsLevels1To11;
    public int CostOfAddingCatsLevels12To21;
    public int CostOfAddingCatsLevels22To31;
    public int CostOfAddingCatsLevels32To41;
    public int CostOfAddingCatsLevels42To51;
    public int CostOfAddingCatsLevels52To61;
    public int CostOfAddingCatsLevels62To71;
    public int CostOfAddingCatsLevels72To80;

    [Header("Increase total cats per room")]
    public int AdditionalCatsAllowedPerRoom;

    [Header("Visiting cats")]
    [Tooltip("Visiting cat duration in minutes")]
    public int VisitingCatDuration;

    /// <summary>
    /// Top-down band checks: level 31 returns the 22To31 cost and level 32 the 32To41 cost; levels
    /// over 80 keep the 72To80 cost and levels below 12 the 1To11 cost.
    /// </summary>
    public int GetCostOfAddingCatsForLevel(int level) {

        if (level > 71) {
            return CostOfAddingCatsLevels72To80;
        }

        if (level > 61) {
            return CostOfAddingCatsLevels62To71;
        }

        if (level > 51) {
            return CostOfAddingCatsLevels52To61;
        }

        if (level > 41) {
            return CostOfAddingCatsLevels42To51;
        }

        if (level > 31) {
            return CostOfAddingCatsLevels32To41;
        }

        if (level > 21) {
            return CostOfAddingCatsLevels22To31;
        }

        if (level > 11) {
            return CostOfAddingCatsLevels12To21;
        }

        return CostOfAddingCatsLevels1To11;
    }
}
