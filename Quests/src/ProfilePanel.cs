/*
 * Shows one cat's profile (name, picture, a cell per trait, an active treat countdown and level
 * progress) with buttons to keep the cat in a house room or in the collection, or to let it go.
 * ConfigureKitty stores the cat's attributes, swaps the picture and sets up the buttons by
 * ownership and rarity, then calls Show. OnShow builds the trait cells, prices placement and runs
 * any one-shot opened callback, and Update refreshes the treat countdown every frame. Keeping a
 * cat sets its owned, placed and isVisiting flags and saves through PlayerKitties. Hiding while
 * the cat is still visiting removes it from the house and the collection. Tutorial methods force
 * or lock single buttons until ReturnToNormal.
 */
using TMPro;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using TorvaRa;

public class ProfilePanel : Panel
{ 
    /// <summary>
    /// Raised with the kept cat's attributes, both after a successful room placement in OnAddToHome
    /// and at the end of OnAddToCollection.
    /// </summary>
    public delegate void AddedToCollectionDelegate(CustomKittyAttributes kitty);
    /// <summary>
    /// Static, so one subscription hears keeps from every ProfilePanel instance.
    /// </summary>
    public static event AddedToCollectionDelegate onCatAddedToCollection = null;
    public delegate void ProfilePanelOpenedDelegate();

    [SerializeField] private TextMeshProUGUI catName;
    [SerializeField] private Image catImage;

    [SerializeField] private ProfileCell profilePrefab;
    [SerializeField] private Transform profileScrollParent;

    [SerializeField] private KittyButton infoButton;
    [SerializeField] private Image profileBadge;
    [SerializeField] private KittyButton addToCollection;
    [SerializeField] private KittyButton addToHome;
    [SerializeField] private TextMeshProUGUI addToHomeText;

    /// <summary>
    /// Created lazily in FillItems and emptied in ClearItems.
    /// </summary>
    private List<ProfileCell> profileCells;
    /// <summary>
    /// The cat on display, set by ConfigureKitty. UpdateTreatDetails, ClosePressed and
    /// OnAddToCollection use it without a null check, so ConfigureKitty has to run before the panel
    /// is shown or closed.
    /// </summary>
    private CustomKittyAttributes attributes;

    [SerializeField] private KittyButton closeButton;

    [Header("Treats")]
    [SerializeField] private Image selectedTreatBackground;
    [SerializeField] private Image selectedTreatImage;
    [SerializeField] private TextMeshProUGUI countdownText;
    [SerializeField] private MultipliersCell selectedTreatMultipliersCell;

    [SerializeField] private LevelProgress levelProgress;

    /// <summary>
    /// One-shot callback: OnShow invokes it once and then clears it, so it fires only on the next
    /// opening.
    /// </summary>
    private ProfilePanelOpenedDelegate openedDelegate;
    private TutorialHand tutorialHand;
    /// <summary>
    /// Set by UnlockCatVisitsOnHide and consumed by OnHide, which reopens cat visits once and
    /// resets the flag.
    /// </summary>
    private bool unlockVisitsOnClose;
    /// <summary>
    /// Recomputed on every OnShow; OnAddToHome spends this same amount and refunds it when the room
    /// turns out to be full.
    /// </summary>
    private int placeCatCost;
    /// <summary>
    /// Set by LockClose and cleared by ReturnToNormal. While it is set, OnShow leaves addToHome's
    /// interactability alone and OnAddToCollection skips opening the collection panel.
    /// </summary>
    private bool locked;

    /// <summary>
    /// Records where the current picture came from, so that SpriteCleanUp frees it the matching
    /// way.
    /// </summary>
    private bool spriteLoadedFromResources;

    /// <summary>
    /// Adds one cell per CatTraits value. The title comes from a translation key built from the
    /// trait name, and the body from PlayerKitties' bio text for this cat. OnHide's ClearItems
    /// removes the cells again.
    /// </summary>
    private void FillItems()
    {
        if (profileCells == null)
            profileCells = new List<ProfileCell>();

        foreach (var type in System.Enum.GetValues(typeof(PlayerKitties.CatTraits)))
        {
            var item = Instantiate(profilePrefab, profileScrollParent);
            if (item != null)
            {
                item.Configure(Translation.Get("Cats/Trait/{0}/Title", ((PlayerKitties.CatTraits)type).ToString()), PlayerKitties.Instance.GetBioDetails(attributes, (PlayerKitties.CatTraits)type));
                profileCells.Add(item);
            }
        }
    }

    private void ClearItems()
    {
        // Destroys every child under the scroll parent, not only the cells tracked in
        // profileCells.
        foreach (Transform item in profileScrollParent)
        {
            Destroy(item.gameObject);
        }

        if (profileCells != null)
            profileCells.Clear();
    }

    public void ConfigureKitty(CustomKittyAttributes attributes, bool showAsModal = false)
    {
        this.attributes = attributes;

        catName.text = attributes.Name;

        // Cleanup must come before GetCatSprite, because GetCatSprite overwrites
        // spriteLoadedFromResources, and cleanup needs the old value to free the previous picture
        // correctly.
        SpriteCleanUp();

        catImage.sprite = GetCatSprite();

        ShowButtonsAndRarityUI(attributes);
        // Runs after ShowButtonsAndRarityUI so that, for any non-common cat, it overrides that
        // method's button visibility.
        RarityCheck(attributes.rarity);

        if (showAsModal)
        {
            // Using childCount as the index moves the panel to the last sibling, so it draws above
            // every other panel.
            transform.SetSiblingIndex(transform.parent.childCount);
        }
        else
        {
            // Targets the slot just before DialoguePanel, so dialogue draws over this panel.
            transform.SetSiblingIndex(PanelManager.Instance.GetPanel<DialoguePanel>().transform.GetSiblingIndex() - 1);
        }
        this.panelShowType = showAsModal ? PanelShowType.Modal : PanelShowType.Normal;

        // This only ever hides the info button. If rarity already hid it, it stays hidden, and in
        // modal mode a visible one is turned off.
        if (infoButton.gameObject.activeInHierarchy)
        {
            infoButton.gameObject.SetActive(!showAsModal);
        }

        Show();
    }

    /// <summary>
    /// Non-common cats load Kitties/&lt;catId&gt; from Resources. Common cats use their thumbnail
    /// and fall back to the transparent sprite when there is none, so the Image never gets null.
    /// </summary>
    private Sprite GetCatSprite()
    {
        Sprite sprite;
        spriteLoadedFromResources = (attributes.rarity != KittyController.Rarity.Common);

        if (spriteLoadedFromResources)
        {
            sprite = SpriteLookup.GetResourceSprite(string.Format("Kitties/{0}", attributes.catId));
        }
        else
        {
            sprite = attributes.GetCatThumbSprite();
            if (sprite == null)
            {
                sprite = SpriteLookup.Instance.TransparentSprite;
            }
        }

        return sprite;
    }

    /// <summary>
    /// A Resources picture is handed back to SpriteLookup. Otherwise the texture of an unpacked
    /// thumbnail is destroyed, unless it is the shared transparent sprite. The Image is then reset
    /// to transparent so it never keeps a sprite whose texture has gone.
    /// </summary>
    private void SpriteCleanUp()
    {
        if (spriteLoadedFromResources)
        {
            SpriteLookup.ReleaseResourceSprite(catImage.sprite);
        }
        else
        {
            if (catImage.sprite != null && catImage.sprite != SpriteLookup.Instance.TransparentSprite && catImage.sprite.texture != null && !catImage.sprite.packed)
            {
                Destroy(catImage.sprite.texture);
            }

            catImage.sprite = SpriteLookup.Instance.TransparentSprite;
        }
    }

    private void ShowButtonsAndRarityUI(CustomKittyAttributes kitty)
    {
        addToCollection.gameObject.SetActive(!kitty.owned);
        addToHome.gameObject.SetActive(!kitty.owned);
        // Hero cats never show the info button.
        infoButton.gameObject.SetActive(kitty.rarity == KittyController.Rarity.Hero ? false : true);

        profileBadge.sprite = kitty.GetRarityBadge();
    }

    private void RarityCheck(KittyController.Rarity rarity)
    {
        // Any rarity other than Common hides the info, collection and home buttons, leaving only
        // the close button.
        if (rarity != KittyController.Rarity.Common)
        {
            TorvaRa.MKLog.Log("DISABLING THE BUTTONS!", "green");
            infoButton.gameObject.SetActive(false);
            addToCollection.gameObject.SetActive(false);
            addToHome.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The NamePanel confirm callback only updates the title label here; the attributes go to the
    /// NamePanel through Configure.
    /// </summary>
    public void OnInfoSelected()
    {
        NamePanel panel = PanelManager.Instance.GetPanel<NamePanel>();
        if (panel != null)
        {
            panel.Configure(attributes);
            panel.SetConfirmDelegate((name) =>
            {
                catName.text = name;
            });
        }
    }

    /// <summary>
    /// Takes the cat out of its room only when it is found in the house and is still visiting, then
    /// saves with placed false. A cat already living in the house is left in place.
    /// </summary>
    private void RemoveFromHome(bool returnToPan = true) {

        if (attributes == null)
            return;

        var catInHouse = HouseController.Instance.FindCatInRooms(attributes.catId);
        if (catInHouse != null)
        {
            KittyController ctrl = catInHouse.GetComponent<KittyController>();

            //IF THE CAT IS A VISITOR, WE REMOVE IT FROM THE HOUSE AND SAVE.
            if (ctrl.Attributes.isVisiting) {

                HouseController.Instance.RemoveCat(ctrl, false);
                
                attributes.placed = false;
                PlayerKitties.Instance.SaveCats();
            }
        }

        if (returnToPan)
            MasterCamera.Instance.ReturnToPan(false);

    }

    /// <summary>
    /// Does not place the cat straight away. It removes any visiting copy, then opens the
    /// RoomSelectorPanel with callbacks for the chosen room and for switching to the collection
    /// path.
    /// </summary>
    public void OnAddToHome()
    {
        KillHand();


        TorvaRa.MKLog.Log("On Add To Home");

        if (attributes == null)
            return;

        RemoveFromHome(true);

        RoomSelectorPanel panel = PanelManager.Instance.GetPanel<RoomSelectorPanel>();
        if (panel != null)
        {
            panel.Configure(false);
            panel.ConfigureWithCollection(attributes);

            panel.SetConfirmDelegate((RoomManager room) => {

                KittySpawner.Instance.LiftVisitingKittyUILocks(attributes);

                // An already-owned cat leaves before any coins are spent.
                if (PlayerKitties.Instance.IsOwned(attributes))
                    return;
                
                // Coins are spent before the room check. If the room has no space, the coins are
                // returned when the player answers the message.
                if (PlayerCurrency.Instance.SpendCoins(placeCatCost, PlayerCurrency.SpendTypes.PlaceCat))
                {
                    // Example: with placeCatCost 500 and a full room, 500 coins are spent, the
                    // cat-limit message appears, and answering it adds the 500 back.
                    if (room.HasAvailableRoom)
                    {
                        MKAnalytics.ReportKittyEvent("cat_keep_accepted", new Dictionary<string, object>() {
                            {"keep_mode", "home"},
                        });

                        // Owned, placed and no longer a visitor; saved before the kitty is spawned
                        // in the room.
                        attributes.owned = true;
                        attributes.placed = true;
                        attributes.isVisiting = false;
                        PlayerKitties.Instance.SaveCats();

                        KittySpawner.Instance.LiftVisitingKittyUILocks(attributes);

                        KittyQuestManager.Instance.TriggerFTUProgresS(FtuTriggerQuestFactory.FTUQuestTrigger.MovedCatIntoHouse);
                        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.AddVisitingCatToHouse);

                        NamePanel np = PanelManager.Instance.GetPanel<NamePanel>();
                        if (np != null)
                        {
                            np.Configure(attributes);
                        }

                        GameObject newKitty = HouseController.Instance.AddKitty(attributes, room);
                        // The coroutine runs on MasterCamera, so it does not depend on this panel,
                        // which Hide closes below.
                        MasterCamera.Instance.StartCoroutine(SetCamNode(newKitty));
                        newKitty.GetComponent<KittyController>().ForceNonSleepingIdle();

                        MeetCatQuestFactory.MeetCatQuest.NewCatMet(attributes);

                        if (onCatAddedToCollection != null)
                        {
                            onCatAddedToCollection.Invoke(attributes);
                        }

                        Hide();
                    }
                    else
                    {
                        TorvaRa.MKLog.Log("No Room!", "red");

                    MessagePanel panel2 = MessagePanel.ShowMessage(MessagePanel.MessageType.CatLimitReached);
                    panel2.SetMessageDelegate(() => {
                        PlayerCurrency.Instance.AddCoins(placeCatCost, PlayerCurrency.CurrencyTypes.Soft, "PlaceCatCancelledRefund");
                    });
                    }
                }
                else
                {
                    TorvaRa.MKLog.Log("cant afford.", "red");
                }
            });

            // Choosing the collection from the room selector takes the same path as the panel's
            // own collection button.
            panel.SetCollectionDelegate(() => {
                OnAddToCollection();
            });
        }
    }

    private IEnumerator SetCamNode(GameObject newKitty)
    {
        // Waiting until the end of the frame lets the new kitty finish being set up before the
        // camera focuses on it.
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterKittyCam(newKitty.GetComponentInChildren<KittyController>(), false);
    }

    public void OnAddToCollection()
    {
        RemoveFromHome(true);

        attributes.owned = false;
        attributes.placed = false;
        // isVisiting must be false before Hide runs; otherwise OnHide would treat the cat as a
        // visitor and remove it from the collection again.
        attributes.isVisiting = false;
        PlayerKitties.Instance.SaveCats();

        KillHand();

        // While locked for a tutorial step, the collection panel is not opened.
        if (!locked)
        {
            InventoryCatCollectionPanel panel = PanelManager.Instance.GetPanel<InventoryCatCollectionPanel>();
            if (panel != null)
            {
                panel.ConfigureWithType(InventoryCatCollectionPanel.CollectionType.Collection);
            }
        }

        MKAnalytics.ReportKittyEvent("cat_keep_accepted", new Dictionary<string, object>() {
            {"keep_mode", "collection"},
        });

        TorvaRa.MKLog.Log("Added cat to collection");
        if (onCatAddedToCollection != null)
        {
            onCatAddedToCollection.Invoke(attributes);
        }

        MeetCatQuestFactory.MeetCatQuest.NewCatMet(attributes);
        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.AddVisitingCatToCollection);

        Hide();
    }

    protected override void OnShow()
    {
        base.OnShow();

        placeCatCost = Utils.Currency.AddCatToHouseCost();
        // The n0 format adds group separators with no decimals, so under an English culture a cost
        // of 1500 shows as the coin icon followed by 1,500.
        addToHomeText.text = string.Format("<sprite name=\"Coin\">{0}", placeCatCost.ToString("n0"));

        FillItems();
        if (!locked)
            addToHome.Interactable = PlayerCurrency.Instance.CanSpendCoins(placeCatCost);

        if (openedDelegate != null)
        {
            openedDelegate();
            openedDelegate = null;
        }

        UpdateTreatDetails(firstOpen: true);

        // The attributes are passed by ref, so LevelProgress works on the panel's own reference.
        levelProgress.Configure(ref attributes);
    }

    void Update () {

        // Runs every frame to keep the treat countdown current.
        UpdateTreatDetails();

    }

    protected override void OnHide()
    {
        ClearItems();

        KillHand();

        if (attributes == null)
            return;

        // false keeps the camera where it is while the panel closes.
        RemoveFromHome(false);

        // A cat still visiting at this point was not kept, so it is taken out of the house if
        // present, removed from the collection and saved.
        if (attributes.isVisiting)
        {
            var catInHouse = HouseController.Instance.FindCatInRooms(attributes.catId);
            if (catInHouse != null)
            {
                KittyController ctrl = catInHouse.GetComponent<KittyController>();

                HouseController.Instance.RemoveCat(ctrl, false);

                // save cat to profile
                attributes.placed = false;
                PlayerKitties.Instance.SaveCats();
            }
            PlayerKitties.Instance.RemoveCatFromCollection(attributes);
            PlayerKitties.Instance.SaveCats();
        }

        KittySpawner.Instance.LiftVisitingKittyUILocks(attributes, false);

        if (unlockVisitsOnClose)
        {
            unlockVisitsOnClose = false;
            LockdownManager.Instance.LockCatVisits = false;
        }

        // Frees the cat picture last, after all the house and save work.
        SpriteCleanUp();

        base.OnHide();
    }

    void UpdateTreatDetails(bool firstOpen = false)
    {
        // A treat counts as active while it is not complete. When there is none, the background is
        // hidden on the first open and nothing else is computed.
        bool hasTreat = !attributes.IsTreatComplete();
        if (firstOpen)
        {
            selectedTreatBackground.gameObject.SetActive(hasTreat);
        }

        if (hasTreat)
        {
            TreatItem treat = TreatsManager.Instance.GetTreatWithName(attributes.treatId);
            if (treat != null)
            {
                // Only the first tier is used for the picture, multipliers and duration.
                TreatTier tier = treat.Tiers[0];
                if (firstOpen)
                {
                    selectedTreatImage.sprite = SpriteLookup.GetResourceSprite("Treats/" + treat.ImageName);
                    selectedTreatMultipliersCell.ConfigureMultipliers(tier.explorationLuckMultiplier, tier.coinMultiplier, tier.xpMultiplier, false, 0);
                }

                System.TimeSpan elapsed = System.DateTime.Now - (System.DateTime)attributes.treatStart;

                // tier.duration is taken in hours. The cast truncates toward zero, so 1.9
                // remaining hours gives 1.
                int hours = (int)(tier.duration - elapsed.TotalHours);
                bool showHours = hours >= 1;
                TorvaRa.MKLog.Log("SHOW HOURS " + showHours + hours, "red");

                // With an hour or more left, the whole hours are taken out of the minute total;
                // under an hour, all remaining minutes are used.
                int minutes = showHours
                    ? (int)(tier.duration * 60 - elapsed.TotalMinutes - hours * 60)
                    : (int)(tier.duration * 60 - elapsed.TotalMinutes);
                // Example: duration 2 and 30 min 15 s elapsed gives hours 1, minutes (int)(120 -
                // 30.25 - 60) = 29, seconds (int)(7200 - 1815 - 3600 - 1740) = 45, shown as
                // 1:29:45.
                int seconds = (int)(tier.duration * 3600 - elapsed.TotalSeconds - hours * 3600 - minutes * 60);

                System.TimeSpan remainingTime = new System.TimeSpan(hours, minutes, seconds);
                countdownText.text = Utils.Date.TimeFormat(remainingTime);

                bool showMinutes = remainingTime.Minutes > 0;
                bool showSeconds = remainingTime.Seconds > 0;

                // These text pieces are used only by the log lines below; the label itself uses
                // TimeFormat.
                string hoursText = string.Format("{0}{1}", hours, Translation.Get("Time/Hour/Abbr."));
                string minutesText = string.Format("{0}{1}{2}", showHours ? ", " : string.Empty, remainingTime.Minutes.ToString(), Translation.Get("Time/Minute/Abbr."));
                string secondsText = string.Format("{0}{1}{2}", (showHours || showMinutes) ? ", " : string.Empty, remainingTime.Seconds.ToString(), Translation.Get("Time/Second/Abbr."));

                TorvaRa.MKLog.Log("Treat active on " + attributes.GeneratedOrUserDefinedName + " " + treat.TreatDisplayName + " " + showHours + " " + showMinutes + " " + showSeconds, "yellow");
                TorvaRa.MKLog.Log("Countdown " + hoursText + minutesText + secondsText + " " + attributes.IsTreatComplete(), "yellow");
                TorvaRa.MKLog.Log("minutes calc " + (tier.duration * 60) + " " + elapsed.TotalMinutes + " " + hours + " " + (hours * 60), "yellow");
                TorvaRa.MKLog.Log("seconds calc " + (tier.duration * 60) + " " + elapsed.TotalSeconds + " " + minutes + " " + (minutes * 60), "yellow");
            }
        }
    }
    /// <summary>
    /// Disables close and both keep buttons and sets locked. OnBackPressed checks the close button,
    /// so Back does nothing while it is locked.
    /// </summary>
    public void LockClose()
    {
        locked = true;
        closeButton.Interactable = false;
        addToCollection.Interactable = false;
        addToHome.Interactable = false;
    }

    public override void OnBackPressed()
    {
        // Back behaves like Close only when the close button is enabled.
        if(closeButton.Interactable)
        {
            ClosePressed();
        }
    }

    public void LockKittyInfo(bool unlock)
    {
        // true enables the info button and false disables it.
        infoButton.Interactable = unlock;
    }

    /// <summary>
    /// Tutorial step: only the collection button stays usable, with a pulsing effect and a looping
    /// tap hand (loop delay 1.5). The locked field is not set.
    /// </summary>
    public void ForceAddToCollection()
    {
        addToCollection.Interactable = true;

        KillHand();
        tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)addToCollection.transform);
        tutorialHand.LoopDelay = 1.5f;

        addToCollection.Pulsing = true;
        closeButton.Interactable = false;
        addToHome.Interactable = false;
    }

    /// <summary>
    /// Same as ForceAddToCollection, but for the home button.
    /// </summary>
    public void ForceAddToHouse()
    {
        addToHome.Interactable = true;
        
        KillHand();
        tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)addToHome.transform);
        tutorialHand.LoopDelay = 1.5f;

        addToHome.Pulsing = true;
        closeButton.Interactable = false;
        addToCollection.Interactable = false;
    }

    /// <summary>
    /// Clears the lock, enables the close and both keep buttons, and stops pulsing. The tap hand is
    /// removed only by KillHand, which runs on keep and on hide.
    /// </summary>
    public void ReturnToNormal()
    {
        locked = false;
        closeButton.Interactable = true;
        addToCollection.Interactable = true;
        addToHome.Interactable = true;
        addToCollection.Interactable = true;
        addToHome.Pulsing = false;
        addToCollection.Pulsing = false;
    }

    public void SetOpenDelegate(ProfilePanelOpenedDelegate openedDelegate)
    {
        this.openedDelegate = openedDelegate;
    }

    public void ClosePressed()
    {
        // Reports the declined keep only for cats the player does not own.
        if (!attributes.owned)
        {
            TorvaRa.MKLog.Log("Lost cat for good");
            TorvaRa.MKAnalytics.ReportKittyEvent("cat_keep_declined",null);
        }

        Hide();
    }

    /// <summary>
    /// Does nothing when there is no hand, and clears the field so repeat calls stay harmless.
    /// </summary>
    private void KillHand()
    {
        if (tutorialHand)
        {
            PawManager.Instance.CleanupHand(tutorialHand);
            tutorialHand = null;
        }
    }

    /// <summary>
    /// Takes effect on the next OnHide, which sets LockCatVisits to false once.
    /// </summary>
    public void UnlockCatVisitsOnHide()
    {
        unlockVisitsOnClose = true;
    }
}
