/*
 * A shop cell that shows one treat pack: its image, name, coin cost, pack size, duration and
 * multipliers, with left and right arrows stepping through the player's pack amounts. Configure
 * stores the treat, pack size and tap callback, and each arrow press changes the pack size and
 * calls Configure again to redraw everything. Buying spends the pack's coin cost, adds the pack to
 * the stored treat count, saves, and refreshes the treats, inventory and store panels; if the
 * coins cannot be spent the currency shop panel opens instead.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class StoreTreatsCell : InventoryShopPanelCell
{
    #region Members

    [SerializeField]
	private TextMeshProUGUI treatName;
	[SerializeField]
	private TextMeshProUGUI treatCost;
    [SerializeField]
    private MultipliersCell multipliers;
    [SerializeField]
    private UnityEngine.UI.Image packImage;
    [SerializeField]
    private TextMeshProUGUI packCount;
    [SerializeField]
    private TextMeshProUGUI duration;
    [SerializeField]
    private int allMultiplierSpacing = -80;
    [SerializeField]
    private int twoMultiplierSpacing = -30;

    /// <summary>
    /// Stays null until Configure runs, which is what UpdatePreview checks before redrawing.
    /// </summary>
    private TreatItem treat = null;
    private int packAmount;

    #endregion Members

    #region Lifecycle Methods

    public override void OnCellSelected()
    {
        if (cellSelectedDelegate != null)
        {
            cellSelectedDelegate();
        }
    }

    #endregion Lifecycle Methods

    /// <summary>
    /// Configures the cell based on the TreatItem passed in.
    /// </summary>
    /// <param name="treat">TreatItem to display details of</param>
    public void Configure(TreatItem treat, int packAmount, OnCellSelectedDelegate cellSelected)
    {
        this.cellSelectedDelegate = cellSelected;
        this.treat = treat;
        this.packAmount = packAmount;

        // The pack image is chosen by the position of packAmount in the player's PackAmounts list,
        // so PackImages is read in the same order as that list.
        itemImage.sprite = SpriteLookup.GetResourceSprite("Treats/" + treat.PackImages[GetPackIndex(packAmount)]);
        itemImage.preserveAspect = true;

        treatName.text = string.Format("{0} ", treat.TreatDisplayName);
        // The n0 format adds group separators with no decimals, e.g. 1500 shows as "1,500" in an
        // English culture.
        treatCost.text = string.Format("<sprite name=\"Coin\"> {0}", GetTreatPackCost().ToString("n0"));
        packCount.text = string.Format("{0}", packAmount);
        duration.text = string.Format("{0} {1}", treat.Tiers[0].duration, Translation.Get("Time/hours"));
        
        var tier = treat.Tiers[0];
        // Only the first tier's values are shown, matching the duration above.
        multipliers.ConfigureMultipliers(tier.explorationLuckMultiplier, tier.coinMultiplier, tier.xpMultiplier, true, twoMultiplierSpacing);
    }

    #region Pack Selection

    /// <summary>
    /// Linear search returning the first position whose value equals pack, or -1 when pack is not
    /// in the list.
    /// </summary>
    private int GetPackIndex(int pack)
    {
        int i = 0;
        foreach (int packValue in PlayerDataManager.Instance.Treats.PackAmounts)
        {
            if (pack == packValue)
            {
                return i;
            }

            i++;
        }
        return -1;
    }

    private int GetTreatPackCost()
    {
        return PlayerDataManager.Instance.Treats.GetTreatCostWithPack(treat, packAmount);
    }

    public void OnRightArrowClick()
    {
        OnArrowClick(false, true);
    }

    public void OnLeftArrowClick()
    {
        OnArrowClick(true, false);
    }

    private void OnArrowClick(bool left, bool right)
    {
        if (left)
        {
            // Wraps backwards over indices 0 to 2: from index 0 this gives -1, which becomes 2.
            int old = GetPackIndex(packAmount) - 1;
            if (old < 0)
            {
                old = 2;
            }
            packAmount = PlayerDataManager.Instance.Treats.PackAmounts[old];
        }
        else if (right)
        {
            // Wraps forwards: from index 2 this gives 3, which becomes 0.
            int next = GetPackIndex(packAmount) + 1;
            if (next > 2)
            {
                next = 0;
            }
            packAmount = PlayerDataManager.Instance.Treats.PackAmounts[next];
        }
        UpdatePreview();
    }

    private void UpdatePreview()
    {
        if (treat == null)
        {
            return;
        }

        // The existing callback is passed back in so that redrawing for the new pack size keeps
        // the same tap action.
        Configure(treat, packAmount, this.cellSelectedDelegate);
    }

    #endregion Pack Selection

    #region Button Calls

    public void OnBuy()
    {
        // The cost is recomputed from the current pack size, so the price charged matches what the
        // arrows last displayed.
        if (PlayerCurrency.Instance.SpendCoins(GetTreatPackCost(), PlayerCurrency.SpendTypes.Treats))
        {
            var storedTreat = PlayerTreats.Instance.GetTreat(treat.TreatId);
            if (storedTreat != null)
            {
                // The purchased pack size is added to the stored amount, and the change is saved
                // before the panels are refreshed.
                storedTreat.amount += packAmount;
                PlayerTreats.Instance.SaveTreats();
                
                var treatPanel = Singleton<PanelManager>.Instance.GetPanel<ShopTreatsPanel>();
                treatPanel.UpdateAmounts(storedTreat);

                var inventory = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();
                inventory.Refresh();

                var storePanel = Singleton<PanelManager>.Instance.GetPanel<StorePanel>();
                storePanel.UpdateAmounts(null);
            }
        }
        else
        {
            // Reached when SpendCoins reports failure, sending the player to the currency shop.
            Singleton<PanelManager>.Instance.ShowPanel(typeof(ShopCurrencyPanel), false);
        }

    }

    #endregion
}
