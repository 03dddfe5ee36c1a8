/*
 * Settings for the sliding drawer ad and the treats panel ad: reward amounts, a percent chance and
 * watch cooldowns.
 */
using System;
using UnityEngine;

[Serializable]
public struct PlayerDataAds {

    [Header("Sliding drawer ad")]
    [Range(0, 100)]
    public int CoinsChance;
    public int CoinsReward;
    public int GemsReward;
    public int SlidingDrawerAdWatchCooldown;

    [Header("Treats panel ad")]
    public int TreatPanelAdWatchCooldown;
    public int TreatRewardAmount;
}
