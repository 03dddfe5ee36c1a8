/*
 * Serializable lucky spin settings: gem costs indexed by spin count, cooldown and panel timing,
 * furniture level offsets per level band, weighted reward chances and min/max amounts for each
 * reward type. GetGemCost and GetFurnitureLevelOffset turn a spin count or a player level into a
 * configured value.
 */
using System;
using UnityEngine;

[Serializable]
public struct PlayerDataLuckySpin {

    // Gem costs for each spin count
    public int[] GemCost;

    public int PanelDelay;

    // Cooldown time for the spin count (in hours)
    [Tooltip("Spin count cooldown duration in hours")]
    public int SpinCountCooldown;

    public int MaxSpinCount;

    [Header("Level offsets")]
    public int FurnitureLevelOffsetLevels1To11;
    public int FurnitureLevelOffsetLevels12To21;
    public int FurnitureLevelOffsetLevels22To31;
    public int FurnitureLevelOffsetLevels32To41;
    public int FurnitureLevelOffsetLevels42To51;
    public int FurnitureLevelOffsetLevels52To61;
    public int FurnitureLevelOffsetLevels62To71;
    public int FurnitureLevelOffsetLevels72To80;

    [Header("Weighted rewards")]
    [Range(0, 100)]
    public float ChanceSpecial;

    [Range(0, 100)]
    public float ChanceNormal;

    [Header("Min and max coin amounts")]
    public int MinCoins;
    public int MaxCoins;

    [Header("Min and max gem amounts")]
    public int MinGems;
    public int MaxGems;

    [Header("Min and max hardware amounts")]
    public int MinHardware;
    public int MaxHardware;

    [Header("Min and max treat amounts")]
    public int MinTreats;
    public int MaxTreats;

    public int GetGemCost(int spinCount) {

        // Both checks always run, so an empty array logs both errors; on any error 999 is returned
        // instead of indexing the array.
        bool error = false;

        if (GemCost.Length < 1) {
            Debug.LogError("GemCost Array Is Empty");
            error = true;
        }

        if (spinCount < 0 || spinCount >= GemCost.Length) {
            Debug.LogError("SpinCount parameter is out of bounds");
            error = true;
        }

        if (error) {
            return 999;
        }

        // Reached only when spinCount is a valid index. Counts at or past MaxSpinCount use the
        // last cost: with GemCost {0,5,10,20} and MaxSpinCount 2, counts 2 and 3 give 20 and count
        // 1 gives 5.
        if (spinCount >= MaxSpinCount) {
            return GemCost[GemCost.Length - 1];
        }

        return GemCost[spinCount];
    }

    /// <summary>
    /// Same eight level bands as the other data structs; levels over 80 use the 72To80 offset.
    /// </summary>
    public int GetFurnitureLevelOffset(int level) {

        if (level > 71) {
            return FurnitureLevelOffsetLevels72To80;
        }

        if (level > 61) {
            return FurnitureLevelOffsetLevels62To71;
        }

        if (level > 51) {
            return FurnitureLevelOffsetLevels52To61;
        }

        if (level > 41) {
            return FurnitureLevelOffsetLevels42To51;
        }

        if (level > 31) {
            return FurnitureLevelOffsetLevels32To41;
        }

        if (level > 21) {
            return FurnitureLevelOffsetLevels22To31;
        }

        if (level > 11) {
            return FurnitureLevelOffsetLevels12To21;
        }

        return FurnitureLevelOffsetLevels1To11;
    }
}
