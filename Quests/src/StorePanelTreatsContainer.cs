/*
 * A store category that builds one cell per treat from TreatsManager and configures each one as a
 * StoreTreatsCell. It has no sub-categories, empty button titles and no-op button handlers.
 * Selecting the category shows the store panel's treats element and refreshes its amounts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New Treats Container.asset", menuName = "KittyKeeper/StoreCategoryContainers/TreatsContainer")]
public class StorePanelTreatsContainer : InventoryShopPanelCategoryContainer
{ 
    private static InventoryShopPanelCell.OnCellSelectedDelegate TreatsCellSelected;

    public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
    {
        // Each call makes a new list, so the index lookups in the base class only see cells from
        // the latest build.
        cells = new List<InventoryShopPanelCell>();

        foreach (var currentTreat in TreatsManager.Instance.Treats)
        {
            var myTreatCell = Instantiate(cellPrefab, cellParent);
            var cell = myTreatCell.GetComponent<InventoryShopPanelCell>();
            // Instances without an InventoryShopPanelCell stay under the parent but are not
            // listed; the cast below requires every listed cell to be a StoreTreatsCell.
            if (cell != null)
            {
                var itemToUse  = currentTreat;
                StoreTreatsCell treatCell = (StoreTreatsCell)cell;
                // Every treat gets the first pack amount, and the callback it receives does
                // nothing.
                treatCell.Configure(itemToUse, PlayerDataManager.Instance.Treats.PackAmounts[0], () =>
                {
                });

                cells.Add(cell);
            }
        }
        return cells;
    }

    public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform cellParent)
    {
        // Returns null rather than an empty list, so callers must handle null.
        return null;
    }

    public override void CategorySelected()
    {
        var panel = Singleton<PanelManager>.Instance.GetPanel<StorePanel>();
        panel.Treats.gameObject.SetActive(true);
        panel.UpdateAmounts(null);
    }

    public override void MainButtonPressed() { }

    public override void SecondaryButtonPressed() { }

    public override void SubCategorySelected(int tabIndex) { }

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
        return;
    }
}
