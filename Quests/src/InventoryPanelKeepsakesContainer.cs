/*
 * Builds the inventory's collectables category, which has three tabs: keepsakes, scrapbook entries
 * and photos. SubCategorySelected stores the chosen tab in collectableType. GetCells then reads
 * that field to fetch identifiers and instantiate one cell per entry, so the tab must be selected
 * before the cells are built. Keepsake and scrapbook cells open a CollectableInfoPanel when
 * tapped, and photo cells open the photo viewer. ShowMorePhotos enlarges the InventoryPanel's
 * BasePhotoCount and refreshes the panel, which pages the photo tab in steps.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorvaRa;
using Newtonsoft.Json.Linq;

using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New Keepsake Container.asset", menuName = "KittyKeeper/InventoryCategoryContainers/KeepsakeContainer")]
public class InventoryPanelKeepsakesContainer : InventoryShopPanelCategoryContainer
{
	/// <summary>
	/// The declaration order matters, because GetSubCategoryButtons creates one button per value in
	/// this order and SubCategorySelected casts the tab index straight back to this enum.
	/// </summary>
	private enum CollectableType
	{
		Keepsake,
		Scrapbook,
		Photo
	}

	private CollectableType collectableType;

	/// <summary>
	/// Returns null only for a value outside the three cases, and GetCells then returns an empty
	/// list. Photos are identified by their thumbnail entries rather than by collected IDs.
	/// </summary>
	private List<string> GetIdentifiers(CollectableType collectableType)
	{
		switch (collectableType)
		{
			case CollectableType.Keepsake:
				return KeepsakesManager.Instance.GetCollectedIDs();
			case CollectableType.Scrapbook:
				return ScrapbookController.Instance.GetCollectedIDs();
			case CollectableType.Photo:
				return PhotoUtils.Instance.GetThumbnails().ToList();
		}

		return null;
	}

	public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
	{
		cells = new List<InventoryShopPanelCell>();

		List<string> identifiers = GetIdentifiers(collectableType);

		if (identifiers == null)
		{
			return new List<InventoryShopPanelCell>();
		}

		// For photos the count comes from the panel's BasePhotoCount instead of the identifier
		// count, so only the first page of photos is shown.
		int cellCount = identifiers.Count;

		if (collectableType == CollectableType.Photo)
		{
			cellCount = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().BasePhotoCount;
		}

		for (int i = 0; i < cellCount; ++i)
		{
			GameObject cell = Instantiate(this.cellPrefab, cellParent);
			cells.Add(cell.GetComponent<InventoryShopPanelCell>());
		}

		InventoryKeepsakeCell keepsakeCell;
		CollectableItem collectableItem = null;

		// The cells are instantiated and added to the list first and configured here afterwards. A
		// cell that is not an InventoryKeepsakeCell stays in the list but gets no configuration.
		for (int i = 0; i < cellCount; ++i)
		{
			keepsakeCell = cells[i] as InventoryKeepsakeCell;

			if (keepsakeCell == null)
			{
				continue;
			}

			if (collectableType == CollectableType.Photo)
			{
				// The cell receives its index i, and the callback gets it back as photoPos. That
				// position locates the stored file and is also the start index in the viewer's
				// full photo list.
				keepsakeCell.ConfigurePhoto(i, (int photoPos) =>
				{
					PhotoViewerPanel photoViewerPanel = Singleton<PanelManager>.Instance.GetPanel<PhotoViewerPanel>();
					if (photoViewerPanel != null)
					{
						string unopenedPhotoFullLocalPath = PhotoUtils.Instance.StoredPath(photoPos, PhotoUtils.PhotoType.Photo);
						if (!string.IsNullOrEmpty(unopenedPhotoFullLocalPath))
						{
							photoViewerPanel.Configure(unopenedPhotoFullLocalPath, PhotoUtils.Instance.GetPhotos(), photoPos);		
						}		
					}
				});
			}
			else
			{
				switch (collectableType)
				{
					case CollectableType.Keepsake:
						collectableItem = KeepsakesManager.Instance.GetCollectableWithID(identifiers[i]);
						break;
					case CollectableType.Scrapbook:
						collectableItem = ScrapbookController.Instance.GetCollectableWithID(identifiers[i]);
						break;
				}

				// The tap callback opens the info panel only for unlocked collectables, so locked
				// entries show a cell but do nothing when tapped.
				keepsakeCell.Configure(collectableItem, (CollectableItem collectable) =>
				{
					if (collectable.Unlocked)
					{
						CollectableInfoPanel collectableInfoPanel = Singleton<PanelManager>.Instance.GetPanel<CollectableInfoPanel>();
						
						if (collectableInfoPanel != null)
						{
							collectableInfoPanel.Configure(collectable);
						}
					}
				});
			}
		}

		return cells;
	}

	/// <summary>
	/// Raises the page size by the inventory's base step and clamps it to the thumbnail count. The
	/// button is hidden once every photo is shown. For example, with a count of 12, a step of 12
	/// and 20 thumbnails, the count goes to 24, is clamped to 20, and the button is hidden.
	/// </summary>
	public void ShowMorePhotos()
	{
		InventoryPanel inventoryPanel = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();

		inventoryPanel.BasePhotoCount += PlayerDataManager.Instance.Inventory.BasePhotoCount;
		inventoryPanel.BasePhotoCount = Mathf.Min(inventoryPanel.BasePhotoCount, PhotoUtils.Instance.GetThumbnails().Length);
		inventoryPanel.ShowMorePhotosButton.gameObject.SetActive(inventoryPanel.BasePhotoCount < PhotoUtils.Instance.GetThumbnails().Length);

		inventoryPanel.Refresh();
	}

	/// <summary>
	/// The buttons used by other categories are hidden here. The photo button reappears only when
	/// SubCategorySelected picks the Photo tab.
	/// </summary>
	public override void CategorySelected()
	{
		InventoryPanel inventoryPanel = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();
		inventoryPanel.WatchAdButton.gameObject.SetActive(false);
		inventoryPanel.ShowMorePhotosButton.gameObject.SetActive(false);
		inventoryPanel.KittieCount.gameObject.SetActive(false);
	}

	public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform cellParent)
	{
		List<InventoryShopPanelSubCategoryButton> buttons = new List<InventoryShopPanelSubCategoryButton>();

		GameObject buttonPrefab = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().SubCategoryButtonPrefab;

		for (int i = 0; i < Enum.GetValues(typeof(CollectableType)).Length; ++i)
		{
			GameObject button = Instantiate(buttonPrefab, cellParent);
			InventoryShopPanelSubCategoryButton subButton = button.GetComponent<InventoryShopPanelSubCategoryButton>();
			buttons.Add(subButton);

			if (subButton != null)
			{
				// The label key is "Collectable" plus the enum name, for example
				// "CollectableScrapbook", and the icon is looked up under the
				// InventoryCollectables/Icon_ prefix.
				subButton.Configure(string.Format("Collectable{0}", Enum.GetName(typeof(CollectableType), (CollectableType)i)), "InventoryCollectables/Icon_", false);
			}
		}

		return buttons;
	}

	public override void MainButtonPressed()
	{
	}

	public override void SecondaryButtonPressed()
	{

	}

	public override void SubCategorySelected(int tabIndex)
	{
		collectableType = (CollectableType)tabIndex;
		Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().ShowMorePhotosButton.gameObject.SetActive(collectableType == CollectableType.Photo);
	}

	public override string GetMainButtonTitle()
	{
		return string.Empty;
	}

	public override string GetSecondaryButtonTitle()
	{
		return string.Empty;
	}

    public override void SubCategoryFillComplete() { }
}
