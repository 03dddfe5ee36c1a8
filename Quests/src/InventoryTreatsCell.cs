/*
 * Shows a treat's icon, the duration and multipliers of its first tier, and the player's owned
 * amount before its name. Taps go to the selection delegate.
 */
using Brarevel.Translations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class InventoryTreatsCell : InventoryShopPanelCell
{
    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private TextMeshProUGUI durationText;

    [SerializeField]
    private MultipliersCell multipliers;

    public override void OnCellSelected()
    {
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }
    }

    public void Configure(TreatItem treat, InventoryShopPanelCell.OnCellSelectedDelegate cellSelected)
    {
        this.cellSelectedDelegate = cellSelected;
        this.itemImage.sprite = SpriteLookup.GetResourceSprite("Treats/" + treat.ImageName);
        this.itemImage.preserveAspect = true;
        // Only the first tier is shown, so a treat needs at least one tier.
        TreatTier treatTier = treat.Tiers[0];
        // The key gets a plural "s" unless the duration is exactly 1. A duration of 1 uses
        // "Time/hour", and 3 uses "Time/hours" and reads as 3 followed by the translation.
        this.durationText.text = string.Format("{0} {1}", treatTier.duration, Translation.Get("Time/hour" + ((treatTier.duration == 1) ? string.Empty : "s"), new object[0]));
        this.multipliers.ConfigureMultipliers(treatTier.explorationLuckMultiplier, treatTier.coinMultiplier, treatTier.xpMultiplier, false, 0);
        this.titleText.text = string.Format("{0} {1}", string.Format("{0}", PlayerTreats.Instance.GetTreat(treat.TreatId).amount), treat.TreatDisplayName);
    }
}
