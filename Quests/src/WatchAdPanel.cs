/*
 * Offers two ways to trigger a cat visit right away: spending 30 gems or watching an ad. Both
 * paths hide the panel and force the visit through ProcessAction.
 */
using UnityEngine;
using TorvaRa;
using Utils;

public class WatchAdPanel : Panel
{
    [SerializeField]
    private KittyButton hurryButton;

    [SerializeField]
    private KittyButton watchButton;

    private const int GemCost = 30;

    protected override void OnShow()
    {
        base.OnShow();
        bool adAvailable = MKAdManager.AdsEnabled && MKAdManager.AdAvailable();
        // Button states are computed on show only; OnHurry checks the gem balance again before
        // spending.
        hurryButton.Interactable = PlayerCurrency.Instance.CanSpendGems(GemCost);
        watchButton.Interactable = adAvailable;
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    public void OnHurry()
    {
        if (PlayerCurrency.Instance.CanSpendGems(GemCost))
        {
            // The visit is forced before the 30 gems are deducted.
            ProcessAction();
            PlayerCurrency.Instance.SpendGems(GemCost, string.Empty, "watchAdGems");
        }
        else
        {
            MKLog.Log("Not enough gems");
        }
    }

    public void OnWatch()
    {
        // The visit is forced only on the success callback. Failure is just logged and the panel
        // stays open.
        MKAdManager.ShowAd(AdPlacementIds.Default,  ()=>
        {
            ProcessAction();
        }, (string obj) =>
        {
            Debug.LogError(string.Format("Ad failed: {0}", obj));
        });
    }

    private void ProcessAction()
    {
        Hide();
        KittySpawner.Instance.ForceCatVisit();
    }
}
