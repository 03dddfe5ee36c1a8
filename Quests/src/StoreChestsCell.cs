/*
 * Shows the sprite for one kitty chest type, fetched from KittyChestsManager with the
 * "KittyChests/Chest_" prefix, and forwards taps to the selection delegate.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class StoreChestsCell : InventoryShopPanelCell
{
    private KittyChestsManager.KittyChestType kittyChestType;

    public void Configure(KittyChestsManager.KittyChestType kittyChestType, InventoryShopPanelCell.OnCellSelectedDelegate cellSelected)
    {
        this.kittyChestType = kittyChestType;
        this.cellSelectedDelegate = cellSelected;
        this.itemImage.sprite = Singleton<KittyChestsManager>.Instance.GetSpriteForChestType(kittyChestType, "KittyChests/Chest_");
    }

    public override void OnCellSelected()
    {
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }
    }
}
