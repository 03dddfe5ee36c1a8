/*
 * Lists building materials as cells, with Normal materials first and then Special ones. Cells have
 * empty click handlers, there are no tabs, and the main and secondary buttons do nothing.
 * CategorySelected only hides the ad, photo and kitty-count controls that other tabs may show.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ScriptableObject asset listing building materials for display only; cells have no action and
/// there are no tabs.
/// </summary>
[CreateAssetMenu(fileName = "New Hardware Container.asset", menuName = "KittyKeeper/InventoryCategoryContainers/HardwareContainer")]
public class InventoryPanelHardwareContainer : InventoryShopPanelCategoryContainer
{
	public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
	{
		cells = new List<InventoryShopPanelCell>();
		foreach (MaterialItem item in GetHardwareList())
		{
			// Null materials are skipped before a cell is instantiated, so they leave no gap in
			// cells.
			if (item == null)
			{
				continue;
			}
			GameObject cellObject = Object.Instantiate(cellPrefab, cellParent);
			InventoryShopPanelCell inventoryShopPanelCell = cellObject.GetComponent<InventoryShopPanelCell>();
			// A missing cell component is still added, so cells has one entry per instantiated
			// prefab.
			cells.Add(inventoryShopPanelCell);
			if (inventoryShopPanelCell != null)
			{
				(inventoryShopPanelCell as InventoryHardwareCell).Configure(item, delegate
				{
				});
			}
		}
		return cells;
	}

	public override void CategorySelected()
	{
		// These controls belong to the shared inventory panel, so each category has to set their
		// visibility itself.
		InventoryPanel panel = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();
		panel.WatchAdButton.gameObject.SetActive(false);
		panel.ShowMorePhotosButton.gameObject.SetActive(false);
		panel.KittieCount.gameObject.SetActive(false);
	}

	private List<MaterialItem> GetHardwareList(bool sort = true)
	{
		if (!sort)
		{
			// The unsorted path returns the manager's full list in every category; GetCells always
			// uses the sorted default.
			return HardwareManager.Instance.AllHardware;
		}
		// Normal materials come before Special ones; materials in any other category are left out.
		return Enumerable.ToList(Enumerable.Concat(HardwareManager.Instance.GetHardwareWithCategory(MaterialItem.MaterialCategories.Normal), HardwareManager.Instance.GetHardwareWithCategory(MaterialItem.MaterialCategories.Special)));
	}

	public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform buttonParent)
	{
		// Null means this category has no sub-category tabs.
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
