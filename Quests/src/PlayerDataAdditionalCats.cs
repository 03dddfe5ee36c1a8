using System;

[Serializable]
public struct PlayerDataAdditionalCats {

    // Gem costs of the first, second and third extra cat in a room
    public int FirstCatCost;
    public int SecondCatCost;
    public int ThirdCatCost;
}
