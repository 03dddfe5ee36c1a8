/*
 * Builds the store's chests category, with one cell for each KittyChestType value in enum order.
 * Selecting the category hides the store's treats display. There are no sub-categories or main and
 * secondary button actions.
 */
using System;
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New Store Chests Container.asset", menuName = "KittyKeeper/StoreCategoryContainers/ChestsContainer")]
public class StorePanelChestsContainer : InventoryShopPanelCategoryContainer
{
    public override void CategorySelected()
    {
        StorePanel storePanel = Singleton<PanelManager>.Instance.GetPanel<StorePanel>();
        storePanel.Treats.gameObject.SetActive(false);
    }

    public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
    {
        cells = new List<InventoryShopPanelCell>();

        foreach (KittyChestsManager.KittyChestType chestType in Enum.GetValues(typeof(KittyChestsManager.KittyChestType)))
        {
            GameObject cell = Instantiate(this.cellPrefab, cellParent);
            InventoryShopPanelCell shopCell = cell.GetComponent<InventoryShopPanelCell>();

            if (shopCell != null)
            {
                // The component is cast with as, so the prefab's cell must be a StoreChestsCell
                // for Configure to be reached.
                StoreChestsCell chestCell = shopCell as StoreChestsCell;

                chestCell.Configure(chestType, () =>
                {

                });

                cells.Add(chestCell);
            }
        }

        return cells;
    }

    public override string GetMainButtonTitle()
    {
        return String.Empty;
    }

    public override string GetSecondaryButtonTitle()
    {
        return String.Empty;
    }

    public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform buttonParent)
    {
        return null;
    }

    public override void MainButtonPressed() { }

    public override void SecondaryButtonPressed() { }

    public override void SubCategorySelected(int tabIndex) { }

    public override void SubCategoryFillComplete() { }
}
