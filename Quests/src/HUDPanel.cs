/*
 * Runs the main game HUD: a throttled Update polls managers every 0.3 seconds to refresh the kitty
 * visit timer, mini cards button, map exploration badge, treat cancel button and candy bar, while
 * the rest of the class is called from outside. Button visibility is driven by ShowButtons and
 * HideButtons, which share the hidingButtons and hidePerminently flags, and the Buttons enum
 * values index the primary buttons list. Most Show methods open another panel through
 * PanelManager, and many return early while LockTutorialRoomButtons is set. Start animates the
 * level bar, shows the buttons and registers debug menu entries.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDPanel : Panel
{
    /// <summary>
    /// Values are cast to int and used as indices into the buttons list, so the inspector list must
    /// be ordered Shop (0), MyStuff (1), Map (2), Treats (3); reordering either side makes Map or
    /// Shop highlight the wrong button.
    /// </summary>
    public enum Buttons
    {
        Shop,
        MyStuff,
        Map,
        Treats
    }

    #region Inspector

    [Header("Level bar"), SerializeField]
    private LevelBar levelBar = null;

    [Header("Notifications"), SerializeField]
    private Image notificationShop = null;
    [SerializeField]
    private Image notificationFriends = null;
    [SerializeField]
    private Image notificationMap = null;
    [SerializeField]
    private TextMeshProUGUI notificationMapCount = null;

    /// <summary>
    /// Indexed by the Buttons enum in ShowMapPanel, GetButtonRect, MapRegionUnlocked,
    /// HighLightShop, HighlightMyStuff, HighlightTreat and ToggleButtons; ShowPrimaryButtons
    /// toggles every entry.
    /// </summary>
    [Header("Primary buttons"), SerializeField]
    private List<KittyButton> buttons = null;

    [Header("Furniture edit buttons"), SerializeField]
    private KittyButton furnitureCancelButtonButton = null;
    [SerializeField]
    private KittyButton furnitureConfirmButtonButton = null;

    [Header("Other buttons"), SerializeField]
    private List<KittyButton> mainButtons = null;
    [SerializeField]
    private KittyButton cameraButton = null;

    [Header("Collection")]
    [SerializeField]
    private Transform mainButtonPanel = null;
    [SerializeField]
    private Transform furnitureButtonPanel = null;

    [SerializeField]
    private KittyButton settingsButton = null;

    [SerializeField]
    private TextMeshProUGUI randomKittyTime = null;
    [SerializeField]
    private TextMeshProUGUI xpProgress = null;

    [SerializeField]
    private Image overlay = null;

    // currency
    [SerializeField]
    private Transform coinBar = null;
    [SerializeField]
    private KittyButton addCoinButton = null;
    [SerializeField]
    private Transform gemBar = null;
    [SerializeField]
    private KittyButton addGemButton = null;
    [SerializeField]
    private Transform ribbonBar = null;

    [SerializeField]
    private Image kittyVisitImage = null;
    // inventory
    [SerializeField]
    private KittyButton inventoryButton = null;

    // mini cards
    [SerializeField]
    private KittyButton miniCardsButton = null;

    [Header("Ads"), SerializeField]
    private KittyButton hurryButton = null;
    [SerializeField]
    private TextMeshProUGUI hurryCost = null;
    [SerializeField]
    private KittyButton watchButton = null;

    // Used to determine if we can go to skip buttons section if we are in the tutorial room
    private bool overrideTutorialLockOnSkipButtons = false;
    #endregion

    #region Special Deal

    [Header("Special Deal"), SerializeField]
    private SpecialDealBanner specialDealBanner = null;
    [SerializeField]
    private EventDealBanner eventDealBanner = null;
    [SerializeField]
    private GameObject specialDealContainer = null;
    #endregion

    #region Treats

    [Header("Treats"), SerializeField]
    private Image selectedTreatItem = null;
    [SerializeField]
    private Image selectedTreatImage = null;
    [SerializeField]
    private TextMeshProUGUI selectedTreatName = null;

    [SerializeField]
    private Transform cookieNode = null;
    [SerializeField]
    private Transform cupcakeNode = null;
    [SerializeField]
    private Transform jellyMiceNode = null;

    [SerializeField]
    private KittyButton furnitureShopButton = null;
    [SerializeField]
    private KittyButton cancelTreatsButton = null;

    [SerializeField]
    private SlidingDrawer slidingDrawer = null;
    public SlidingDrawer SlidingDrawer => slidingDrawer;

    [SerializeField]
    private FurniturePurchasePopup furniturePurchasePopup = null;

    public FurniturePurchasePopup FurniturePurchasePopup { get { return furniturePurchasePopup; } }

    private bool showAdButtons = false;

    /// <summary>
    /// Set true by HideButtons and false by both ShowButtons overloads; read from outside through
    /// HidingButtons.
    /// </summary>
    private bool hidingButtons = false;
    /// <summary>
    /// Set only by HideButtons(true) and cleared only by the parameterless ShowButtons;
    /// ShowCameraButtons and ShowButtons(bool) skip showing while it is set, unless their override
    /// argument is true.
    /// </summary>
    private bool hidePerminently = false;

    /// <summary>
    /// CheckSelectedTreat shows the cancel treats button only when this is true and a treat is
    /// selected.
    /// </summary>
    private bool enableTreatCancelation = false;

    /// <summary>
    /// When true, ShowShopPanelCurrency, ShowPhotoPanel, ShowStoragePanel, ShowCardsPanel, the two
    /// cat collection methods, ShowCardRevealPanel and ShowStorePanel return without opening
    /// anything; the other Show methods ignore it.
    /// </summary>
    public bool LockTutorialRoomButtons = false;

    // Hidden is when we can't show the buttons because one of the sliding drawers is open etc
    public bool HidingButtons { get { return hidingButtons; } }

    public bool EnableTreatCancelation { get => enableTreatCancelation; set => enableTreatCancelation = value; }

    #endregion

    #region Special Events

    [Header("Special Events")]
    [SerializeField]
    private Transform candyBar = null;
    #endregion

    #region Kitty Adventures
    [Header("Kitty Adventures"), SerializeField]
    private KittyButton kittyAdventuresButton = null;
    #endregion

    #region Public Accessors

    public List<KittyButton> PrimaryHUDButtons => buttons;

    public KittyButton FurnitureCancelButtonButton { get { return furnitureCancelButtonButton; } }
    public KittyButton FurnitureConfirmButtonButton { get { return furnitureConfirmButtonButton; } }

    public KittyButton CameraButton { get { return cameraButton; } }

    public Transform CoinBar { get { return coinBar; } }
    public Transform GemBar { get { return gemBar; } }
    public Transform RibbonBar { get { return ribbonBar; } }

    public KittyButton InventoryButton { get { return inventoryButton; } }
    public KittyButton MiniCardsButton { get { return miniCardsButton; } }

    public bool OverrideTutorialLockOnSkipButtons { get { return overrideTutorialLockOnSkipButtons; } set { overrideTutorialLockOnSkipButtons = value; } }

    public SpecialDealBanner SpecialDealBanner => specialDealBanner;
    public EventDealBanner EventDealBanner => eventDealBanner;

    public KittyButton FurnitureShopButton { get { return furnitureShopButton; } }
    public KittyButton CancelTreatsButton { get { return cancelTreatsButton; } }
    // special events
    public Transform CandyBar => candyBar;

    // Kitty Adventures
    private bool CanShowKittyAdventures => false;

    #endregion

    #region Private

    /// <summary>
    /// Starts at the 0.3 threshold, so the first Update already passes the check and refreshes the
    /// HUD on the first frame instead of waiting 0.3 seconds.
    /// </summary>
    private float uiUpdateDelay = 0.3f;
    #endregion

    #region Monobehaviors

    /// <summary>
    /// The level bar animates from 0 up to the current XP only below max level; at max level it is
    /// not animated here. ShowCameraButtons is passed true, so the buttons are shown even if an
    /// earlier HideButtons(true) is in effect.
    /// </summary>
    private void Start()
    {
        // Level bar starts at zero and counts up to the level if they aren't max level
        if (PlayerLevel.Instance.Level.Value < PlayerLevel.Instance.MaxLevel)
        {
            UpdateLevelBarProgress(0, PlayerLevel.Instance.XP.Value);
        }

        ShowCameraButtons(MasterCamera.Instance.CurrentCamType, true);
        DebugMenu.Instance.SetFunction("CatCollection", "New Cat Collection", new DebugMenu.DebugFunction(ShowInventoryCatCollectionPanel));
        DebugMenu.Instance.SetFunction("CardReveal", "Card Reveal", new DebugMenu.DebugFunction(ShowCardRevealPanel));
        DebugMenu.Instance.SetFunction("LevelUpAllCats", "Level Up All Cats", new DebugMenu.DebugFunction(PlayerKitties.Instance.DebugLevelUpAllCats));
        // Debug shortcuts that add a fixed amount to the observed candy and ribbon values.
        DebugMenu.Instance.SetFunction("Add1000Candy", "Add 1000 Candy", delegate
        {
            Singleton<CandyManager>.Instance.CandyAmount.Value += 1000;
        });
        DebugMenu.Instance.SetFunction("Add10Ribbons", "Add 10 Ribbons", delegate
        {
            Singleton<KittyAdventuresManager>.Instance.RibbonAmount.Value += 10;
        });

        ShowKittyAdventuresUI();
    }

    private void Update()
    {
        // Time.deltaTime follows the time scale, so with a scale of 0 the refresh below stops;
        // after each refresh the counter restarts from 0, giving about one refresh per 0.3 scaled
        // seconds.
        uiUpdateDelay += Time.deltaTime;
        if (uiUpdateDelay < 0.3f)
        {
            return;
        }
        uiUpdateDelay = 0;

        // Kitty Visit times and buttons
        if (LockdownManager.Instance.LockCatVisits)
        {
            randomKittyTime.text = Translation.Get("Panels/Common/Term/Paused");
        }
        else
        {
            randomKittyTime.text = Utils.Date.TimeFormat(KittySpawner.Instance.SpawnTimeSpan());
        }

        // The mini cards button is shown only when the card manager exists, the player has cards
        // and the button is assigned; in every other case an assigned button is hidden.
        if (Singleton<KittyCardManager>.Instance != null && Singleton<KittyCardManager>.Instance.PlayerHasCards && miniCardsButton != null)
        {
            miniCardsButton.gameObject.SetActive(true);
        }
        else if (miniCardsButton != null)
        {
            miniCardsButton.gameObject.SetActive(false);
        }

        ShowMapExplorationCount();
        CheckSelectedTreat();

        // Candy Bar active or not
        ConfigureCandyBar();
    }
    #endregion

    #region Special Events
    /// <summary>
    /// Polled from Update, so the candy bar appears or disappears within about 0.3 seconds of an
    /// event starting or ending; it is shown only when an event exists and has started.
    /// </summary>
    public void ConfigureCandyBar()
    {
        SpecialEvent current = SpecialEventManager.Instance.GetCurrentEvent();
        CandyBar.gameObject.SetActive(current != null && current.IsStarted());
    }
    #endregion

    #region Treats

    private void CheckSelectedTreat()
    {
        bool selectedTreat = PlayerTreats.Instance.SelectedTreat != null;

        cancelTreatsButton.gameObject.SetActive(selectedTreat && EnableTreatCancelation);
    }

    /// <summary>
    /// The selector panels are hidden before TreatsManager cancels, and in room view the kitties
    /// left without treats in the current room then have their treats menus closed.
    /// </summary>
    public void OnCancelTreats()
    {
        // Hide the select cat panel
        Singleton<PanelManager>.Instance.GetPanel<SelectCatPanel>().Hide();
        Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>().Hide();

        // Cancel the current treat changes
        TreatsManager.Instance.OnCancelled();

        // If we are in the room hide the treats menu of the kitties without treats
        if (MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Room)
        {
            foreach (KittyController kitty in TreatsManager.Instance.KittiesWithoutTreats(HouseController.Instance.CurrentRoom))
            {
                kitty.HideTreatsMenu();
            }
        }
    }

    /// <summary>
    /// The popup is reconfigured only when a shop item is passed; ShowFurniturePurchasePopup(false)
    /// hides it and leaves its previous item in place.
    /// </summary>
    public void ShowFurniturePurchasePopup(bool show = true, ShopItem shopItem = null)
    {
        if (shopItem != null)
        {
            furniturePurchasePopup.Configure(shopItem);
        }
        furniturePurchasePopup.gameObject.SetActive(show);
    }
    #endregion

    #region Public Panel functions

    /// <summary>
    /// Shows or hides the whole sliding drawer, so the hurry and watch buttons inside it go with
    /// the timer.
    /// </summary>
    public void ShowKittyVisitTimer(bool show = true)
    {
        slidingDrawer.gameObject.SetActive(show);
    }

    public void ShowOverlay(bool show = true)
    {
        overlay.gameObject.SetActive(show);
    }

    public void ShowSettingsPanel()
    {
        Singleton<PanelManager>.Instance.ShowPanel(typeof(SettingsPanel));
    }

    /// <summary>
    /// Selects the tab on the currency shop panel if one is found, then turns off the shop
    /// notification dot on the HUD panel returned by PanelManager.
    /// </summary>
    public void ShowShopPanelCurrency(int index)
    {
        if (LockTutorialRoomButtons)
        {
            return;
        }

        var shopPanel = Singleton<PanelManager>.Instance.GetPanel<ShopCurrencyPanel>();
        if (shopPanel != null)
        {
            shopPanel.SelectTab(index);
        }

        Singleton<PanelManager>.Instance.GetPanel<HUDPanel>().ToggleShopNotification(false);
    }

    public void ShowToyPanel()
    {
    }

    public void ShowPhotoPanel()
    {
        if (LockTutorialRoomButtons)
        {
            return;
        }

        Singleton<PanelManager>.Instance.ShowPanel(typeof(TakePhotoPanel));
    }

    public void EditFurniture()
    {
        ItemPlacement.Instance.EditAllFurnitureItems(HouseController.Instance.CurrentRoom);
    }

    public void ShowFriendsPanel()
    {
        return;
    }

    public void ShowCatCollectionPanel()
    {
        Singleton<PanelManager>.Instance.ShowPanel(typeof(MyStuffPanel));
    }

    /// <summary>
    /// A pulsing map button, set by MapRegionUnlocked(true), means a new region was unlocked, so
    /// the map opens with the unlocked character. Either path clears the pulse first; if the map
    /// panel is missing the code falls through to the plain ShowPanel call.
    /// </summary>
    public void ShowMapPanel()
    {
        var kittyButton = buttons[(int)Buttons.Map];
        if (kittyButton.Pulsing == true)
        {
            var mapPanel = Singleton<PanelManager>.Instance.GetPanel<MapPanel>();
            if (mapPanel != null)
            {
                MapRegionUnlocked(false);
                mapPanel.ShowWithUnlockedCharacter();
                return;
            }
        }

        MapRegionUnlocked(false);
        Singleton<PanelManager>.Instance.ShowPanel(typeof(MapPanel));
    }

    public void ShowTreatsPanel()
    {
        var inventoryPanel = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();
        inventoryPanel.ShowWithCategory(Constants.InventoryCategory.Treats);
    }

    public void ShowStoragePanel()
    {
        if (LockTutorialRoomButtons) return;

        StorageInfoPanel panel = Singleton<PanelManager>.Instance.GetPanel<StorageInfoPanel>();
        if (panel != null)
        {
            panel.ShowWithType(StorageInfoPanel.StorageType.Hardware);
        }
    }

    /// <summary>
    /// Nothing opens unless both the inventory panel and the card manager exist; players with cards
    /// land on the Cards category, others on the panel's default view.
    /// </summary>
    public void ShowInventoryPanel()
    {
        InventoryPanel inventoryPanel = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();
        if (inventoryPanel != null && Singleton<KittyCardManager>.Instance != null)
        {
            if (Singleton<KittyCardManager>.Instance.PlayerHasCards)
            {
                inventoryPanel.ShowWithCategory(Constants.InventoryCategory.Cards);
            }
            else
            {
                inventoryPanel.Show();
            }
        }
    }

    public void ShowCardCollection()
    {
        InventoryPanel inventoryPanel = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();
        if (inventoryPanel != null)
        {
            inventoryPanel.ShowWithCategory(Constants.InventoryCategory.Cards);
        }
    }

    public void ShowCardsPanel()
    {
        DebugMenu.Instance.Close();

        if (LockTutorialRoomButtons) return;

        Singleton<PanelManager>.Instance.ShowPanel(typeof(KittyCardsPanel));
    }

    public void ShowInventoryCatCollectionPanel()
    {
        DebugMenu.Instance.Close();
        if (LockTutorialRoomButtons) return;

        var collectionPanel = Singleton<PanelManager>.Instance.GetPanel<InventoryCatCollectionPanel>();
        if (collectionPanel != null)
        {
            collectionPanel.ConfigureWithType(InventoryCatCollectionPanel.CollectionType.Collection);
        }
    }

    public void ShowInventoryCatCollectionAssignCardPanel()
    {
        DebugMenu.Instance.Close();
        if (LockTutorialRoomButtons) return;

        var collectionPanel = Singleton<PanelManager>.Instance.GetPanel<InventoryCatCollectionPanel>();
        if (collectionPanel != null)
        {
            collectionPanel.ConfigureWithType(InventoryCatCollectionPanel.CollectionType.AssignCard);
        }
    }

    public void ShowCardRevealPanel()
    {
        DebugMenu.Instance.Close();
        if (LockTutorialRoomButtons) return;

        var cardRevealPanel = Singleton<PanelManager>.Instance.GetPanel<CardRevealPanel>();
        if (cardRevealPanel != null)
        {
            cardRevealPanel.ShowWithChestType(KittyChestsManager.KittyChestType.Large);
        }
    }

    public void ShowStorePanel()
    {
        DebugMenu.Instance.Close();
        if (LockTutorialRoomButtons) return;

        Singleton<PanelManager>.Instance.ShowPanel(typeof(StorePanel));
    }

    /// <summary>
    /// Does nothing while furniture edit mode is active; otherwise opens the candy store and fires
    /// the Candy story moment trigger.
    /// </summary>
    public void ShowCandyStorePanel()
    {
        if (ItemPlacement.Instance.CurrentEditMode != ItemPlacement.EditModes.None)
        {
            return;
        }

        Singleton<PanelManager>.Instance.ShowPanel(typeof(CandyStorePanel));
        StoryMomentManager.Instance.TriggerMomentOnAnytimeGroup(StoryMomentManager.AnytimeMomentTriggers.Candy);
    }

    /// <summary>
    /// Picks the first entry of AdventureEvents when no event is current, so the list must hold at
    /// least one event before this runs.
    /// </summary>
    public void ShowKittyAdventuresPanel()
    {
        var panel = Singleton<PanelManager>.Instance.GetPanel<KittyAdventuresPanel>();
        if (panel != null)
        {
            if (Singleton<KittyAdventuresManager>.Instance.CurrentAdventureEvent == null)
            {
                Singleton<KittyAdventuresManager>.Instance.SetAdventureEvent(Singleton<KittyAdventuresManager>.Instance.AdventureEvents[0]);
            }
            panel.ShowWithAdventureEvent(Singleton<KittyAdventuresManager>.Instance.CurrentAdventureEvent);
        }
    }

    /// <summary>
    /// The cast requires the button to sit on a UI RectTransform; the enum value picks the list
    /// entry, e.g. Buttons.Map reads buttons[2].
    /// </summary>
    public RectTransform GetButtonRect(Buttons button)
    {
        return (RectTransform)buttons[(int)button].transform;
    }

    #endregion

    #region Helper
    /// <summary>
    /// The badge is hidden at zero and its text is rewritten only when cats are exploring, e.g.
    /// three exploring cats show "3".
    /// </summary>
    public void ShowMapExplorationCount()
    {
        var exploringCats = ExplorationManager.Instance.ExploringCats;

        int count = exploringCats.Count;

        notificationMap.gameObject.SetActive(count > 0);

        if (count > 0)
        {
            notificationMapCount.text = string.Format("{0}", count);
        }
    }

    /// <summary>
    /// Sets the "Pulse" bool on the Animator of the sliding drawer's visit image, which must carry
    /// an Animator component.
    /// </summary>
    public void PulseVisitImage(bool pulse)
    {
        slidingDrawer.KittyVisitImage.GetComponent<Animator>().SetBool("Pulse", pulse);
    }

    public void CancelFurniturePressed()
    {
        ItemPlacement.Instance.CancelPurchase();
    }

    /// <summary>
    /// Items are finalised before the camera returns to the room and the popup is cleared, and
    /// ItemPlacement is told the edit is done last.
    /// </summary>
    public void ConfirmFurniturePressed()
    {
        ItemPlacement.Instance.FinaliseItems(true, false, false, false, true);
        MasterCamera.Instance.ReturnToRoom(false);
        furniturePurchasePopup.Clear();
        ItemPlacement.Instance.DonePressed();
    }

    /// <summary>
    /// Shows the map button highlight at unit scale and sets Pulsing, which ShowMapPanel reads to
    /// decide whether to open with the unlocked character.
    /// </summary>
    public void MapRegionUnlocked(bool show = true)
    {
        var kittyButton = buttons[(int)Buttons.Map];
        kittyButton.Highlight.gameObject.SetActive(show);
        kittyButton.Highlight.transform.localScale = Vector3.one;
        kittyButton.Pulsing = show;
    }

    public void HighLightShop(bool show = true)
    {
        var kittyButton = buttons[(int)Buttons.Shop];
        kittyButton.Highlight.gameObject.SetActive(show);
        kittyButton.Highlight.transform.localScale = Vector3.one;
        kittyButton.Pulsing = show;
    }

    /// <summary>
    /// Toggles only the highlight; unlike the map and shop versions it leaves the scale and Pulsing
    /// untouched.
    /// </summary>
    public void HighlightMyStuff(bool highlight = true)
    {
        var kittyButton = buttons[(int)Buttons.MyStuff];
        kittyButton.Highlight.gameObject.SetActive(highlight);
    }

    /// <summary>
    /// Makes the Treats button interactable even when the highlight is being turned off.
    /// </summary>
    public void HighlightTreat(bool highlight = true)
    {
        var kittyButton = buttons[(int)Buttons.Treats];
        kittyButton.Highlight.gameObject.SetActive(highlight);
        kittyButton.Interactable = true;
    }

    #endregion

    #region Kitty Adventures

    /// <summary>
    /// The kitty adventures button's active state follows CanShowKittyAdventures, and an error is
    /// logged each time it is false.
    /// </summary>
    private void ShowKittyAdventuresUI()
    {
        if (CanShowKittyAdventures == false)
        {
            Debug.LogError("Hiding Kitty Adventures UI");
        }
        kittyAdventuresButton.gameObject.SetActive(CanShowKittyAdventures);
    }

    /// <summary>
    /// The label shows the player's XP against the points needed for the current level and hides
    /// after 2 seconds. The coroutine starts only while the object is active in the hierarchy;
    /// otherwise the label stays visible until something else hides it.
    /// </summary>
    public void ShowXP()
    {
        XPProgress progress = CalculateXP();

        xpProgress.text = progress.GetProgress();

        // Show XP
        xpProgress.gameObject.SetActive(true);
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ShowXPIE(2.0f));
        }
    }

    /// <summary>
    /// Waits in real time, so the label still hides while the game's time scale is 0.
    /// </summary>
    private IEnumerator ShowXPIE(float time)
    {
        yield return new WaitForSecondsRealtime(time);
        xpProgress.gameObject.SetActive(false);
    }

    private XPProgress CalculateXP()
    {
        var current = 0;
        var total = 0;

        /// Get the total XP, every level is the sum of the back's data, so start at 1 to subtract 0 from it
        for (int i = 1; i < PlayerLevel.Instance.Level.Value; i++)
        {
            var data = PlayerLevel.Instance.DataForLevel(i);
            var levelData = data.Value;
            current += levelData.pointsNeeded;
        }
        // current now holds total

        current = PlayerLevel.Instance.XP.Value;
        // The result pairs the player's XP value with the pointsNeeded of the current level's
        // data, e.g. 1500 XP at a level needing 2000 gives 1500 and 2000.
        total = PlayerLevel.Instance.DataForLevel((int)PlayerLevel.Instance.Level).Value.pointsNeeded;


        return new XPProgress
        {
            currentXP = current,
            totalXP = total
        };
    }
    #endregion

    #region Helper

    /// <summary>
    /// GetProgress uses "n0", which adds group separators with no decimals in the current culture,
    /// e.g. "1,500 / 2,000" under an English culture.
    /// </summary>
    private struct XPProgress
    {
        public int currentXP;
        public int totalXP;

        public string GetProgress()
        {
            return string.Format("{0} / {1}", currentXP.ToString("n0"), totalXP.ToString("n0"));
        }
    }

    #endregion

    #region Buttons

    /// <summary>
    /// Shows the buttons unless hidePerminently is set and overrideHidePerminently is false; the
    /// call resolves to the parameterless ShowButtons, which clears the permanent flag.
    /// </summary>
    public void ShowCameraButtons(CameraNode.CameraNodeTypes type, bool overrideHidePerminently = true)
    {
        if (!hidePerminently || overrideHidePerminently)
        {
            ShowButtons();
        }
    }

    private void ShowPrimaryButtons(bool show = true)
    {
        foreach (var button in buttons)
        {
            button.gameObject.SetActive(show);
        }
    }

    public void ShowInventoryButton(bool show = true)
    {
        inventoryButton.gameObject.SetActive(show);
    }

    public void SetCameraButtonInteractive(bool interactive)
    {
        cameraButton.Interactable = interactive;
    }

    public void ShowCameraButton(bool show = true)
    {
        cameraButton.gameObject.SetActive(show);
    }

    public void ShowFurnitureButtons(bool show = true)
    {
        furnitureCancelButtonButton.gameObject.SetActive(show);
        furnitureConfirmButtonButton.gameObject.SetActive(show);
    }

    /// <summary>
    /// Acts on the hurry and watch buttons held by the sliding drawer.
    /// </summary>
    private void ShowAdButtons(bool show = true)
    {
        slidingDrawer.HurryButton.gameObject.SetActive(show);
        slidingDrawer.WatchButton.gameObject.SetActive(show);
    }

    public void PulseHurryButton(bool pulse)
    {
        hurryButton.Pulsing = pulse;
    }

    /// <summary>
    /// Clears both hide flags and shows the primary, inventory and camera buttons and the special
    /// deal, while the furniture confirm and cancel buttons stay hidden. The ad buttons are left as
    /// they are, and the layout coroutine runs only when the object is active.
    /// </summary>
    public void ShowButtons()
    {
        hidePerminently = false;
        hidingButtons = false;
        ShowPrimaryButtons();
        ShowFurnitureButtons(false);
        ShowInventoryButton();
        ShowCameraButton();

        // special deal
        specialDealContainer.SetActive(true);

        if (gameObject.activeSelf)
        {
            StartCoroutine(ShowButtonsIE());
        }
    }

    /// <summary>
    /// Re-enabling the layout group after the frame makes it lay out the newly activated buttons
    /// again.
    /// </summary>
    private IEnumerator ShowButtonsIE()
    {
        // Force the buttons to animate in from the gray/down position
        mainButtonPanel.GetComponent<HorizontalLayoutGroup>().enabled = false;

        // Rebuild the panel end of frame
        yield return new WaitForEndOfFrame();

        mainButtonPanel.GetComponent<HorizontalLayoutGroup>().enabled = true;
    }

    /// <summary>
    /// Goes through ShowCameraButtons, and so the parameterless ShowButtons, then also turns on the
    /// ad buttons, which the parameterless overload leaves alone.
    /// </summary>
    public void ShowButtons(bool overrideHidePerminently = true)
    {
        if (!hidePerminently || overrideHidePerminently)
        {
            ShowCameraButtons(MasterCamera.Instance.CurrentCamType);
            hidingButtons = false;
            ShowAdButtons();
        }
    }

    /// <summary>
    /// Hides the primary, furniture, inventory, camera and ad buttons and the special deal.
    /// HideButtons(false) does not clear a permanent hide set earlier; only the parameterless
    /// ShowButtons does.
    /// </summary>
    public void HideButtons(bool perminent = false)
    {
        if (perminent)
        {
            hidePerminently = true;
        }
        hidingButtons = true;
        ShowPrimaryButtons(false);
        ShowFurnitureButtons(false);
        ShowInventoryButton(false);
        ShowCameraButton(false);
        ShowAdButtons(false);

        // special deal
        specialDealContainer.SetActive(false);
    }

    public void SetCurrencyButtonsEnabled(bool enabled)
    {
        addCoinButton.Interactable = enabled;
        addGemButton.Interactable = enabled;
    }

    /// <summary>
    /// Builds a new list on each call holding all four Buttons values, for use with LockButtons and
    /// UnlockButtons.
    /// </summary>
    public List<Buttons> AllButtons()
    {
        List<Buttons> types = new List<Buttons>();

        types.Add(Buttons.Treats);
        types.Add(Buttons.Map);
        types.Add(Buttons.MyStuff);
        types.Add(Buttons.Shop);

        return types;
    }

    /// <summary>
    /// The inventory button is switched along with the listed buttons, so even an empty list
    /// changes its interactable state.
    /// </summary>
    private void ToggleButtons(List<Buttons> types, bool unlock = true)
    {
        foreach (var type in types)
        {
            buttons[(int)type].Interactable = unlock;
        }
        inventoryButton.Interactable = unlock;
    }

    public void LockButtons(List<Buttons> types)
    {
        ToggleButtons(types, false);
    }

    public void UnlockButtons(List<Buttons> types)
    {
        ToggleButtons(types);
    }

    /// <summary>
    /// Toggles the whole furniture and main button containers, apart from the per-button state that
    /// ShowButtons and HideButtons set.
    /// </summary>
    public void ToggleButtonPanels(bool on)
    {
        furnitureButtonPanel.gameObject.SetActive(on);
        mainButtonPanel.gameObject.SetActive(on);
    }

    public void ToggleInventoryButton(bool interactable = true)
    {
        inventoryButton.Interactable = interactable;
    }

    public void FtuToggles(bool interactable = true)
    {
        settingsButton.Interactable = interactable;
    }
	#endregion

	/// <summary>
	/// Hands the values to LevelBar.Animate; Start uses it to count up from 0 to the player's
	/// current XP.
	/// </summary>
	public void UpdateLevelBarProgress(int current, int updated, bool overflow = false)
	{
		levelBar.Animate(current, updated, overflow);
	}

	/// <summary>
	/// Toggles the shop notification dot; ShowShopPanelCurrency turns it off once the currency shop
	/// is opened.
	/// </summary>
	public void ToggleShopNotification(bool enable)
	{
		notificationShop.gameObject.SetActive(enable);
	}
}
