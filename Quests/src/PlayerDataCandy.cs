using System;

[Serializable]
public struct PlayerDataCandy {

    // Coins given for each candy
    public int CoinConversionRate;
}
