/*
 * Fills the hats inventory category with one cell per owned hat. Clicking a cell gives that hat
 * through HatManager and closes the inventory panel. Selecting the category hides the panel's ad,
 * photo and cat-count controls. It has no sub-categories and does nothing on the main or secondary
 * buttons.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Hardware Container.asset", menuName = "KittyKeeper/InventoryCategoryContainers/HatsContainer")]
public class InventoryPanelHatsContainer : InventoryShopPanelCategoryContainer
{
	public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
	{
		cells = new List<InventoryShopPanelCell>();
		foreach (ShopHatItem item in HatManager.Instance.AllOwnedHats())
		{
			// Null entries in the owned list are skipped and get no cell.
			if (item == null)
			{
				continue;
			}
			GameObject cellObject = Object.Instantiate(cellPrefab, cellParent);
			InventoryShopPanelCell inventoryShopPanelCell = cellObject.GetComponent<InventoryShopPanelCell>();
			cells.Add(inventoryShopPanelCell);
			if (inventoryShopPanelCell != null)
			{
				(inventoryShopPanelCell as InventoryHatCell).Configure(item, delegate
				{
					HatManager.Instance.GiveHat(item);
					Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().Hide();
				});
			}
		}
		return cells;
	}

	public override void CategorySelected()
	{
		InventoryPanel panel = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();
		panel.WatchAdButton.gameObject.SetActive(false);
		panel.ShowMorePhotosButton.gameObject.SetActive(false);
		panel.KittieCount.gameObject.SetActive(false);
	}

	public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform buttonParent)
	{
		// Returning null, not an empty list, signals that this category has no sub-category
		// buttons.
		return null;
	}

	public override void MainButtonPressed()
	{
	}

	public override void SecondaryButtonPressed()
	{
	}

	public override void SubCategorySelected(int tabIndex)
	{
	}

	public override string GetMainButtonTitle()
	{
		return string.Empty;
	}

	public override string GetSecondaryButtonTitle()
	{
		return string.Empty;
	}

	public override void SubCategoryFillComplete()
	{
	}
}
