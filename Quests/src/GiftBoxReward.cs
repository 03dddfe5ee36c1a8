/*
 * Editor-created asset holding the candy cane, coin, gem and kitty rewards for one gift tier. Each
 * Has flag is true only for a positive amount or a non-empty kitty array, and ShowRewards adds a
 * reward only for flags that are set.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New GiftBoxReward.asset", menuName = "KittyKeeper/GiftBoxItems/GiftBoxReward")]
public class GiftBoxReward : ScriptableObject
{
    [SerializeField]
    private int candyCane;

    [SerializeField]
    private int coins;

    [SerializeField]
    private int gems;

    [SerializeField]
    private KittyItem[] kitty;

    public int CandyCane => candyCane;

    public int Coins => coins;

    public int Gems => gems;

    public KittyItem[] Kitty => kitty;

    public bool HasCandy => candyCane > 0;

    public bool HasCoins => coins > 0;

    public bool HasGems => gems > 0;

    public bool HasKitties => kitty != null && kitty.Length > 0;
}
