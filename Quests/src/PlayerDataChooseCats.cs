using System;

[Serializable]
public struct PlayerDataChooseCats {

    // Adopted when the panel offers a single cat
    public KittyItem FirstAdoptedKitty;

    // Adopted by cell index when the panel offers several cats
    public KittyItem[] Kitties;
}
