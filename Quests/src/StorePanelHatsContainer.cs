/*
 * Lists hats from HatManager as store cells, remembers the tapped hat, and on the main button
 * either points the map at an exploration reward's location or charges coins for the hat and hands
 * it over. GetCells rebuilds the shared cells list, and each cell's tap callback sets selectedItem
 * and fills the preview cell taken from StorePanel. CategorySelected and MainButtonPressed then
 * act on the cells and selection those callbacks left behind. Nothing in this class clears
 * selectedItem, so a pick stays in place across tab switches.
 */
using System;
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store tab for hats; items are either bought with coins or pointed to on the map as exploration
/// rewards.
/// </summary>
[CreateAssetMenu(fileName = "New Hats Container.asset", menuName = "KittyKeeper/StoreCategoryContainers/HatsContainer")]
public class StorePanelHatsContainer : InventoryShopPanelCategoryContainer
{
    /// <summary>
    /// Set only by a cell's tap callback, and CategorySelected shows it again when the tab is
    /// reopened.
    /// </summary>
    private ShopHatItem selectedItem;

    /// <summary>
    /// Fetched lazily from StorePanel by whichever of GetCells or CategorySelected runs first.
    /// </summary>
    private StorePreviewCell previewCell;

    public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
    {
        if (this.previewCell == null)
        {
            previewCell = (StorePreviewCell)Singleton<PanelManager>.Instance.GetPanel<StorePanel>().PanelPreviewCell;
        }

        cells = new List<InventoryShopPanelCell>();

        // Read once before the loop, so every hat's store window is judged against the same server
        // moment rather than the device clock.
        DateTime serverTime = Utils.Date.GetServerTime();

        foreach (ShopHatItem item in HatManager.Instance.HatItems)
        {
            // Let's not show special event items outside the shop for the time being
            if (item.IsSpecialEventItem && SpecialEventManager.Instance.GetCurrentEvent() != null && item.SpecialEventId == SpecialEventManager.Instance.GetCurrentEvent().Identifier) continue;

            // Quest reward hats appear only once unlocked.
            if (item.QuestReward && !HatManager.Instance.IsHatUnlocked(item)) continue;

            if (!item.AvailableInStoreAt(serverTime))
            {
                Debug.Log(string.Format("ShopItem: {0}:{1} not available in the store", item.name, item.ItemName));
                continue;
            }

            GameObject cell = Instantiate(this.cellPrefab, cellParent);
            // A prefab lacking InventoryShopPanelCell leaves its GameObject under cellParent but
            // adds no entry to cells.
            InventoryShopPanelCell shopCell = cell.GetComponent<InventoryShopPanelCell>();

            if (shopCell != null)
            {
                (shopCell as StoreHatCell).Configure(item, () =>
                {
                    // Each foreach iteration has its own item variable, so every callback selects
                    // the hat of its own cell.
                    selectedItem = item;
                    previewCell.ConfigureCellForHatItem(item);
                });

                cells.Add(shopCell);
            }
        }

        return cells;
    }

    /// <summary>
    /// Matches by reference and returns null when the list is empty or no cell holds the item.
    /// </summary>
    public InventoryShopPanelCell GetCellForItem(ShopHatItem item)
    {
        if (cells == null || cells.Count == 0)
        {
            return null;
        }

        foreach (InventoryShopPanelCell cell in cells)
        {
            if ((cell as StoreHatCell).Item == item)
            {
                return cell;
            }
        }

        return null;
    }

    /// <summary>
    /// Hats have no sub-tabs, so null is returned rather than an empty list.
    /// </summary>
    public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform cellParent)
    {
        return null;
    }

    public override void CategorySelected()
    {
        StorePanel storePanel = Singleton<PanelManager>.Instance.GetPanel<StorePanel>();
        storePanel.Treats.gameObject.SetActive(false);

        if (this.previewCell == null)
        {
            previewCell = (StorePreviewCell)Singleton<PanelManager>.Instance.GetPanel<StorePanel>().PanelPreviewCell;
        }

        previewCell.Clear();
        previewCell.MainButton.Interactable = selectedItem != null;

        // With no selection the first cell is selected; otherwise the preview shows the kept
        // selection again.
        if (selectedItem == null && cellPrefab != null && cells.Count > 0)
        {
            cells[0].OnCellSelected();
        }
        else if (selectedItem != null)
        {
            previewCell.ConfigureCellForHatItem(selectedItem);
        }
    }

    /// <summary>
    /// Expects selectedItem to be set, either by a tap or by CategorySelected's auto-selection of
    /// the first cell.
    /// </summary>
    public override void MainButtonPressed()
    {
        // Can't buy; need to go capture some kitties instead!
        if (selectedItem.ExplorationReward) // Can't buy; need to go capture some kitties instead!
        {
            MapPanel mapPanel = Singleton<PanelManager>.Instance.GetPanel<MapPanel>();
            if (mapPanel != null)
            {
                mapPanel.Configure(selectedItem.Location);
            }
        }
        else if (PlayerCurrency.Instance.CanAffordItem(selectedItem.ItemCost))
        {
            // Affordability is checked here, and PurchaseItem still checks the result of
            // SpendCoins.
            PurchaseItem(selectedItem);
        }
        else
        {
            Utils.Currency.OnCannotAfford(selectedItem.ItemCost);
        }
    }

    void PurchaseItem(ShopHatItem item)
    {
        // Coins are spent first; ownership goes up and the hat is given only if the spend
        // succeeds.
        if (PlayerCurrency.Instance.SpendCoins(item.ItemCost.CostAmount, PlayerCurrency.SpendTypes.Hats, string.Empty, string.Empty))
        {
            // The owned count is raised before GiveHat, and the store closes only after a
            // successful spend.
            BuyHat(item);
            HatManager.Instance.GiveHat(item);

            Singleton<PanelManager>.Instance.GetPanel<StorePanel>().Hide();
        }
        else
        {
            Utils.Currency.OnCannotAfford(item.ItemCost);
        }
    }

    /// <summary>
    /// Only raises the owned count; PurchaseItem hands the hat over separately through GiveHat.
    /// </summary>
    void BuyHat(ShopHatItem item)
    {
        HatManager.Instance.IncreaseHatOwned(item);
    }

    public override void SecondaryButtonPressed()
    {

    }

    public override void SubCategorySelected(int tabIndex)
    {
    }

    public override string GetMainButtonTitle()
    {
        return String.Empty;
    }

    public override string GetSecondaryButtonTitle()
    {
        return String.Empty;
    }

    public override void SubCategoryFillComplete() { }
}
