/*
 * Shows a one-off purchase offer for a kitty the player does not yet own, filling in the kitty's
 * art, name and description plus the coin, gem and price figures of the special pack tied to it.
 * ShowWithKitty stores the kitty and its pack before calling Show, so OnShow can read both. OnShow
 * pauses the kitty spawn timer and OnHide resumes it, so the two must stay paired. OnHide also
 * releases the looked-up sprites and leaves the SpecialOfferState if the house state machine is in
 * it. A completed purchase plays a coin sound and marks the HUD's special deal banner as expired.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using TorvaRa;
using TorvaRa.Networking;

public class SpecialCatPanel : Panel
{
    #region Fields
    //---------------------------
    // Kitty Details
    //---------------------------
    [Header("Kitty details")]
    private KittyItem kitty;
    [SerializeField] private Image kittyImage = null;
    [SerializeField] private Image kittyBadge = null;
    [SerializeField] private TextMeshProUGUI kittyName = null;
    [SerializeField] private TextMeshProUGUI description = null;
    [SerializeField] private Image[] lightRays = null;

    //---------------------------
    // IAP
    //---------------------------
    [Header("IAP")]
    [SerializeField] private TextMeshProUGUI coinsAmount = null;
    [SerializeField] private TextMeshProUGUI gemsAmount = null;
    [SerializeField] private TextMeshProUGUI buyPrice = null;
    /// <summary>
    /// Looked up by kitty name in ShowWithKitty; may be null, in which case OnShow leaves the coin,
    /// gem and price labels as they were.
    /// </summary>
    private IAPItem specialPack;

    #endregion //Fields

    #region Unity Methods
    /// <summary>
    /// Returns false without showing anything when the player already has a kitty with these
    /// attributes, so callers can tell whether the offer appeared. The last-check date is written
    /// only on the shown path.
    /// </summary>
    public bool ShowWithKitty(KittyItem kitty)
    {
        if (PlayerKitties.Instance.ContainsKitty(kitty.Attributes))
        {
            return false;
        }

        // Cleared before Show so that text from a previous kitty does not linger if the new kitty
        // has no attributes.
        this.description.text = string.Empty;
        this.kitty = kitty;
        this.specialPack = PurchaseManager.Instance.GetSpecialPackForKitty(kitty.name);
        Show();

        DataController.Instance.SpecialOfferPanelLastCheckDate.Value = DateTime.Now;

        return true;
    }
    protected override void OnShow()
    {
        base.OnShow();

        // Paired with ResumeSpawnTimer in OnHide, so no kitties spawn while the offer is open.
        KittySpawner.Instance.PauseSpawnTimer();

        UpdateKittyDetails();

        if (this.specialPack != null)
        {
            // The "n0" format adds group separators and no decimals, so 12500 becomes "12,500"
            // under a culture that groups with commas.
            this.coinsAmount.text = string.Format("{0}", PurchaseManager.Instance.GetCoinsFromSpecialPack(this.specialPack.friendlyID).ToString("n0"));
            this.gemsAmount.text = string.Format("{0}", PurchaseManager.Instance.GetGemsFromSpecialPack(this.specialPack.friendlyID).ToString("n0"));
            this.buyPrice.text = MKIAPManager.GetPriceForItem(this.specialPack.friendlyID);
        }

        // The event name uses the lower-cased kitty name, so a kitty named "Tabby" reports
        // "special_offer_tabby_shown".
        MKAnalytics.ReportKittyEvent(string.Format("special_offer_{0}_shown", kitty.name.ToLower()));
    }
    protected override void OnHide()
    {
        base.OnHide();

        ClearItems();

        // The state is exited only if it is the current one, so hiding the panel from any other
        // state leaves the state machine untouched.
        if (HouseController.Instance.StateMachine.IsState(typeof(SpecialOfferState)))
        {
            HouseController.Instance.StateMachine.GetCurrentState().Exit();
        }

        KittySpawner.Instance.ResumeSpawnTimer();
    }
    /// <summary>
    /// Turns every ray 50 degrees per second clockwise; unscaled time keeps it spinning even when
    /// the game's time scale is zero.
    /// </summary>
    private void Update()
    {
        foreach (Image lightRay in this.lightRays)
        {
            if (lightRay != null)
            {
                lightRay.transform.Rotate(0.0f, 0.0f, -50 * Time.unscaledDeltaTime);
            }
        }
    }
    #endregion //Unity Methods

    #region Private Methods
    private void UpdateKittyDetails()
    {
        // With no kitty set there is nothing to show, so the panel closes itself at once.
        if (this.kitty == null)
        {
            Hide();
            return;
        }

        var attributes = this.kitty.Attributes;

        if (attributes != null)
        {
            this.kittyName.text = attributes.Name;
            this.kittyBadge.sprite = attributes.GetRarityBadge();
            this.kittyImage.sprite = this.kitty.GetSprite();
            this.description.text = string.Format(Translation.Get("Panels/SpecialCatPanel/Description"),
                this.kitty.PopupDescription);
        }
    }
    /// <summary>
    /// Both sprites came from lookups, so they are handed back to SpriteLookup and cleared; null
    /// checks make a second call harmless.
    /// </summary>
    private void ClearItems()
    {
        if (kittyBadge.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(kittyBadge.sprite);
            kittyBadge.sprite = null;
        }

        if (kittyImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(kittyImage.sprite);
            kittyImage.sprite = null;
        }
    }

    /// <summary>
    /// Purchase callback; the item argument is not read. Buying ends the offer, so the HUD banner
    /// is told it expired.
    /// </summary>
    private void PlayCoinSound(string item)
    {
        MKAudioManager.Play("buy with coin", Utils.SoundLibraries.Sounds);

        PanelManager.Instance.GetPanel<HUDPanel>().SpecialDealBanner.OfferExpired();
    }
    #endregion //Private Methods

    #region Public Methods
    public void OnBuy()
    {
        MKIAPManager.PurchaseItem(this.specialPack.friendlyID, this.PlayCoinSound);
    }
    /// <summary>
    /// Compares by reference, so only the exact KittyItem instance shown closes the panel.
    /// </summary>
    public void HideIfShowingKitty(KittyItem kitty)
    {
        if (this.kitty == kitty)
        {
            Hide();
        }
    }
    #endregion
}
