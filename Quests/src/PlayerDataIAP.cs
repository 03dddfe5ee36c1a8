/*
 * Values for each coin pack and gem pack, each group ordered from pile to trunk, plus the level
 * gates and durations of the special offers.
 */
using System;
using UnityEngine;

[Serializable]
public struct PlayerDataIAP {

    [Header("Coin packs")]
    public int PileOfCoins;
    public int StackOfCoins;
    public int BagOfCoins;
    public int BasketOfCoins;
    public int BoxOfCoins;
    public int TrunkOfCoins;

    [Header("Gem packs")]
    public int PileOfGems;
    public int StackOfGems;
    public int BagOfGems;
    public int BasketOfGems;
    public int BoxOfGems;
    public int TrunkOfGems;

    [Header("Special offers")]
    public int SpecialEventMinLevel;
    /// <summary>
    /// The Kola offer has both a lowest and a highest level, while SpecialEventMinLevel sets only a
    /// lowest one.
    /// </summary>
    public int SpecialKolaOfferMinLevel;
    public int SpecialKolaOfferMaxLevel;

    // Special offer durations in hours
    public int SpecialTippleOfferDuration;
    public int SpecialKolaOfferDuration;
}
