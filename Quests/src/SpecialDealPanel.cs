/*
 * Shows a timed coin-and-gem deal with a countdown to the target date stored in DataController.
 * The price label comes from the serialized IAP item when the panel opens. Update spins the light
 * rays and refreshes the countdown each frame. Buying purchases the PurchaseManager's first
 * coin-and-gem special pack, and on success plays a coin sound and marks the HUD banner as
 * expired.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using TorvaRa;
using TorvaRa.Networking;

public class SpecialDealPanel : Panel
{
    #region Fields
    //---------------------------
    // Animator
    //---------------------------
    [SerializeField] private Image lightRays = null;
    [SerializeField] private TextMeshProUGUI timeLeft = null;

    //---------------------------
    // IAP
    //---------------------------
    [SerializeField] private TextMeshProUGUI originalPrice = null;
    [SerializeField] private TextMeshProUGUI discountedPrice = null;
    [SerializeField] private TextMeshProUGUI buyPrice = null;
    [SerializeField] private IAPItem item = null;

    #endregion //Fields

    #region Unity Methods


    protected override void OnShow()
    {
        base.OnShow();

        this.buyPrice.text = MKIAPManager.GetPriceForItem(this.item.friendlyID);
    }
    protected override void OnHide()
    {
        base.OnHide();
    }
    private void Update()
    {
        if (lightRays != null)
        {
            lightRays.transform.Rotate(0.0f, 0.0f, -50 * Time.unscaledDeltaTime);
        }

        // Target date minus now: a target 90 minutes ahead gives TotalHours 1.5, which updates the
        // text; once the target has passed TotalHours goes negative and the label keeps its last
        // value.
        var timeSpan = DataController.Instance.SpecialDealOfferTargetDate.Value - DateTime.Now;

        if (timeSpan.TotalHours >= 0.0)
        {
            this.timeLeft.text = string.Format("{0}: {1}", Translation.Get("Panels/SpecialDealPanel/TimeLeftText"), Utils.Date.TimeFormat(timeSpan));
        }
    }

    /// <summary>
    /// Purchase callback; the item name is ignored. The HUD banner is told the offer expired
    /// because the deal has been bought.
    /// </summary>
    private void PlayCoinSound(string item)
    {
        MKAudioManager.Play("buy with coin", Utils.SoundLibraries.Sounds);

        PanelManager.Instance.GetPanel<HUDPanel>().SpecialDealBanner.OfferExpired();
    }
    #endregion //Unity Methods

    #region Public Methods
    public void OnBuy()
    {
        MKIAPManager.PurchaseItem(PurchaseManager.Instance.coinsGemsSpecialPack1.friendlyID, this.PlayCoinSound);
    }
    #endregion
}
