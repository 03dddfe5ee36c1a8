/*
 * Holds a single inventory setting, the base number of photos.
 */
using System;

[Serializable]
public struct PlayerDataInventory {

    public int BasePhotoCount;
}
