/*
 * Shows a hat's name, its thumbnail and the owned count from HatManager in the inventory. It logs
 * each configuration and forwards taps to the selection delegate.
 */
using Brarevel.Translations;
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class InventoryHatCell : InventoryShopPanelCell
{
    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private TextMeshProUGUI countText;

    private const string amount = "{0}";

    public override void OnCellSelected()
    {
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }
    }

    public void Configure(ShopHatItem hat, InventoryShopPanelCell.OnCellSelectedDelegate cellSelected)
    {
        MKLog.Log("CONFIGURING HAT: " + hat.ItemId + " NAME: " + hat.ItemName + " IMAGE: " + hat.ImageName, "yellow");
        this.cellSelectedDelegate = cellSelected;
        this.titleText.text = hat.ItemName;
        this.itemImage.sprite = hat.SpriteThumbnail;
        this.itemImage.preserveAspect = true;
        // The count is read once here, so the label does not follow later changes until Configure
        // runs again.
        this.countText.text = string.Format("{0}", HatManager.Instance.GetHatOwnedCount(hat));
    }
}
