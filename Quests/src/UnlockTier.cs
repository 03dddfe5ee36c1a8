using System;
using UnityEngine;

/// <summary>
/// One unlock of a cat level: furniture, a location or a keepsake. With a kitty set, it is only
/// for that cat.
/// </summary>
[Serializable]
public class UnlockTier
{
    public ScriptableObject unlockItem;
    public KittyItem kitty;
}
