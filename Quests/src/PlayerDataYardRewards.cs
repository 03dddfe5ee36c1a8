using System;
using UnityEngine;

[Serializable]
public struct PlayerDataYardRewards {

    // Spawn attempts per collection, and the chance (0 to 100) that an attempt places a reward
    public int TotalYardRewards;
    [Range(0, 100)]
    public int ShowRewardChance;

    [Tooltip("Yard reward cooldown in hours")]
    public int YardRewardCooldown;

    [Header("Reward type chances (fractions of one; gems take the rest)")]
    [Range(0, 1)]
    public float YardHardwareChance;
    [Range(0, 1)]
    public float YardCoinChance;

    [Header("Amount ranges (max excluded)")]
    public int YardCoinMinRange;
    public int YardCoinMaxRange;
    public int YardGemMinRange;
    public int YardGemMaxRange;
}
