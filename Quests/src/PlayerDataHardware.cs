using System;

[Serializable]
public struct PlayerDataHardware {

    // Gems for each missing hardware piece
    public int GemsCost;
}
