/*
 * Serves per-level cat data and XP arithmetic from an ordered list in which entry i holds level i
 * + 1. Level validity, XP per level and cumulative XP all index into that list, so a gap or
 * misordering shifts every result. Rarity scales a base XP curve, and shop unlocks are gathered by
 * walking levels 1 to 20.
 */
using TorvaRa;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CatLevelManager is a manager that controls the level data on all cats, and the amounts of XP that they require at each level.
/// 
/// NOTE: It is important that all levels are exactly equal to the index + 1, and that they are always somewhere between 1 and 20
/// </summary>
public class CatLevelManager : Singleton<CatLevelManager>
{
	[Header("Cat levels (min = 1, max = 20)")]
	[SerializeField]
	private List<CatLevel> catLevels;

	public List<CatLevel> CatLevels => catLevels;

	private bool IsLevelValid(int level)
    {
		var index = level - 1;

		// Level 1 maps to index 0; with 20 entries, levels 1 to 20 are valid and 0 or 21 are not.
		return (index >= 0 && index < catLevels.Count);
    }

	public CatLevel? GetCatLevel(int level)
    {
		if (!IsLevelValid(level))
			return null;

		return catLevels[level - 1];
    }

	public bool HasReachedMaxLevel(int level)
    {
		if (!IsLevelValid(level))
			return false;
		else
        {
			// Level is already at most Count here, so this is true only for the last level.
			return level >= catLevels.Count;
        }
    }

	private int BaseXPLevel(int level)
    {
		// Level 1 needs 10, level 2 needs 25 and level 3 needs 40, so each level adds 15.
		return (level * 10) + ((level - 1) * 5);
    }

	public int CalculateXPRequiredForLevel(int level, KittyController.Rarity rarity)
	{
		if (!IsLevelValid(level))
			return 0;

		switch (rarity)
		{
			case KittyController.Rarity.Common:

				return BaseXPLevel(level);

			case KittyController.Rarity.Rare:
			case KittyController.Rarity.UltraRare:
			case KittyController.Rarity.LimitedEdition:
			case KittyController.Rarity.Special:

				// Adds half again and rounds up: level 2 gives 25 + 12.5 = 37.5, returned as 38.
				return Mathf.CeilToInt(BaseXPLevel(level) + (BaseXPLevel(level) * 0.5f));
			
			case KittyController.Rarity.Hero:

				// In FtuMode, a Hero cat below level 2 needs only 3 XP.
				if (Singleton<PanelManager>.Instance.GetPanel<InventoryCatCollectionPanel>().FtuMode)
					if (level < 2)
						return 3;

				return Mathf.CeilToInt(BaseXPLevel(level) + (BaseXPLevel(level) * 0.5f));

			default:

				return -1;
		}
	}

	public int CalculateAccumulativeXPForLevel(int level, KittyController.Rarity rarity)
	{
		if (!IsLevelValid(level))
			return 0;

		int accumulativeXP = 0;

		foreach (var catLevel in catLevels)
		{
			// Relies on list order; for a Common cat at level 3 the sum is 10 + 25 + 40 = 75.
			if (catLevel.level > level)
				break;

			accumulativeXP += CalculateXPRequiredForLevel(catLevel.level, rarity);
		}

		return accumulativeXP;
	}

	public int GetAdjustedBonus(int level, int amount)
    {
		if (!IsLevelValid(level))
			return amount;

		// With an amount of 100 and a bonus of 0.25 this returns 125; invalid levels leave the
		// amount unchanged.
		return Mathf.RoundToInt(amount + (amount * catLevels[level - 1].xpAndCoinBonus));
	}

	public List<CustomKittyAttributes> CatsAtOrAboveLevel(int level)
    {
		var catsInLevel = new List<CustomKittyAttributes>();

		foreach (var cat in PlayerKitties.Instance.CatCollection)
        {
			if (cat.level >= level)
				catsInLevel.Add(cat);
        }

		return catsInLevel;
    }

	public UnlockLevel GetUnlocksForLevel(int level)
    {
		var catLevel = GetCatLevel(level);

		if (catLevel != null)
			return ((CatLevel)catLevel).unlockLevels;

		return null;
    }

	public List<ShopItem> GetAllUnlockableShopItems()
    {
		var level = 1;
		UnlockLevel unlockLevel = null;

		List<ShopItem> shopItems = new List<ShopItem>();

		do
		{
			unlockLevel = GetUnlocksForLevel(level);

			foreach (var unlock in unlockLevel.unlockTiers)
            {
				if (unlock.unlockItem is ShopFurnitureItem)
					shopItems.Add((ShopFurnitureItem)unlock.unlockItem);
            }

			level++;

		} while (level <= 20);
		return shopItems;
    }
}
