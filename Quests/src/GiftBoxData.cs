using System;

/// <summary>
/// The gift box being filled and the steps filled so far, saved by GiftBoxProgressBar.
/// </summary>
[Serializable]
public struct GiftBoxData
{
    public GiftBoxProgressBar.Gift gift;
    public int progress;
}
