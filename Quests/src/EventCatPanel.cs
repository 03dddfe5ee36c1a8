/*
 * Offers a special pack built around a kitty the player does not yet own, and shows that pack's
 * badge, the kitty's details and the pack's coin, gem and price amounts. ShowWithKitty is the
 * entry point: it finds the first configured package containing the kitty, applies the current
 * event's theme and shows the panel only when that package has a badge. OnShow pauses kitty
 * spawning and fills the texts, and OnHide undoes this by releasing the badge sprite, leaving
 * SpecialOfferState and resuming spawning. OnBuy hands the purchase to MKIAPManager with
 * PlayCoinSound as its callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventCatPanel : Panel
{
    #region SpecialOfferPackageConfigurer
    /// <summary>
    /// Pairs a package with the badge displayer that shows its contents. A package that has no
    /// badge prefab counts as having no offer.
    /// </summary>
    [System.Serializable]
    public class SpecialOfferPackageConfigurer
    {
        #region Properties
        [SerializeField] private SpecialOfferPackage specialOfferPackage;
        [SerializeField] private EventCatPanelPackageDisplayer badgePrefab;
        #endregion

        #region Creation/Destruction
        #endregion

        #region Overrides/Implementations
        public SpecialOfferPackage SpecialOfferPackage { get { return specialOfferPackage; } }
        public EventCatPanelPackageDisplayer BadgePrefab { get { return badgePrefab; } }
        #endregion

        #region Public Methods
        public bool ContainsKitty(KittyItem kitty)
        {
            return specialOfferPackage.ContainsKitty(kitty);
        }

        // Returns true if there was badge prefab and set to show
        public bool Show(bool show)
        {
            if (badgePrefab == null)
            {
                return false;
            }

            badgePrefab.Show(show);

            if (show)
            {
                badgePrefab.Configure(specialOfferPackage.KittyItems, specialOfferPackage.ShopItems, specialOfferPackage.ShopHatItems);
            }
            return true;
        }
        #endregion

        #region Actions
        #endregion

        #region Private Methods
        #endregion
    }
    #endregion

    #region Properties
    [Header("Kitty details")]
    // kitty that is being showed
    private KittyItem kitty;
    private ShopItem item;

    [SerializeField]
    private Image kittyBadge;
    [SerializeField]
    private TextMeshProUGUI kittyName;
    [SerializeField]
    private TextMeshProUGUI description;
    [SerializeField]
    private Image[] lightRays;

    [Header("IAP")]
    [SerializeField]
    private TextMeshProUGUI coinsAmount;
    [SerializeField]
    private TextMeshProUGUI gemsAmount;
    [SerializeField]
    private TextMeshProUGUI buyPrice;
    private IAPItem eventPack;

    [Header("Special Event")]
    [SerializeField]
    private TextMeshProUGUI titleBackText;
    [SerializeField]
    private TextMeshProUGUI titleFrontText;
    [SerializeField]
    private Image panelBackground;
    [SerializeField]
    private List<SpecialOfferPackageConfigurer> specialOfferItems;
    /// <summary>
    /// Lazily created so lookups work even when nothing was serialized.
    /// </summary>
    private List<SpecialOfferPackageConfigurer> SpecialOfferItems
    {
        get
        {
            if (specialOfferItems == null)
            {
                specialOfferItems = new List<SpecialOfferPackageConfigurer>();
            }
            return specialOfferItems;
        }
    }

    private SpecialOfferPackageConfigurer FindSpecialOfferPackage(KittyItem kitty)
    {
        // Returns the first package in list order that contains the kitty, or null when none does.
        return SpecialOfferItems.FirstOrDefault(x => x.ContainsKitty(kitty));
    }

    [SerializeField]
    private List<ThemeUIGroup> themesUIGroups;
    private List<ThemeUIGroup> ThemesUIGroups
    {
        get
        {
            if (themesUIGroups == null)
            {
                themesUIGroups = new List<ThemeUIGroup>();
            }
            return themesUIGroups;
        }
    }
    #endregion

    #region Creation/Destruction
    #endregion

    #region Overrides/Implementations
    #region Public
    #endregion
    #region Protected/Private
    #endregion
    #endregion

    #region Public Methods
    /// <summary>
    /// Show this panel with the kitty information
    /// </summary>
    /// <param name="kitty">Either the kitty specific for the event or any kitty that is part of a special pack</param>
    /// <returns>True if there is a special offer for this kitty otherwise false</returns>
    public bool ShowWithKitty(KittyItem kitty)
    {
        this.kitty = kitty;
        // A null kitty, or one the player already owns, gets no offer and the panel stays as it
        // was.
        if (kitty == null || PlayerKitties.Instance.ContainsKitty(kitty.Attributes))
        {
            return false;
        }

        description.text = string.Empty;
        // keep the kitty being passed in
        this.kitty = kitty;

        // hide all special item packages
        foreach (SpecialOfferPackageConfigurer offer in SpecialOfferItems)
        {
            offer.Show(false);
        }

        bool hasSpecialOffer = false;
        SpecialOfferPackageConfigurer specialOffer = FindSpecialOfferPackage(kitty);

        if (specialOffer == null)
        {
            return false;
        }

        // Show the theme specific to the current event if there is any, or show default theme
        UpdateThemeUI(SpecialEventManager.Instance.GetCurrentEvent());

        // there is a special pack with this kitty in it, activate something
        base.gameObject.SetActive(true);
        hasSpecialOffer = specialOffer.Show(true);
        if (hasSpecialOffer)
        {
            eventPack = PurchaseManager.Instance.GetSpecialPackForKitty(kitty.name);
            Show();

            // Records the local time of this showing as the last check of the special event offer.
            DataController.Instance.SpecialEventOfferPanelLastCheckDate.Value = System.DateTime.Now;
        }
        else
        {
            base.gameObject.SetActive(false);
        }

        return hasSpecialOffer;
    }

    protected override void OnShow()
    {
        base.OnShow();

        // pause spawn timer, will be resumed by panel
        KittySpawner.Instance.PauseSpawnTimer();

        UpdateKittyDetails();

        if (eventPack != null)
        {
            // Amounts use the "n0" format, so 12500 shows with group separators and no decimals,
            // e.g. "12,500" in an English culture.
            coinsAmount.text = $"{PurchaseManager.Instance.GetCoinsFromSpecialPack(eventPack.friendlyID).ToString("n0")}";
            gemsAmount.text = $"{PurchaseManager.Instance.GetGemsFromSpecialPack(eventPack.friendlyID).ToString("n0")}";
            buyPrice.text = MKIAPManager.GetPriceForItem(eventPack.friendlyID, false);
        }

        // Example: a kitty named "Tabby" reports "special_offer_tabby_shown".
        MKAnalytics.ReportKittyEvent($"special_offer_{kitty.name.ToLower()}_shown", null);
    }

    protected override void OnHide()
    {
        base.OnHide();
        ClearItems();

        // in special offer state, exit to go to the real special offer state
        if (HouseController.Instance.StateMachine.IsState(typeof(SpecialOfferState)))
        {
            HouseController.Instance.StateMachine.GetCurrentState().Exit();
        }

        // resume spawn timer
        KittySpawner.Instance.ResumeSpawnTimer();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Spins each light ray at 50 degrees a second using unscaled time, so the rays keep turning
    /// while timeScale is zero.
    /// </summary>
    void Update()
    {
        foreach (Image ray in lightRays)
        {
            if (ray != null)
            {
                ray.transform.Rotate(0, 0, -50 * Time.unscaledDeltaTime);
            }
        }
    }

    /// <summary>
    /// Hides the panel when there is no kitty. The badge and description change only when the kitty
    /// has attributes.
    /// </summary>
    private void UpdateKittyDetails()
    {
        if (kitty == null)
        {
            Hide();
            return;
        }

        // update with kitty attributes
        CustomKittyAttributes attributes = kitty.Attributes;
        if (attributes != null)
        {
            kittyBadge.sprite = attributes.GetRarityBadge();
            description.text = string.Format(Translation.Get("Panels/SpecialCatPanel/Description"), kitty.PopupDescription);
        }
    }

    /// <summary>
    /// Gives the rarity badge sprite back to SpriteLookup and clears the reference so it is not
    /// released twice.
    /// </summary>
    private void ClearItems()
    {
        if (kittyBadge.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(kittyBadge.sprite);
            kittyBadge.sprite = null;
        }
    }

    /// <summary>
    /// Passed as PurchaseItem's callback: plays the coin sound and marks the HUD's event deal
    /// banner offer as expired.
    /// </summary>
    private void PlayCoinSound(string item)
    {
        MKAudioManager.Play("buy with coin", Utils.SoundLibraries.Sounds, false, 1f, -1f);
        Singleton<PanelManager>.Instance.GetPanel<HUDPanel>().EventDealBanner.OfferExpired(null);
    }
    #endregion

    #region Actions
    public void OnBuy()
    {
        // hide the candy store panel before purchasing
        Singleton<PanelManager>.Instance.GetPanel<CandyStorePanel>().Hide();
        // Needs eventPack, which ShowWithKitty sets only when a badge was shown.
        MKIAPManager.PurchaseItem(eventPack.friendlyID, PlayCoinSound, null, string.Empty, false);
        
    }
    #endregion

    #region Special Event
    public void HideIfShowingKitty(KittyItem kitty)
    {
        // Compares by reference, so only the very kitty instance being shown hides the panel.
        if (this.kitty == kitty)
        {
            Hide();
        }
    }

    private void UpdateThemeUI(SpecialEvent specialEvent)
    {
        if (specialEvent != null)
        {
            // The title is set only when an event is running. Background and theme groups are
            // updated even for a null event.
            SetTitle(Translation.Get("SpecialEvents/{0}/SpecialOfferPanel/Title", specialEvent.name));
        }

        // Update common UI that other panels gets
        SpecialEventTheme.SetImageMaterial(panelBackground, specialEvent);
        ThemeUIGroup.UpdateThemeUI(ThemesUIGroups, specialEvent);
    }

    private void SetTitle(string text)
    {
        // Leaves the title unchanged on empty text or missing labels; both labels get the same
        // text.
        if (string.IsNullOrEmpty(text) || titleBackText == null || titleFrontText == null)
        {
            return;
        }
        titleBackText.text = text;
        titleFrontText.text = text;
    }
    #endregion
}
