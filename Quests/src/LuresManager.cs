/*
 * Holds inspector-set chances with one entry per lure count and one chance per chest size, and
 * looks them up by using the lure count directly as a list index, so entry 0 serves zero lures and
 * entry 2 serves two.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the lures player can use to give a better result
/// </summary>
public class LuresManager : Singleton<LuresManager>
{
    [System.Serializable]
    public struct Lure
    {
        public int lureCount;
        public float smallLureChance;
        public float mediumLureChance;
        public float largeLureChance;
    }
    [SerializeField]
    List<Lure> lureChances;

    public List<Lure> LureChances { get { return lureChances; } }
    public float GetChanceForLure(int lureCount, KittyChestsManager.KittyChestType kittyChestType)
    {

        switch (kittyChestType)
        {
            case KittyChestsManager.KittyChestType.Small: return lureChances[lureCount].smallLureChance;
            case KittyChestsManager.KittyChestType.Medium: return lureChances[lureCount].mediumLureChance;
            case KittyChestsManager.KittyChestType.Large: return lureChances[lureCount].largeLureChance;
        }
        // Chest types other than Small, Medium and Large get a chance of 0.
        return 0;
    }
    public Lure GetChancesForLure(int lureCount)
    {

        
        return lureChances[lureCount];
    }
}
