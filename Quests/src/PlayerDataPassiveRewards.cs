using System;

[Serializable]
public struct PlayerDataPassiveRewards {

    // Coins each cat in the house earns per hour away, rolled between these
    public int MinCoins;
    public int MaxCoins;

    // Hours away counted at most
    public int MaxHours;
}
