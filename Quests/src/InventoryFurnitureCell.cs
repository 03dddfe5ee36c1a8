/*
 * Shows a shop item's thumbnail in the inventory furniture list and forwards taps to the selection
 * delegate, ignoring them until Configure has supplied an item.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class InventoryFurnitureCell : InventoryShopPanelCell
{
    private ShopItem item;

    public override void OnCellSelected()
    {
        if (this.item == null)
        {
            return;
        }
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }
    }

    public void Configure(ShopItem item, InventoryShopPanelCell.OnCellSelectedDelegate cellSelected)
    {
        this.item = item;
        this.cellSelectedDelegate = cellSelected;
        this.itemImage.sprite = item.SpriteThumbnail;
        this.itemImage.preserveAspect = true;
    }
}
