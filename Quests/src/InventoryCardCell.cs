/*
 * Shows a kitty card's name and owned count in the inventory, and pulses when at least one copy is
 * owned. Selection goes through CanSelectCard, so a card that has been neither found nor owned
 * ignores taps.
 */
using Brarevel.Translations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class InventoryCardCell : InventoryShopPanelCell
{
    [Header("Inventory Card Cell")]
    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private TextMeshProUGUI countText;

    [SerializeField]
    private KittyCardCell kittyCardCell;

    private const string amount = "{0}";

    private KittyCard kittyCard;

    public override void OnCellSelected()
    {
        if (!this.CanSelectCard())
        {
            return;
        }
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }
    }

    private bool CanSelectCard()
    {
        return KittyCard.HasBeenFound(this.kittyCard) || KittyCard.OwnedCount(this.kittyCard) > 0;
    }

    public void Configure(KittyCard kittyCard, InventoryShopPanelCell.OnCellSelectedDelegate cellSelected)
    {
        this.kittyCard = kittyCard;
        this.cellSelectedDelegate = cellSelected;
        // The cell's own image is switched off, and the embedded KittyCardCell draws the card.
        this.itemImage.enabled = false;
        this.titleText.text = kittyCard.DisplayName;
        this.countText.text = string.Format("{0}", Singleton<KittyCardManager>.Instance.GetOwnedCardCount(kittyCard));
        if (Singleton<KittyCardManager>.Instance.GetOwnedCardCount(this.kittyCard) > 0)
        {
            this.Pulsing = true;
        }
        // Taps on the embedded card view reach OnCellSelected only while the card is owned, which
        // is stricter than CanSelectCard's found-or-owned rule.
        this.kittyCardCell.Configure(kittyCard, 0, true, delegate (int a, KittyCard b)
        {
            if (KittyCard.Owned(kittyCard))
            {
                this.OnCellSelected();
            }
        }, true, -1, false);
    }
}
