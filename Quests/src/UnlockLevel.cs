/*
 * Asset holding the unlock tiers that a CatLevel entry points to through unlockLevels.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New UnlockLevel.asset", menuName = "KittyKeeper/Levels/UnlockLevel")]
public class UnlockLevel : ScriptableObject
{
	public List<UnlockTier> unlockTiers;
}
