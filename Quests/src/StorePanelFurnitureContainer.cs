/*
 * Builds the store's furniture category. Sub-category tabs pick which items GetCells lists, and
 * tapping a cell stores it as selectedItem and shows it in the StorePanel's preview cell. The main
 * button then either opens the map at an unowned item's location or buys the item and starts
 * placing it, which goes through a room selector when the camera is on the exterior. Selection is
 * cleared on enable, on category selection and on sub-category change. If nothing is selected
 * after filling, the first cell is selected automatically.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenuAttribute(fileName = "New Furniture Container.asset", menuName = "KittyKeeper/StoreCategoryContainers/FurnitureContainer")]
public class StorePanelFurnitureContainer : InventoryShopPanelCategoryContainer
{
    private ItemManager.FurnitureSubCategories selectedSubCategory;

    /// <summary>
    /// Translation key for the main button title.
    /// </summary>
    private const string placeTerm = "Panels/Common/Term/Place";

    private ShopFurnitureItem selectedItem;

    /// <summary>
    /// Cached from the StorePanel the first time it is needed, in either CategorySelected or
    /// GetCells.
    /// </summary>
    private StorePreviewCell previewCell;

    /// <summary>
    /// Lists every sub-category except Findable, in enum order. SubCategorySelected indexes into
    /// this list by tab index.
    /// </summary>
    private List<ItemManager.FurnitureSubCategories> GetFurnitureSubCategories()
    {
        List<ItemManager.FurnitureSubCategories> subCategories = Enum.GetValues(typeof(ItemManager.FurnitureSubCategories)).Cast<ItemManager.FurnitureSubCategories>().ToList();
        subCategories.Remove(ItemManager.FurnitureSubCategories.Findable);

        return subCategories;
    }

    private void OnEnable()
    {
        selectedItem = null;
    }

    public override void CategorySelected()
    {
        StorePanel storePanel = Singleton<PanelManager>.Instance.GetPanel<StorePanel>();
        storePanel.Treats.gameObject.SetActive(false);

        selectedItem = null;

        if (this.previewCell == null)
        {
            previewCell = (StorePreviewCell)Singleton<PanelManager>.Instance.GetPanel<StorePanel>().PanelPreviewCell;
        }

        previewCell.Clear();
        previewCell.MainButton.Interactable = selectedItem != null;

        // selectedItem was just set to null above, so this selects the first existing cell
        // whenever there is one.
        if (selectedItem == null && cellPrefab != null)
        {
            if (cells.Count > 0)
            {
                cells[0].OnCellSelected();
            }
        }
    }

    public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
    {
        if (this.previewCell == null)
        {
            previewCell = (StorePreviewCell)Singleton<PanelManager>.Instance.GetPanel<StorePanel>().PanelPreviewCell;
        }

        cells = new List<InventoryShopPanelCell>();

        List<ShopItem> itemsToRender = new List<ShopItem>();

        // The Any sub-category lists findable items sorted owned-first. Any other sub-category
        // lists that sub-category's items.
        if (selectedSubCategory != ItemManager.FurnitureSubCategories.Any)
        {
            itemsToRender = SortShopItems(ItemManager.Instance.AllItemsForSubCategory(selectedSubCategory), false);
        }
        else
        {
            itemsToRender = SortShopItems(ItemManager.Instance.AllFindableItems(), true);
        }

        DateTime serverTime = Utils.Date.GetServerTime();

        // The list is sorted a second time here with the non-findable ordering, which replaces the
        // earlier order for the Any case as well. Cast throws if an element is not a
        // ShopFurnitureItem.
        foreach (ShopFurnitureItem item in SortShopItems(itemsToRender).Cast<ShopFurnitureItem>())
        {
            // Let's not show special event items outside the shop for the time being
            if (item.IsSpecialEventItem) continue;

            if (item.IsFindable) continue; //Mostramos los findables en otro menú distintio en StoreFindablesPanel, por eso los quitamos de aqui

            // Checked against server time, so the local device clock does not decide availability.
            if (!item.AvailableInStoreAt(serverTime))
            {
                Debug.Log(string.Format("ShopItem: {0}:{1} not available in the store", item.name, item.ItemName));
                continue;
            }

            GameObject cell = Instantiate(this.cellPrefab, cellParent);
            InventoryShopPanelCell shopCell = cell.GetComponent<InventoryShopPanelCell>();
            cells.Add(shopCell);

            if (shopCell != null)
            {
                (shopCell as StoreFurnitureCell).Configure(item, () =>
                {
                    selectedItem = item;
                    previewCell.ConfigureCellForFurnitureItem(item);
                });
            }
        }
        return cells;
    }

    /// <summary>
    /// Sorts the given list in place and returns the same list. In findable mode, owned items come
    /// first. Otherwise unlocked items come before locked ones. Between two unlocked items, an item
    /// with spare copies (placed fewer than owned) comes first. Two items that both have spares, or
    /// both lack them, are ordered by cost, then by MinimumLevel. For example, x costs 100 with 2
    /// owned and 1 placed, and y costs 50 with 1 owned and 1 placed. Only x has a spare, so x sorts
    /// first despite its higher cost. Two locked items fall back to MinimumLevel.
    /// </summary>
    private List<ShopItem> SortShopItems(List<ShopItem> itemsToSort, bool sortingFindable = false)
    {
        if (sortingFindable == true)
        {
            //Ordenamos los findables  por obtenidos o no obtenidos
            itemsToSort.Sort((x, y) =>
            {
                int ownedResult = ItemManager.Instance.GetItemOwned(y).CompareTo(ItemManager.Instance.GetItemOwned(x));
                return ownedResult;
            });
        }
        else
        {
            itemsToSort.Sort((x, y) =>
            {
                int lockedResult = x.ItemLocked.CompareTo(y.ItemLocked);

                if (x.ItemLocked == false && y.ItemLocked == false)
                {
                    int result = x.ItemCost.CostAmount.CompareTo(y.ItemCost.CostAmount);

                    if (ItemManager.Instance.GetItemPlacedCount(x) < ItemManager.Instance.GetItemOwnedCount(x) &&
                        ItemManager.Instance.GetItemPlacedCount(y) < ItemManager.Instance.GetItemOwnedCount(y))
                    {
                        result = x.ItemCost.CostAmount.CompareTo(y.ItemCost.CostAmount);
                    }
                    else if (ItemManager.Instance.GetItemPlacedCount(x) < ItemManager.Instance.GetItemOwnedCount(x))
                    {
                        result = -1;
                    }
                    else if (ItemManager.Instance.GetItemPlacedCount(y) < ItemManager.Instance.GetItemOwnedCount(y))
                    {
                        result = 1;
                    }

                    // A cost comparison of 0 falls through to the level comparison.
                    if (result == -1)
                    {
                        return result;
                    }
                    else if (result == 0)
                    {
                        return x.MinimumLevel.CompareTo(y.MinimumLevel);
                    }
                    else if (result == 1)
                    {
                        return result;
                    }
                }

                if (lockedResult == 0)
                {
                    return x.MinimumLevel.CompareTo(y.MinimumLevel);
                }

                return lockedResult;
            });
        }


        return itemsToSort;
    }

    public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform cellParent)
    {
        List<InventoryShopPanelSubCategoryButton> buttons = new List<InventoryShopPanelSubCategoryButton>();

        GameObject buttonPrefab = Singleton<PanelManager>.Instance.GetPanel<StorePanel>().SubCategoryButtonPrefab;

        foreach (var subCategory in GetFurnitureSubCategories())
        {
            // Any and WallItems get no button, besides Findable, which GetFurnitureSubCategories
            // already dropped.
            if (subCategory == ItemManager.FurnitureSubCategories.Any || subCategory == ItemManager.FurnitureSubCategories.WallItems)
            {
                continue;
            }

            GameObject button = Instantiate(buttonPrefab, cellParent);
            InventoryShopPanelSubCategoryButton subButton = button.GetComponent<InventoryShopPanelSubCategoryButton>();
            buttons.Add(subButton);

            if (subButton != null)
            {
                subButton.Configure(subCategory.ToString(), "InventorySubCategoryIcons/Icon_", false);
            }
        }

        return buttons;
    }

    public override void MainButtonPressed()
    {
        // If the item is not owned and has a location, the map panel opens at that location.
        // Otherwise the item goes down the purchase path.
        if (!ItemManager.Instance.GetItemOwned(selectedItem) && selectedItem.Location != null)
        {
            MapPanel mapPanel = Singleton<PanelManager>.Instance.GetPanel<MapPanel>();
            if (mapPanel != null)
            {
                mapPanel.Configure(selectedItem.Location);
            }
        }
        else
        {
            if (PlayerCurrency.Instance.CanAffordItem(selectedItem.ItemCost))
            {
                StorePanel storePanel = Singleton<PanelManager>.Instance.GetPanel<StorePanel>();
                // The coroutine runs on the StorePanel, so it follows that panel's lifetime.
                storePanel.StartCoroutine(PurchaseItemIE(selectedItem));
            }
            else
            {
                Utils.Currency.OnCannotAfford(selectedItem.ItemCost);
            }
        }
    }


    private IEnumerator PurchaseItemIE(ShopItem item)
    {
        // Affordability is checked again because the coroutine starts later than
        // MainButtonPressed's check.
        if (PlayerCurrency.Instance.CanAffordItem(item.ItemCost))
        {
            // The exact type is compared, so a subclass of ShopFurnitureItem does not trigger the
            // seating quest step.
            if (item.GetType() == typeof(ShopFurnitureItem))
            {
                ShopFurnitureItem furnitureItem = item as ShopFurnitureItem;
                if (furnitureItem.SubCategory == ItemManager.FurnitureSubCategories.Seating)
                {
                    FtuTriggerQuestFactory.FtuTriggerQuest.TriggerFTUQuestProgress(FtuTriggerQuestFactory.FTUQuestTrigger.BuySeat);
                }
            }

            // Real-time seconds, so the delay runs even when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(0.5f);
            PlaceItem(item);
        }
        else
        {
            Utils.Currency.OnCannotAfford(item.ItemCost);
        }

    }



    private void PlaceItem(ShopItem item)
    {
        // From the exterior view, the player chooses a room first, and the confirm callback places
        // the item there. The store panel is not hidden on this path. If no selector panel is
        // found, the code falls through to placing in the current room.
        if (MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Exterior)
        {
            RoomSelectorPanel roomSelectorPanel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>();
            if (roomSelectorPanel != null)
            {
                roomSelectorPanel.Configure(true);
                roomSelectorPanel.ConfigureWithShop(item);
                roomSelectorPanel.SetConfirmDelegate((room) =>
                {
                    MasterCamera.Instance.StartCoroutine(HouseController.Instance.PlaceFurnitureItem(room, item as ShopFurnitureItem));
                }
                , () =>
                {
                });

                return;
            }
        }

        if (item.GetType() == typeof(ShopFurnitureItem))
        {
            // The coroutine runs on MasterCamera, so it continues after the StorePanel is hidden
            // on the next line.
            MasterCamera.Instance.StartCoroutine(PlaceFurnitureItem(HouseController.Instance.CurrentRoom, item as ShopFurnitureItem));

            Singleton<PanelManager>.Instance.HidePanel(typeof(StorePanel));
        }
    }

    /// <summary>
    /// Waits 0.2 real-time seconds before handing the item to ItemPlacement, then hides the store
    /// panel again.
    /// </summary>
    private IEnumerator PlaceFurnitureItem(RoomManager room, ShopFurnitureItem item)
    {
        yield return new WaitForSecondsRealtime(0.2f);
        ItemPlacement.Instance.PlaceFurnitureItem(item);
        Singleton<PanelManager>.Instance.HidePanel(typeof(StorePanel));
    }

    public override void SecondaryButtonPressed()
    {
        MKLog.Log("Secondary Button Pressed on Furniture Panel");
    }

    public override void SubCategorySelected(int tabIndex)
    {
        selectedItem = null;

        Singleton<PanelManager>.Instance.GetPanel<StorePanel>().PanelPreviewCell.MainButton.Interactable = selectedItem != null;

        selectedSubCategory = GetFurnitureSubCategories()[tabIndex];
    }

    public override string GetMainButtonTitle()
    {
        return Translation.Get(placeTerm);
    }

    public override string GetSecondaryButtonTitle()
    {
        return String.Empty;
    }

    /// <summary>
    /// Matches cells by reference equality on their Item. Returns null when there are no cells or
    /// no cell holds the item.
    /// </summary>
    public InventoryShopPanelCell GetCellForItem(ShopItem item)
    {
        if (cells == null || cells.Count == 0)
        {
            return null;
        }

        foreach (InventoryShopPanelCell cell in cells)
        {
            if ((cell as StoreFurnitureCell).Item == item)
            {
                return cell;
            }
        }

        return null;
    }

    /// <summary>
    /// Called once the sub-category's cells are filled. It selects the first cell so the preview is
    /// not left empty.
    /// </summary>
    public override void SubCategoryFillComplete()
    {
        if (selectedItem == null && cellPrefab != null)
        {
            if (cells.Count > 0)
            {
                cells[0].OnCellSelected();
            }
        }
    }

    public override int PreferredStartingSubCategory()
    {
        return 0;
    }
}
