/*
 * Treat shop screen. OnShow creates one ShopTreatCell per treat from TreatsManager under
 * scrollContent, configures each with the first of the player's pack amounts, and refreshes the
 * cookie, cupcake and jelly mice counters. OnHide destroys the cells and has the prefab release
 * its sprites. UpdateAmounts is public so counts can be refreshed from elsewhere; given a treat,
 * it updates only that counter and fires its pulse animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class ShopTreatsPanel : Panel {
    [Header("Scroll-view")]
    [SerializeField]
    private ShopTreatCell shopTreatCellPrefab;

    [SerializeField]
    private Transform scrollContent;

    /// <summary>
    /// Cells built for the current showing; FillItems creates the list on first use, and ClearItems
    /// empties it.
    /// </summary>
    private List<ShopTreatCell> cells;

    private TreatItem selectedTreat;
    private int selectedTreatAmount;
    private int selectedTreatIndex;

    [Header("Treats")]
    [SerializeField]
    private Transform cookie;
    [SerializeField]
    private TMPro.TextMeshProUGUI cookieAmount;

    [SerializeField]
    private Transform cupcake;
    [SerializeField]
    private TMPro.TextMeshProUGUI cupcakeAmount;

    [SerializeField]
    private Transform jellyMice;
    [SerializeField]
    private TMPro.TextMeshProUGUI jellyMiceAmount;

    protected override void OnShow()
    {
        base.OnShow();

        FillItems();
    }

    protected override void OnHide()
    {
        ClearItems();

        // Sprite release goes through the prefab reference after the instantiated cells are
        // destroyed.
        if (shopTreatCellPrefab != null)
        {
            shopTreatCellPrefab.ReleaseSprites();
        }

        base.OnHide();
    }

    private void ClearItems()
    {
        // Without a content transform there is nothing to destroy, and the list is left as is.
        if (scrollContent == null)
        {
            return;
        }

        foreach (Transform child in scrollContent)
        {
            Destroy(child.gameObject);
        }
        cells.Clear();
    }

    private void FillItems()
    {
        if (cells == null)
        {
            cells = new List<ShopTreatCell>();
        }

        ShopTreatCell tempCell;
        foreach (TreatItem treat in TreatsManager.Instance.Treats)
        {
            tempCell = Instantiate(shopTreatCellPrefab, scrollContent) as ShopTreatCell;
            // A failed instantiate or cast skips that treat, so the cell list can be shorter than
            // the treat list.
            if (tempCell == null)
            {
                continue;
            }
            // Every cell starts on index 0 of PackAmounts, which therefore needs at least one
            // entry.
            tempCell.Configure(treat, PlayerDataManager.Instance.Treats.PackAmounts[0]);
            UpdateAmounts();
            cells.Add(tempCell);
        }
    }

    private int GetTreatPackCost()
    {
        return PlayerDataManager.Instance.Treats.GetTreatCostWithPack(selectedTreat, selectedTreatAmount);
    }

    /// <summary>
    /// Formats the raw count looked up by name, so the names passed here must match those
    /// PlayerTreats stores.
    /// </summary>
    private string GetTreatAmount(string treatName) {
        return String.Format("{0}", PlayerTreats.Instance.GetTreat(treatName).amount);
    }

    /// <summary>
    /// Fires the TreatPulse trigger on the given icon's Animator, which the icon must have.
    /// </summary>
    private void SetTrigger(ref Transform transform)
    {
        transform.GetComponent<Animator>().SetTrigger("TreatPulse");
    }

    public void UpdateAmounts(Treat treat = null) {
        if (treat == null)
        {
            cookieAmount.text = GetTreatAmount("Cookie");
            cupcakeAmount.text = GetTreatAmount("Cupcake");
            jellyMiceAmount.text = GetTreatAmount("Jelly Mice");
            return;
        }

        // Names other than these three update nothing.
        switch (treat.name)
        {
            case "Cookie":
                cookieAmount.text = GetTreatAmount(treat.name);
                SetTrigger(ref cookie);
                break;
            case "Cupcake":
                cupcakeAmount.text = GetTreatAmount(treat.name);
                SetTrigger(ref cupcake);
                break;
            case "Jelly Mice":
                jellyMiceAmount.text = GetTreatAmount(treat.name);
                SetTrigger(ref jellyMice);
                break;
        }
    }

    /// <summary>
    /// Returns the position of the first pack amount equal to pack, for example amounts 5, 10 and
    /// 20 with pack 10 give 1. No match gives -1.
    /// </summary>
    private int GetPackIndex(int pack) {
        int result = 0;
        foreach (int packAmount in PlayerDataManager.Instance.Treats.PackAmounts)
        {
            if (pack == packAmount)
            {
                return result;
            }
            ++result;
        }
        return -1;
    }

    /// <summary>
    /// Same search over TreatsManager's treats, matching by TreatId and returning -1 when absent.
    /// </summary>
    private int GetTreatIndex(TreatItem treat) {
        int result = 0;
        foreach (TreatItem testTreat in TreatsManager.Instance.Treats)
        {
            if (treat.TreatId == testTreat.TreatId)
            {
                return result;
            }
            ++result;
        }
        return -1;
    }

    public void OnInfo() {
        PanelManager.Instance.ShowPanel(typeof(TreatsInfoPanel));
    }
}
