/*
 * A shop entry for one treat in a chosen pack size, showing pack image, name, cost, count,
 * duration and first-tier multipliers. The arrow clicks cycle the pack size through the player's
 * pack amounts and rebuild the display through Configure. OnBuy spends coins for the current pack.
 * On success it adds the pack to the player's treat count, saves it and refreshes the treats and
 * inventory panels; otherwise it opens the currency shop.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShopTreatCell : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI treatName;
    [SerializeField] private TextMeshProUGUI treatCost;
    [SerializeField] private MultipliersCell multipliers;
    [SerializeField] private Image packImage;
    [SerializeField] private TextMeshProUGUI packCount;
    [SerializeField] private TextMeshProUGUI duration;

    private TreatItem treat;
    private int packAmount;
    public SelectionDelegate selectionDelegate;
    [SerializeField] private int allMultiplierSpacing = -80;
    [SerializeField] private int twoMultiplierSpacing = -30;

    public void Configure(TreatItem treat, int packAmount)
    {
        this.treat = treat;
        this.packAmount = packAmount;
        // packAmount must appear in PackAmounts, because its position there selects the matching
        // entry in PackImages.
        packImage.sprite = SpriteLookup.GetResourceSprite("Treats/" + treat.PackImages[GetPackIndex(packAmount)]);
        packImage.preserveAspect = true;
        treatName.text = string.Format("{0} ", treat.TreatDisplayName);
        treatCost.text = string.Format("<sprite name=\"Coin\"> {0}", GetTreatPackCost().ToString("n0"));
        packCount.text = string.Format("{0}", packAmount);
        // Duration and multipliers come from the first tier only, and this label always uses the
        // plural hours key.
        duration.text = string.Format("{0} {1}", treat.Tiers[0].duration, Translation.Get("Time/hours"));
        TreatTier tier = treat.Tiers[0];
        // Passes this cell's own spacing as a custom value, which the multipliers cell uses
        // whenever fewer than three groups are visible.
        multipliers.ConfigureMultipliers(tier.explorationLuckMultiplier, tier.coinMultiplier, tier.xpMultiplier, true, twoMultiplierSpacing);
    }

    /// <summary>
    /// Returns the position of pack in PackAmounts, or -1 if it is absent. For example, if
    /// PackAmounts were 1, 5, 10, a pack of 5 would give 1.
    /// </summary>
    private int GetPackIndex(int pack)
    {
        int index = 0;
        foreach (var x in PlayerDataManager.Instance.Treats.PackAmounts)
        {
            if (pack == x)
            {
                return index;
            }
            index++;
        }
        return -1;
    }

    public void SetSelectionDelegate(SelectionDelegate selectionDelegate)
    {
        this.selectionDelegate = selectionDelegate;
    }

    private int GetTreatPackCost()
    {
        return PlayerDataManager.Instance.Treats.GetTreatCostWithPack(treat, packAmount);
    }

    public void OnSelect()
    {
        if (selectionDelegate != null)
        {
            selectionDelegate(this, treat, packAmount);
        }
    }

    private void OnDestroy()
    {
        ReleaseSprites();
    }

    /// <summary>
    /// Clearing the reference after release makes a second call, such as the one from OnDestroy, do
    /// nothing.
    /// </summary>
    public void ReleaseSprites()
    {
        if (packImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(packImage.sprite);
            packImage.sprite = null;
        }
    }

    private void UpdatePreview()
    {
        if (treat == null)
        {
            return;
        }
        Configure(treat, packAmount);
    }

    public void OnRightArrowClick()
    {
        OnArrowClick(false, true);
    }

    public void OnLeftArrowClick()
    {
        OnArrowClick(true, false);
    }

    /// <summary>
    /// The wrap uses indices 0 to 2, so exactly three pack sizes are expected: left from index 0
    /// goes to 2, and right from 2 goes to 0.
    /// </summary>
    private void OnArrowClick(bool left, bool right)
    {
        if (left)
        {
            int currentIndex = GetPackIndex(packAmount) - 1;
            if (currentIndex < 0)
            {
                currentIndex = 2;
            }
            packAmount = PlayerDataManager.Instance.Treats.PackAmounts[currentIndex];
        }
        else if (right)
        {
            int currentIndex = GetPackIndex(packAmount) + 1;
            if (currentIndex > 2)
            {
                currentIndex = 0;
            }
            packAmount = PlayerDataManager.Instance.Treats.PackAmounts[currentIndex];
        }
        UpdatePreview();
    }

    public void OnBuy()
    {
        // Only a successful spend grants the treats; a failed spend opens the currency shop
        // instead.
        if (PlayerCurrency.Instance.SpendCoins(GetTreatPackCost(), PlayerCurrency.SpendTypes.Treats))
        {
            Treat t = PlayerTreats.Instance.GetTreat(treat.TreatId);
            if (t != null)
            {
                t.amount += packAmount;
                PlayerTreats.Instance.SaveTreats();
                Singleton<PanelManager>.Instance.GetPanel<ShopTreatsPanel>().UpdateAmounts(t);
                Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().Refresh();
            }
        }
        else
        {
            Singleton<PanelManager>.Instance.ShowPanel(typeof(ShopCurrencyPanel));
        }
    }

    public delegate void SelectionDelegate(ShopTreatCell cell, TreatItem treat, int packAmount);
}
