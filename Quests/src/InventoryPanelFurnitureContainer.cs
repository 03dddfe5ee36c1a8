/*
 * Builds the furniture tab of the inventory panel and places the chosen item into a room.
 * GetSubCategoryButtons makes one button per sub-category except Findable and WallItems, and
 * SubCategorySelected maps a tab index through the same filter to set selectedSubCategory.
 * GetCells then builds one cell per item in that sub-category; a cell's click handler stores the
 * item in selectedItem and fills the preview. CategorySelected and SubCategoryFillComplete clear
 * the preview and select the first cell, and MainButtonPressed places whatever selectedItem holds.
 */
using System.Collections.Generic;
using System.Linq;
using TorvaRa;
using UnityEngine;

/// <summary>
/// ScriptableObject asset that lists furniture by sub-category and places the selected item into a
/// room.
/// </summary>
[CreateAssetMenu(fileName = "New Furniture Container.asset", menuName = "KittyKeeper/InventoryCategoryContainers/FurnitureContainer")]
public class InventoryPanelFurnitureContainer : InventoryShopPanelCategoryContainer
{
	/// <summary>
	/// Set only by SubCategorySelected, and read by GetCells to pick which items to list.
	/// </summary>
	private ItemManager.FurnitureSubCategories selectedSubCategory;

	private const string placeTerm = "Panels/Common/Term/Place";

	private ShopItem selectedItem;

	/// <summary>
	/// Cached on first use by CategorySelected or GetCells, so later calls skip the panel lookup.
	/// </summary>
	private InventoryPreviewCell previewCell;

	private void OnEnable()
	{
		selectedItem = null;
	}

	private List<ItemManager.FurnitureSubCategories> GetFurnitureSubCategories()
	{
		List<ItemManager.FurnitureSubCategories> subCategories = ((ItemManager.FurnitureSubCategories[])System.Enum.GetValues(typeof(ItemManager.FurnitureSubCategories))).ToList();
		// Findable is removed here, so tab indices from this list never point to it.
		subCategories.Remove(ItemManager.FurnitureSubCategories.Findable);
		return subCategories;
	}

	public override void CategorySelected()
	{
		InventoryPanel panel = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();
		panel.WatchAdButton.gameObject.SetActive(false);
		panel.ShowMorePhotosButton.gameObject.SetActive(false);
		panel.KittieCount.gameObject.SetActive(false);
		// Because the selection is cleared here, the check below always finds it null and disables
		// the main button.
		selectedItem = null;
		if (previewCell == null)
		{
			previewCell = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().PanelPreviewCell as InventoryPreviewCell;
		}
		previewCell.MainButton.Interactable = selectedItem != null;
		previewCell.Clear();
		// With the selection just cleared, the first cell is selected whenever a prefab is set and
		// cells exist.
		if (selectedItem == null && cellPrefab != null && cells.Count > 0)
		{
			cells[0].OnCellSelected();
		}
	}

	public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
	{
		if (previewCell == null)
		{
			previewCell = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().PanelPreviewCell as InventoryPreviewCell;
		}
		cells = new List<InventoryShopPanelCell>();
		// Findable lists all findable items, leaving out special and coming-soon items.
		List<ShopItem> items = ((selectedSubCategory != ItemManager.FurnitureSubCategories.Findable) ? ItemManager.Instance.AllItemsForSubCategory(selectedSubCategory) : ItemManager.Instance.AllFindableItems(ignoreSpecialEventItems: true));
		foreach (ShopItem item in items)
		{
			GameObject cellObject = Object.Instantiate(cellPrefab, cellParent);
			InventoryShopPanelCell inventoryShopPanelCell = cellObject.GetComponent<InventoryShopPanelCell>();
			cells.Add(inventoryShopPanelCell);
			if (inventoryShopPanelCell != null)
			{
				// Copied into a local so each click handler keeps its own item.
				ShopItem cfo = item;
				(inventoryShopPanelCell as InventoryFurnitureCell).Configure(item, delegate
				{
					// Both counts are read when the cell is tapped, not when it is built, so the
					// preview reflects current ownership and placement.
					int itemOwnedCount = ItemManager.Instance.GetItemOwnedCount(cfo);
					int itemPlacedCount = ItemManager.Instance.GetItemPlacedCount(cfo);
					// Shown count is owned minus placed, for example 5 owned and 2 placed gives
					// "Available: 3".
					int available = itemOwnedCount - itemPlacedCount;
					string text = $"{"Available"}: {available}";
					selectedItem = cfo;
					// The preview button is labelled Place, while GetMainButtonTitle returns the
					// View term.
					Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().ConfigurePreviewCell(cfo.SpriteThumbnail, cfo.ItemName, Translation.Get("Panels/Common/Term/Place"), string.Empty, text);
					Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().PanelPreviewCell.MainButton.Interactable = selectedItem != null;
				});
			}
		}
		return cells;
	}

	public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform cellParent)
	{
		List<InventoryShopPanelSubCategoryButton> buttons = new List<InventoryShopPanelSubCategoryButton>();
		GameObject subCategoryButtonPrefab = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().SubCategoryButtonPrefab;
		foreach (ItemManager.FurnitureSubCategories furnitureSubCategory in GetFurnitureSubCategories())
		{
			// Findable and WallItems get no button; SubCategorySelected skips them too, so tab
			// indices match the buttons.
			if (furnitureSubCategory != ItemManager.FurnitureSubCategories.Findable && furnitureSubCategory != ItemManager.FurnitureSubCategories.WallItems)
			{
				GameObject buttonObject = Object.Instantiate(subCategoryButtonPrefab, cellParent);
				InventoryShopPanelSubCategoryButton button = buttonObject.GetComponent<InventoryShopPanelSubCategoryButton>();
				buttons.Add(button);
				if (button != null)
				{
					button.Configure(furnitureSubCategory.ToString(), "InventorySubCategoryIcons/Icon_");
				}
			}
		}
		return buttons;
	}

	public override void MainButtonPressed()
	{
		MKLog.Log("Main Button Pressed on Furniture Panel");
		if (selectedItem == null)
		{
			return;
		}
		// From the exterior camera a room has to be picked first; the item is then placed in the
		// room that was chosen.
		if (MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Exterior)
		{
			RoomSelectorPanel panel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>();
			// If the room selector panel is missing, execution falls through to the direct
			// placement below.
			if (panel != null)
			{
				panel.ConfigureWithShop(selectedItem);
				panel.SetConfirmDelegate(delegate(RoomManager room)
				{
					// The lambda reads the selectedItem field when the confirm runs, not when it
					// is registered. The "as" cast yields null for items that are not
					// ShopFurnitureItem.
					MasterCamera.Instance.StartCoroutine(HouseController.Instance.PlaceFurnitureItem(room, selectedItem as ShopFurnitureItem));
				}, delegate
				{
				});
				return;
			}
		}
		// Exact type match, so subclasses of ShopFurnitureItem are not placed here.
		if (((object)selectedItem).GetType() == typeof(ShopFurnitureItem))
		{
			ItemPlacement.Instance.PlaceFurnitureItem(selectedItem as ShopFurnitureItem);
			// Both panels are hidden after placement starts, whichever of them is showing this
			// container.
			Singleton<PanelManager>.Instance.HidePanel(typeof(InventoryPanel));
			Singleton<PanelManager>.Instance.HidePanel(typeof(StorePanel));
		}
	}

	public override void SecondaryButtonPressed()
	{
		MKLog.Log("Secondary Button Pressed on Furniture Panel");
	}

	public override void SubCategorySelected(int tabIndex)
	{
		selectedItem = null;
		Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().PanelPreviewCell.MainButton.Interactable = selectedItem != null;
		// Uses the same filter as GetSubCategoryButtons, so tab N is the Nth button; for example,
		// if the filtered order is Chairs, WallItems, Tables, the filter drops WallItems and tab 1
		// maps to Tables. An index past the end throws.
		selectedSubCategory = GetFurnitureSubCategories().Where(c => c != ItemManager.FurnitureSubCategories.Findable && c != ItemManager.FurnitureSubCategories.WallItems).ToList()[tabIndex];
	}

	public override string GetMainButtonTitle()
	{
		return Translation.Get("Panels/Common/Term/View");
	}

	public override string GetSecondaryButtonTitle()
	{
		return string.Empty;
	}

	public override void SubCategoryFillComplete()
	{
		// The cast is not null-checked, so the panel's preview cell must be an
		// InventoryPreviewCell.
		InventoryPreviewCell inventoryPreviewCell = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().PanelPreviewCell as InventoryPreviewCell;
		inventoryPreviewCell.Clear();
		if (selectedItem == null && cellPrefab != null && cells.Count > 0)
		{
			cells[0].OnCellSelected();
		}
	}

	/// <summary>
	/// Returns the button index of the first non-empty sub-category, skipping entries that get no
	/// button; 0 when every sub-category is empty.
	/// </summary>
	private int GetFirstNonEmptySubCat()
	{
		// Counts buttons, not enum entries; for example, if the first button's sub-category is
		// empty and the second has items, the result is 1.
		int buttonIndex = 0;
		foreach (ItemManager.FurnitureSubCategories furnitureSubCategory in GetFurnitureSubCategories())
		{
			if (furnitureSubCategory != ItemManager.FurnitureSubCategories.Findable && furnitureSubCategory != ItemManager.FurnitureSubCategories.WallItems && ItemManager.Instance.AllItemsForSubCategory(furnitureSubCategory).Count > 0)
			{
				return buttonIndex;
			}
			// Incremented only for sub-categories that get a button, so skipped entries do not
			// shift the index.
			if (furnitureSubCategory != ItemManager.FurnitureSubCategories.Findable && furnitureSubCategory != ItemManager.FurnitureSubCategories.WallItems) buttonIndex++;
		}
		return 0;
	}

	public override int PreferredStartingSubCategory()
	{
		return GetFirstNonEmptySubCat();
	}
}
