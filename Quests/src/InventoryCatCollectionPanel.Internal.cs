/*
 * Drives the cat collection panel in two modes: browsing cats, where a cat can be placed, moved or
 * bought, and assigning a kitty card, where a card panel shows the selected card and the player
 * can cycle through owned cards. ConfigureWithType sets the mode and card and then shows the
 * panel, and FillItems rebuilds the trait row and level-progress widget for a given cat. Placing a
 * cat goes through the room selector, whose confirm delegate spends coins, places the cat and
 * hides the panel, or refunds the coins if the chosen room is full. Showing and hiding start and
 * stop the cat image check on the current category container.
 */
using TorvaRa;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Logging = TorvaRa.MKLog;

public partial class InventoryCatCollectionPanel : InventoryShopBasePanel
{
    [Header("Cat Collection Panel")]
    [SerializeField] private TextMeshProUGUI homeCount;
    [SerializeField] private TextMeshProUGUI collectionCount;
    [SerializeField] private TextMeshProUGUI findableCount;
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private TextMeshProUGUI emptyMessage;

    /// <summary>
    /// The cat currently shown, set by FillItems. OnAssign, OnAssignAll and PurchaseKitty return
    /// early while it is null.
    /// </summary>
    private CustomKittyAttributes kitty;

    private int currIndex;

    /// <summary>
    /// Profile cells made by FillItems. The list is created lazily by whichever of OnShow or
    /// FillItems runs first, and ClearItems empties it.
    /// </summary>
    private List<ProfileCell> profileCells;

    [SerializeField] private LevelProgress levelProgress;

    [Header("Assign Card Panel")]
    [SerializeField] private Transform cardPanel;
    [SerializeField] private Transform assignPanel;
    [SerializeField] private KittyButton assignButton;
    [SerializeField] private KittyButton assignAllButton;
    [SerializeField] private ProfileCell profilePrefab;
    [SerializeField] private Transform profileScrollParent;
    [SerializeField] private Image profileSeparator;
    [SerializeField] private TextMeshProUGUI catName;

    private InventoryShopPanelSubCategoryButton selectedButton;

    [SerializeField] private KittyCardCell kittyCardCell;

    public ParticleSystem Particles { get { return particles; } }
    public TextMeshProUGUI EmptyMessage { get { return emptyMessage; } }
    public CustomKittyAttributes SelectedKitty { get { return kitty; } }
    public CollectionType Type { get; private set; }     // 拾取猫、分配猫卡
    public bool FtuMode { get; set; }
    public LevelProgress LevelProgress { get { return levelProgress; } }
    public KittyButton AssignAllButton { get { return assignAllButton; } }

    #region Assign Card
    /// <summary>
    /// The assign button is enabled only when a card is chosen, a cat is chosen and that cat can
    /// still level up.
    /// </summary>
    public void RefreshInteractable(KittyCard? card, CustomKittyAttributes kitty)
    {
        assignButton.Interactable = card != null && kitty != null && kitty.CanLevelUp();
    }

    /// <summary>
    /// Setting the card redraws the card panel at once through UpdateCard, so assigning null shows
    /// a blank card.
    /// </summary>
    public KittyCard? SelectedKittyCard
    {
        get
        {
            return kittyCard;
        }
        set
        {
            kittyCard = value;
            UpdateCard(kittyCard);
        }
    }

    private KittyCard? kittyCard = null;
    /// <summary>
    /// Owned cards as last fetched by OnAssignCard. ToggleCard indexes into this list, so
    /// OnAssignCard must fill it first.
    /// </summary>
    private List<KittyCard> filteredCards = null;

    public bool AssigningAll
    {
        set
        {
            assigningAll = value;
        }
        get
        {
            return assigningAll;
        }
    }

    private bool assigningAll = false;

    /// <summary>
    /// Rebuilt on every read by calling GetCatTraits with a list that holds only Gender.
    /// </summary>
    private List<PlayerKitties.CatTraits> KittyCardTraits
    {
        get
        {
            return PlayerKitties.Instance.GetCatTraits(new List<PlayerKitties.CatTraits> { PlayerKitties.CatTraits.Gender });
        }
    }

    protected override void OnShow()
    {
        base.OnShow();

        // The list may not exist yet, and ClearItems below only clears it when it does.
        if (profileCells == null)
        {
            profileCells = new List<ProfileCell>();
        }

        // Profile cells left from a previous cat are destroyed before anything new is shown.
        ClearItems();
        PanelPreviewCell.MainButton.gameObject.SetActive(false);
        if(Type == CollectionType.AssignCard)
        {
            UpdateCard(SelectedKittyCard);
        }

        if (StoryMomentManager.Instance.HasCompletedMysteryIsland)
        {
            SetCloseToNormal();
        }

        // Only the cat collection container has the image check. Hide stops it again, so these two
        // calls pair up.
        if(currentInventoryCategoryContainer != null && currentInventoryCategoryContainer is InventoryPanelCatCollectionContainer)
        {
            ((InventoryPanelCatCollectionContainer)currentInventoryCategoryContainer).StartCatImageCheck();
        }
    }

    private void OnEnable()
    {
        // Unity calls this each time the object becomes active; in assign mode it redraws the card
        // panel from SelectedKittyCard.
        if (Type == CollectionType.AssignCard)
        {
            UpdateCard(SelectedKittyCard);
        }
    }

    #endregion

    public void ConfigureWithType(CollectionType type = CollectionType.Collection, KittyCard? kittyCard = null, KittyController.Rarity? rarity = null)
    {
        // Type is set before Show, so anything run while showing sees the new mode. The card is
        // stored only in assign mode; in other modes any earlier card stays in place.
        Type = type;
        if (Type == CollectionType.AssignCard)
        {
            SelectedKittyCard = kittyCard;
        }

        Show();

        if (rarity != null)
        {
            // The coroutine runs on the HouseController rather than on this panel. It waits until
            // the end of the frame and then presses the sub-category button for this rarity.
            HouseController.Instance.StartCoroutine(ShowSubCategoryButtonWithRarity((KittyController.Rarity)rarity));
        }
    }

    public void ConfigureForFtu()
    {
        FtuMode = true;
    }

    public void ReturnToNormal()
    {
        FtuMode = false;

        // Leaves FTU mode by re-enabling every sub-category button and then restoring the close
        // control through SetCloseToNormal.
        foreach (InventoryShopPanelSubCategoryButton button in subCategoryButtons)
        {
            button.Interactable = true;
        }

        SetCloseToNormal();
    }

    public IEnumerator ShowSubCategoryButtonWithRarity(KittyController.Rarity rarity)
    {
        yield return new WaitForEndOfFrame();

        // After the end-of-frame wait, every button whose Rarity matches is pressed, in list
        // order.
        foreach (InventoryShopPanelSubCategoryButton subCategoryButton in subCategoryButtons)
        {
            if (subCategoryButton.Rarity == rarity)
            {
                subCategoryButton.ButtonPressed();
            }
        }
    }

    public void FtuLockdown()
    {
        LockClose();
    }

    public override void Hide()
    {
        // Stops the image check started in OnShow before the base hide runs.
        if (currentInventoryCategoryContainer != null && currentInventoryCategoryContainer is InventoryPanelCatCollectionContainer)
        {
            ((InventoryPanelCatCollectionContainer)currentInventoryCategoryContainer).CleanupCatImageCheck();
        }

        base.Hide();
    }

    protected override void OnHide()
    {
        // Closes the card panel and asks the InventoryPanel to refresh before the base hide runs.
        cardPanel.gameObject.SetActive(false);
        Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().Refresh();
        base.OnHide();
    }

    #region Assign Card Panel
    public override void OnBackPressed()
    {
        Hide();
    }

    public void ShowCardPanel(bool show = true)
    {
        cardPanel.gameObject.SetActive(show);
    }

    public void OnAssignCard()
    {
        int index = 0;

        if (Type != CollectionType.AssignCard)
        {
            return;
        }

        // Cards are fetched unsorted and filtered by KittyCard.Owned each time, so the cycle
        // follows the current owned list.
        filteredCards = Singleton<KittyCardManager>.Instance.GetCardList(KittyCardManager.KittyCardSort.None, KittyCard.Owned);

        // Finds the selected card by name and moves to the next one. For example, with three owned
        // cards and the third selected, index 2 wraps to the first.
        foreach(KittyCard card in filteredCards)
        {
            // With no card selected, or if the selected card is no longer in the list, nothing
            // changes but the sound still plays.
            if(kittyCard != null && kittyCard.Value.name == card.name)
            {
                ToggleCard(index);
                break;
            }
            index++;
        }

        PlayToggle();
    }

    private void PlayToggle()
    {
        // Random.Range with integer arguments excludes the upper bound, so rnd is 0, 1 or 2, and
        // any of the three slide sounds can play.
        int rnd = Random.Range(0, 3);

        switch (rnd)
        {
            case 0:
                MKAudioManager.Play("CardSlide1", "Sounds", false, 0.1f);
                break;
            case 1:
                MKAudioManager.Play("CardSlide2", "Sounds", false, 0.1f);
                break;
            case 2:
                MKAudioManager.Play("CardSlide3", "Sounds", false, 0.1f);
                break;
        }
    }

    private void ToggleCard(int index)
    {
        // Advances to the card after index and wraps from the last card to the first. A list of
        // one card selects that same card again.
        if (index == filteredCards.Count - 1)
        {
            SelectedKittyCard = filteredCards[0];
            return;
        }
        SelectedKittyCard = filteredCards[index + 1];
    }

    public void OnAssign()
    {
        if (kitty == null)
        {
            return;
        }

        // The assign-all button is hidden before the card panel's Animate trigger fires for a
        // single assignment.
        assignAllButton.gameObject.SetActive(false);
        cardPanel.GetComponent<Animator>().SetTrigger("Animate");
    }

    public void OnAssignAll()
    {
        if (kitty == null)
        {
            return;
        }

        // Sets the flag that AssigningAll exposes and then fires the same Animate trigger as
        // OnAssign, leaving the assign-all button visible.
        assigningAll = true;
        cardPanel.GetComponent<Animator>().SetTrigger("Animate");
    }

    public void FillItems(CustomKittyAttributes kitty)
    {
        // The cat is stored before the null check, so passing null also clears the selection.
        this.kitty = kitty;

        ClearItems();
        if (kitty == null)
        {
            return;
        }

        if (profileCells == null)
        {
            profileCells = new List<ProfileCell>();
        }

        // The card's category enum name is matched against trait enum names, and a trait is shown
        // when its name contains the category name.
        string rarityName = SelectedKittyCard != null ? System.Enum.GetName(typeof(KittyCardManager.KittyCardCategory), SelectedKittyCard.Value.category) : null;

        if (Type == InventoryCatCollectionPanel.CollectionType.AssignCard && SelectedKittyCard != null)
        {
            foreach (PlayerKitties.CatTraits trait in KittyCardTraits)
            {
                string correspondingRarityName = System.Enum.GetName(typeof(PlayerKitties.CatTraits), trait);
                if (!string.IsNullOrEmpty(rarityName) && !string.IsNullOrEmpty(correspondingRarityName) && correspondingRarityName.Contains(rarityName))
                {
                    // Only the first matching trait gets a highlighted cell, because the loop
                    // breaks after adding it; the separator is turned on along with it.
                    ProfileCell cell = Instantiate(profilePrefab, profileScrollParent);

                    if (cell == null)
                    {
                        continue;
                    }

                    cell.Configure(Translation.Get("Cats/Trait/{0}/Title", correspondingRarityName), PlayerKitties.Instance.GetBioDetails(kitty, trait));
                    profileCells.Add(cell);
                    cell.HighlightCell();

                    if (profileSeparator != null)
                    {
                        profileSeparator.gameObject.SetActive(true);
                    }

                    break;
                }
            }
        }

        // The widget is visible only for cats the player has, but it is configured either way.
        levelProgress.gameObject.SetActive(PlayerKitties.Instance.ContainsKitty(kitty));
        // Inside the lambda, kitty is this method's parameter, which Configure receives by ref.
        // The level-up path runs only if the cat is found in a room; it then focuses the camera on
        // the cat, closes the inventory, map and this panel, and opens the level-up panel with the
        // cat.
        levelProgress.Configure(ref kitty, new LevelProgress.LevelUpDelegate(() =>
        {
            GameObject freeKitty = HouseController.Instance.FindCatInRooms(kitty.catId);
            if (freeKitty != null)
            {
                MasterCamera.Instance.EnterKittyCam(freeKitty.GetComponentInChildren<KittyController>(), false);

                Singleton<PanelManager>.Instance.HidePanel(typeof(InventoryPanel));
                MapPanel mapPanel = Singleton<PanelManager>.Instance.GetPanel<MapPanel>();
                mapPanel.HideMysteryIsland();
                mapPanel.Hide();
                Hide();
                CatLevelUpPanel panel = Singleton<PanelManager>.Instance.GetPanel<CatLevelUpPanel>();
                panel.ShowWithKitty(kitty);

                StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.MI6_LevelUp, true);
            }
        }));
    }

    private void ClearItems()
    {
        // Every child under the scroll parent is destroyed, not only those tracked in
        // profileCells. Unity's Destroy takes effect at the end of the frame, so the children
        // still exist until then.
        foreach (Transform child in profileScrollParent)
        {
            Destroy(child.gameObject);
        }

        if (profileCells != null)
        {
            profileCells.Clear();
        }

        if (profileSeparator != null)
        {
            profileSeparator.gameObject.SetActive(false);
        }
    }

    private void UpdateCard(KittyCard? kittyCard)
    {
        // The card panel always opens, even for a null card, which then shows a blank card.
        ShowCardPanel();

        RefreshInteractable(kittyCard, SelectedKitty);

        if (kittyCard != null)
        {
            // The callback given to Configure redraws the card cell with the card it receives and
            // refreshes the panel.
            kittyCardCell.Configure((KittyCard)kittyCard, 0, true, delegate(int index, KittyCard card) {
                kittyCardCell.UpdateCardUI(card, true);
                Refresh();
            }, true, -1, FtuMode);
        }
        else
        {
            kittyCardCell.ConfigureBlank();
        }

        Refresh();

        // In FTU mode the close control is locked again after each card redraw.
        if (FtuMode)
        {
            FtuLockdown();
        }
    }

    public void GetCounts(KittyController.Rarity rarity)
    {
        homeCount.text = string.Format("{0}", PlayerKitties.Instance.GetHomeCount(rarity));
        collectionCount.text = string.Format("{0}", PlayerKitties.Instance.GetCollectionCount(rarity));
        findableCount.text = string.Format("{0}", PlayerKitties.Instance.GetFindableCount(rarity));
    }

    public int GetDailyRewardCatIndex(string identifier, int weekCount = 1)
    {
        // Walks the weeks recursively and checks the last reward of each one. For weekCount 1,
        // dayCount is 0 and dailyRewards[6] is compared, returning 7 on a match; otherwise week 2
        // reads from day 7 and returns 14 on a match, and so on.
        int numRewardsPerWeek = 7;
        int dayCount = (weekCount * numRewardsPerWeek) - numRewardsPerWeek;
        // A weekCount of 7 or more ends the recursion with -1, so at most six weeks are searched.
        if(weekCount >= 7)
        {
            return -1;
        }

        DailyReward[] dailyRewards = PlayerDataManager.Instance.DailyRewards.GetRewardsForDay(dayCount);
        if (identifier == dailyRewards[numRewardsPerWeek - 1].identifier)
        {
            return numRewardsPerWeek * weekCount;
        }

        return GetDailyRewardCatIndex(identifier, weekCount: weekCount + 1);
    }

    public LocationItem FindLocationForRareCat(CustomKittyAttributes kitty)
    {
        if (kitty == null)
        {
            return null;
        }

        KittyItem kittyItem = KittyManager.Instance.GetKittyItem(kitty.catId);
        if (kittyItem == null)
        {
            return null;
        }

        // Returns the first location outside the mystery island areas whose cat rewards hold this
        // cat's item. The result is null when the cat, its item or a matching location is missing.
        foreach (LocationItem location in LocationManager.Instance.LocationsWithoutMysteryIslandAreas)
        {
            foreach (CatReward reward in location.LocationKitties)
            {
                if (reward.KittyItem == kittyItem)
                {
                    return location;
                }
            }
        }

        return null;
    }

    #endregion
    private void SelectRoom(CustomKittyAttributes kitty, RoomSelectorPanel.OnConfirmDelegate confirmDelegate)
    {
        RoomSelectorPanel panel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>();
        // If the room selector panel is missing, nothing happens and the confirm delegate is never
        // set.
        if (panel != null)
        {
            panel.Configure();
            panel.ConfigureWithCollection(kitty);
            panel.SetConfirmDelegate(confirmDelegate);
        }
    }

    private IEnumerator SetCamNode(GameObject kittyGO)
    {
        if (kittyGO == null)
        {
            yield break;
        }

        // Waits until the end of the frame before looking up the KittyController on the new cat
        // object and entering kitty cam.
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterKittyCam(kittyGO.GetComponentInChildren<KittyController>(), false);
    }

    public void AddToHouse()
    {
        MasterCamera.Instance.ReturnToPan();

        SelectRoom(kitty,delegate(RoomManager room)
        {
            // The flag is true for a Special cat, which costs nothing, or when the full
            // AddCatToHouseCost was spent for any other rarity. A failed spend leaves the cat
            // unplaced and the panel open.
            bool isSpecial = kitty.rarity != KittyController.Rarity.Special ? PlayerCurrency.Instance.SpendCoins(Utils.Currency.AddCatToHouseCost(), PlayerCurrency.SpendTypes.PlaceCat) : true;
            
            if (isSpecial)
            {
                // Room space is checked only after paying, so a full room leads to a message whose
                // delegate refunds the same amount if coins were spent.
                if (room.HasAvailableRoom)
                {
                    kitty.owned = true;
                    kitty.placed = true;
                    PlayerKitties.Instance.SaveCats();

                    Singleton<KittyQuestManager>.Instance.TriggerFTUProgresS(FtuTriggerQuestFactory.FTUQuestTrigger.MovedCatIntoHouse);

                    // A Common cat is spawned as a new house object, with the name panel
                    // configured and the camera focused on it at frame end. Other rarities add
                    // their item's rig to the room.
                    if (kitty.rarity == KittyController.Rarity.Common)
                    {
                        Singleton<PanelManager>.Instance.GetPanel<NamePanel>().Configure(kitty);
                        GameObject kittyGO = HouseController.Instance.AddKitty(kitty, room);
                        if (kittyGO != null)
                        {
                            MasterCamera.Instance.StartCoroutine(SetCamNode(kittyGO));
                        }
                    }
                    else
                    {
                        KittyItem kittyItem = KittyManager.Instance.GetKittyItem(kitty.catId);
                        if (kittyItem != null)
                        {
                            kittyItem.AddKittyRig(room);
                        }
                    }

                    StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.AddCollectionCatToHouse, false);

                    Hide();
                }
                else
                {
                    MessagePanel messagePanel = MessagePanel.ShowMessage(MessagePanel.MessageType.CatLimitReached);
                    bool paid = kitty.rarity != KittyController.Rarity.Special;
                    messagePanel.SetMessageDelegate(delegate
                    {
                        if (paid)
                        {
                            PlayerCurrency.Instance.AddCoins(Utils.Currency.AddCatToHouseCost(), PlayerCurrency.CurrencyTypes.Soft, "PlaceCatCancelledRefund");
                        }
                    });
                }
            }
        });
    }

    public void CheckPlacement()
    {
        // A cat that is already in a room is only focused by the camera, and the panel closes with
        // no charge.
        GameObject freeKitty = HouseController.Instance.FindCatInRooms(kitty.catId);
        if (freeKitty != null)
        {
            MasterCamera.Instance.EnterKittyCam(freeKitty.GetComponentInChildren<KittyController>(), false);
            Hide();
            return;
        }

        MasterCamera.Instance.ReturnToPan();

        SelectRoom(kitty, delegate (RoomManager room)
        {
            // Same flow as AddToHouse, but for a cat already owned: the cost is half of
            // AddCatToHouseCost with integer division, so a cost of 101 charges 50, and only
            // placed is set.
            bool isSpecial = kitty.rarity != KittyController.Rarity.Special ? PlayerCurrency.Instance.SpendCoins(Utils.Currency.AddCatToHouseCost() / 2, PlayerCurrency.SpendTypes.PlaceCat) : true;

            if (isSpecial)
            {
                if (room.HasAvailableRoom)
                {
                    kitty.placed = true;
                    PlayerKitties.Instance.SaveCats();

                    Singleton<KittyQuestManager>.Instance.TriggerFTUProgresS(FtuTriggerQuestFactory.FTUQuestTrigger.MovedCatIntoHouse);

                    if (kitty.rarity == KittyController.Rarity.Common)
                    {
                        Singleton<PanelManager>.Instance.GetPanel<NamePanel>().Configure(kitty);
                        GameObject kittyGO = HouseController.Instance.AddKitty(kitty, room);
                        if (kittyGO != null)
                        {
                            MasterCamera.Instance.StartCoroutine(SetCamNode(kittyGO));
                        }
                    }
                    else
                    {
                        KittyItem kittyItem = KittyManager.Instance.GetKittyItem(kitty.catId);
                        if (kittyItem != null)
                        {
                            kittyItem.AddKittyRig(room);
                        }
                    }

                    Logging.Log("Added existing cat to house");
                    // Cat age is reported in days and sessions since the cat was created, by
                    // subtracting the values stored on the cat from the current session totals.
                    int playerDaysPlayedWithCat = TorvaRa.MKAnalytics.SessionManager.DaysPlayed - kitty.playerAgeOnCreation;
                    int playerSessionsPlayedWithCat = TorvaRa.MKAnalytics.SessionManager.SessionCount - kitty.playerSessionCountOnCreation;
                    Dictionary<string, object> params_ = new Dictionary<string, object>() {
                        {"cat_age_days", playerDaysPlayedWithCat},
                        {"cat_age_sessions", playerSessionsPlayedWithCat}
                    };
                    TorvaRa.MKAnalytics.ReportKittyEvent("added_cat_to_room", params_);

                    Hide();
                }
                else
                {
                    MessagePanel messagePanel = MessagePanel.ShowMessage(MessagePanel.MessageType.CatLimitReached);
                    bool paid = kitty.rarity != KittyController.Rarity.Special;
                    messagePanel.SetMessageDelegate(delegate ()
                    {
                        if (paid)
                        {
                            PlayerCurrency.Instance.AddCoins(Utils.Currency.AddCatToHouseCost() / 2, PlayerCurrency.CurrencyTypes.Soft, "PlaceCatCancelledRefund");
                        }
                    });
                }
            }
        });
    }

    private void PlayCoinSound(string item)
    {
        // Passed to PurchaseItem as the callback in PurchaseKitty. It plays the coin sound, closes
        // the panel and expires the special deal banner.
        MKAudioManager.Play("buy with coin", Utils.SoundLibraries.Sounds, false, 1f);
        Hide();
        Singleton<PanelManager>.Instance.GetPanel<HUDPanel>().SpecialDealBanner.OfferExpired();
    }

    public void PurchaseKitty(CustomKittyAttributes kitty)
    {
        if (kitty == null)
        {
            return;
        }

        KittyItem kittyItem = KittyManager.Instance.GetKittyItem(kitty.catId);

        if (kittyItem == null)
        {
            return;
        }

        // Only cats with a purchasable item go on, and of those only the three identifiers checked
        // below start a purchase.
        if (!kittyItem.Purchasable)
        {
            return;
        }

        // if its tipple
        if (kitty.catId == PlayerKitties.Instance.TippleIdentifier)
        {
            // if there is a special offer and not claimed...purchase the pack instead.
            if (DataController.Instance.SpecialCatTippleOfferTargetDate > System.DateTime.MinValue && !DataController.Instance.HasShownSpecialCatTippleOffer)
            {
                // An offer counts as live when its target date has been set later than
                // DateTime.MinValue and HasShownSpecialCatTippleOffer is still false. The Kola
                // branch below follows the same rule with its own pack.
                TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.coinsGemsSpecialPack2.friendlyID, PlayCoinSound);
                return;
            }

            TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.catTipple.friendlyID, PlayCoinSound);
            return;
        }

        // if its kola
        if (kitty.catId == PlayerKitties.Instance.KolaIdentifier)
        {
            // if there is a special offer and not claimed...purchase the pack instead.
            if(DataController.Instance.SpecialCatKolaOfferTargetDate > System.DateTime.MinValue && !DataController.Instance.HasShownSpecialCatKolaOffer)
            {
                TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.coinsGemsSpecialPack3.friendlyID, PlayCoinSound);
                return;
            }

            TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.catKola.friendlyID, PlayCoinSound);
            return;
        }

        if (kitty.catId == PlayerKitties.Instance.NosfurratuIdentifier)
        {
            // This cat is sold only through the Halloween pack, and only while SpecialEventManager
            // has a current event; otherwise nothing happens.
            if (SpecialEventManager.Instance.GetCurrentEvent() != null)
            {
                TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.halloweenPack.friendlyID, PlayCoinSound);
                return;
            }
        }
    }
}
