/*
 * Fills a quest detail popup from one KittyQuest and routes its button presses to the game's
 * panels and cameras. Configure is called first: it stores the quest, rebuilds the reward cells,
 * turns up to two of the quest's conditional strings into find buttons, and sets the skip button
 * and story-chain header. SetProgress reads that stored quest and the find targets to draw
 * progress and to label and enable the action button. The find targets (shopItem, cat, location,
 * hardware) are shared fields that the click handlers read later. OnDisable frees find-button
 * sprites according to per-slot flags, and a static FTU hand request is used up by the next
 * Configure.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TorvaRa;
using System.Collections.Generic;
using System.Linq;
using static Reward;
using DG.Tweening;
using System;

// Displays the details of a specified quest, providing information
// about what is necessary to complete it, along with buttons to find a cat or furniture or go to the store.
public class QuestDetailsPopup : MonoBehaviour
{
    [Header("Prefabs")]
    [SerializeField]
    QuestRewardCell questReward;

    [Header("References")]
    [SerializeField]
    TextMeshProUGUI questTitleBack;

    [SerializeField]
    TextMeshProUGUI questTitle;

    [SerializeField]
    TextMeshProUGUI questDescription;

    [SerializeField]
    Slider progressSlider;

    [SerializeField]
    TextMeshProUGUI progressBack;

    [SerializeField]
    TextMeshProUGUI progress;

    [SerializeField]
    Image tick;

    [SerializeField]
    Transform rewardCollection;

    [SerializeField]
    KittyButton skipButton;

    [SerializeField]
    TextMeshProUGUI skipAmount;

    [SerializeField]
    KittyButton actionButton;

    [SerializeField]
    TextMeshProUGUI actionText;

    [SerializeField]
    FindButton[] findButtons;

    [SerializeField]
    KittyButton infoButton;

    [SerializeField]
    GameObject storyChainProgressGroup;

    [SerializeField]
    TextMeshProUGUI storyChainProgress;

    [SerializeField]
    GameObject newBadge;

    /// <summary>
    /// Created by ShowFTUHandNow and handed back to PawManager, then nulled, in OnDisable.
    /// </summary>
    TutorialHand        tutorialHand;               // If enabled, did we create a hand and display it?
    /// <summary>
    /// Created on first use in PopulateRewards and emptied on every repopulation, so it holds only
    /// the current quest's cells.
    /// </summary>
    List<QuestRewardCell>
                        rewards;                    // Pool of cells that can be used to fill in rewards.
    ShopItem            shopItem;                   // If not null, the shop item to find.
    CustomKittyAttributes
                        cat;                        // If not null, the cat to find.
    LocationItem        location;                   // If not null, the location to go to.
    /// <summary>
    /// Set when a conditional string matches a hardware ID; OnFindFurniture then opens the storage
    /// panel.
    /// </summary>
    MaterialItem        hardware;
    Camera              uiCamera;                   // Camera being used to render UI
    /// <summary>
    /// True for a Character quest while a story chain is active; it switches the title and lets
    /// OnTitlePressed open the story overview.
    /// </summary>
    bool                storyMode;

    /// <summary>
    /// Indexed by find-button slot and rebuilt all-false in Configure; only a slot showing a Common
    /// cat's thumbnail is set true.
    /// </summary>
    bool[]              canDestroyTexture;          // Set to true if we can safely destroy find button texture on disable.

    public enum FTUHandTarget { None, Claim, Info }
    /// <summary>
    /// Static, so a request made through ShowFTUHandOnNext applies to whichever instance configures
    /// next.
    /// </summary>
    static FTUHandTarget        showFTUHand;        // Where should we display a FTU hand if enabled later?

    public KittyButton ActionButton
    {
        get { return actionButton; }
    }

    public KittyButton InfoButton
    {
        get { return infoButton; }
    }

    public KittyQuest Quest { get; private set; }

    /// <summary>
    /// Pairs a button with the image that shows the find target's sprite.
    /// </summary>
    [Serializable]
    private struct FindButton
    {
        public KittyButton button;
        public Image image;
    }

    /// <summary>
    /// Gets the kitty.
    /// </summary>
    /// <returns>The kitty with <paramref name="id"/> or null if not found</returns>
    /// <param name="id">The kitty to find</param>
    CustomKittyAttributes GetKitty(string id)
    {
        // With duplicate IDs the first match in the collection is returned.
        return PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == id);
    }

    /// <summary>
    /// Finds a location.
    /// </summary>
    /// <returns>The location with <paramref name="id"/> or null if not found.</returns>
    /// <param name="id">The location to find</param>
    LocationItem GetLocation(string id)
    {
        return LocationManager.Instance.GetLocationWithName(id);
    }

    /// <summary>
    /// Gets a shop.
    /// </summary>
    /// <returns>The shop with <paramref name="id"/> or null if not found.</returns>
    /// <param name="id">The shop id to find</param>
    ShopItem GetShop(string id)
    {
        return (ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == id));
    }
    
    /// <summary>
    /// Returns null when no hardware has the ID, which lets ConfigureFindButton try the next
    /// lookup.
    /// </summary>
    MaterialItem GetHardware( string id )
    {
        return HardwareManager.Instance.AllHardware.FirstOrDefault(x => x.ID == id);
    }

    /// <summary>
    /// Configures the details based on a kitty quest.
    /// </summary>
    public void Configure(KittyQuest quest)
    {
        // Set first because PopulateRewards reads Quest.Tier.
        Quest = quest;

        // The new badge stays visible until the quest is marked seen.
        newBadge.SetActive(!quest.Seen);
        
        infoButton.gameObject.SetActive(quest.Seen);

        // Quest details which don't change
        if (quest.QuestClass == KittyQuest.QuestClasses.FTU)
        {
            var text = questTitleBack;
            questTitle.text = text.text = Translation.Get("Panels/QuestPopupPanel/Title");
        }
        else
        {
            var text = questTitleBack;
            // The quest class enum name fills the translated template, so a Daily quest formats
            // with "Daily".
            questTitle.text = text.text = string.Format(Translation.Get("Panels/QuestPopupPanel/QuestDetailsPopUp/Title"), quest.QuestClass.ToString());
        }

        questDescription.text = quest.RequirementString;

        // Populate the rewards
        PopulateRewards();
        
        // One flag per find button, all false, so sprites from this quest are judged only by this
        // quest's cats.
        canDestroyTexture = new bool[findButtons.Length];

        // Cleared so that targets from a previously shown quest do not reach the click handlers,
        // because ConfigureFindButton sets only the field it matches.
        shopItem = null;
        cat = null;
        location = null;
        hardware = null;

        // Disable all buttons, then re-enable one at a time if we have cats or furniture to display.
        foreach (var b in findButtons)
            b.button.gameObject.SetActive(false);

        var items = quest.GetConditionalStrings();

        if (items != null && items.Length > 0)
        {
            // At most two find buttons are filled, so three strings configure slots 0 and 1 with
            // items 0 and 1. findButtons must hold at least that many entries.
            var buttonCount = Mathf.Min(2, items.Length);

            for (int i = 0; i < buttonCount; i++)
            {
                // Listeners are removed before ConfigureFindButton adds one, so reusing the popup
                // does not stack handlers from earlier quests.
                findButtons[i].button.OnClickHandler.RemoveAllListeners();
                ConfigureFindButton(findButtons[i], items[i], i);
            }
        }

        // Show/hide info button based on whether we have info.
        infoButton.gameObject.SetActive(quest != null && !string.IsNullOrEmpty(quest.QuestName));

        // Uses up a hand request made before the popup was configured.
        if (showFTUHand != FTUHandTarget.None)
            ShowFTUHandNow();

        // The controller null check comes before StoryChainActive, so a missing controller gives
        // false instead of a dereference.
        storyMode = quest.QuestClass == KittyQuest.QuestClasses.Character && (Singleton<StoryChainController>.Instance != null && Singleton<StoryChainController>.Instance.StoryChainActive);

        if (storyMode)
        {
            storyChainProgressGroup.gameObject.SetActive(true);
            // The stage is shown 1-based, so CurrentStage 0 of 5 displays "1 / 5". The chain's
            // display name replaces the title set above.
            storyChainProgress.text = string.Format("{0} / {1}", Singleton<StoryChainController>.Instance.CurrentStage + 1, Singleton<StoryChainController>.Instance.TotalStages);
            var text = questTitleBack;
            questTitle.text = text.text = Singleton<StoryChainController>.Instance.ActiveChainDisplayName;
        }
        else
            storyChainProgressGroup.gameObject.SetActive(false);

        skipAmount.text = string.Format("{0}", quest.Tier.SkipCost.amount);

        skipButton.Interactable = true;

        // When complete, skip shows only for non-Daily, non-FTU quests marked SkipOnClaim. When
        // incomplete, it shows for any non-Daily, non-FTU quest. A cost type of None hides it in
        // either case, so an incomplete Character quest with no cost stays hidden.
        bool shouldShowSkip = false;
        if (quest.IsComplete)
            shouldShowSkip = quest.QuestClass != KittyQuest.QuestClasses.Daily && quest.QuestClass != KittyQuest.QuestClasses.FTU && Quest.CanSkipOnClaim == KittyQuest.KittyQuestSkippable.Skippable.SkipOnClaim;
        else
            shouldShowSkip = (quest.QuestClass != KittyQuest.QuestClasses.Daily && quest.QuestClass != KittyQuest.QuestClasses.FTU);

        if (quest.Tier.SkipCost.type == Reward.CurrencyTypes.None) // if no cost of skipping, then dont show the button
            shouldShowSkip = false;
        skipButton.gameObject.SetActive(shouldShowSkip);


        // Passing true also collects inactive children, so hidden elements get the right type
        // before they are shown.
        var types = GetComponentsInChildren<QuestTypeSensitive>(true);

        foreach (var obj in types)
            obj.SetType(storyMode ? QuestTypeSensitive.Type.Story : QuestTypeSensitive.Type.Normal);
    }

    // If an FTU hand was requested before we show the Details, then show it now.
    public void ShowFTUHandNow()
    {
        // Plays a looping tap hand (1.5 s delay) on the action or info button. It then resets the
        // request to None, so each request shows once; with None it only resets.
        if (showFTUHand == FTUHandTarget.Claim)
        {
            tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)actionButton.transform);
            tutorialHand.LoopDelay = 1.5f;
        }
        else if ( showFTUHand == FTUHandTarget.Info )
        {
            tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)infoButton.transform);
            tutorialHand.LoopDelay = 1.5f;
        }
        showFTUHand = FTUHandTarget.None;
    }

    // Get write-access to an existing cat's thumbnail sprite
    Sprite GetFindCatSprite(int index, CustomKittyAttributes kitty)
    {
        // A Common cat's own thumbnail is marked destroyable. Other rarities load a resource
        // sprite by path, for example catId "abc" gives "Kitties/Thumbs/abc-thumb", and OnDisable
        // releases it through SpriteLookup instead.
        canDestroyTexture[index] = kitty.rarity == KittyController.Rarity.Common;

        if (kitty.rarity == KittyController.Rarity.Common)
            return kitty.GetCatThumbSprite();

        // Not safe to destroy the texture of a ResourceSprite
        return SpriteLookup.GetResourceSprite("Kitties/Thumbs/" + kitty.catId + "-thumb");
    }
        
    // Configure a find button based on a find item.
    void ConfigureFindButton(FindButton findButton, string item, int index)
    {
        // The ID is tried as shop item, cat, location, then hardware, and the first match wins.
        // Null, empty or unmatched strings leave the button hidden. FindButton is a struct copy,
        // but its fields are references, so the real button and image are changed. If two strings
        // match the same kind, the field keeps the later match.
        findButton.image.preserveAspect = true;

        if (!string.IsNullOrEmpty(item))
        {
            object itm;

            if ((itm = GetShop(item)) != null) // shop
            {
                shopItem = (ShopItem)itm;
                findButton.image.sprite = shopItem.SpriteThumbnail;
                // Shop, location and hardware buttons share OnFindFurniture, which picks its
                // action from whichever target field is set.
                findButton.button.OnClickHandler.AddListener(OnFindFurniture);
                findButton.button.gameObject.SetActive(true);
            }
            else if ((itm = GetKitty(item)) != null) // cat
            {
                cat = (CustomKittyAttributes)itm;
                findButton.image.sprite = GetFindCatSprite(index, cat);
                // Cat buttons go to OnFind, which acts on the stored cat.
                findButton.button.OnClickHandler.AddListener(OnFind);
                findButton.button.gameObject.SetActive(true);
            }
            else if ((itm = GetLocation(item)) != null) // location
            {
                location = (LocationItem)itm;
                findButton.image.sprite = location.Icon;
                findButton.button.OnClickHandler.AddListener(OnFindFurniture);
                findButton.button.gameObject.SetActive(true);
            }
            else if (( itm = GetHardware(item)) != null )
            {
                hardware = itm as MaterialItem;
                findButton.image.sprite = hardware.Sprite;
                findButton.button.OnClickHandler.AddListener(OnFindFurniture);
                findButton.button.gameObject.SetActive(true);
            }
        }
    }

    private void OnEnable()
    {
        // The camera is cached once, from the parent canvas's worldCamera or else Camera.main.
        // OnActionButton uses it to turn the popup position into a screen point for the claim.
        if (uiCamera == null)
        {
            // The true argument lets a canvas on an inactive parent be found.
            var cv = this.transform.GetComponentInParent<Canvas>(true);
            // Find the camera rendering this UI.
            uiCamera = cv.worldCamera ?? Camera.main;
        }
    }

    private void OnDisable()
    {
        // Figure out if we can destroy any sprites used by the find buttons.
        for (int i = 0; i < findButtons.Length; i++)
        {
            // For a destroyable slot, the texture is destroyed unless the sprite is packed. A slot
            // with a false flag, which includes shop, location and hardware sprites, goes to
            // ReleaseResourceSprite. The sprite is then nulled so a later disable skips the slot.
            if (findButtons[i].image.sprite != null)
            {
                if (canDestroyTexture[i])
                {
                    if (!findButtons[i].image.sprite.packed)
                        Destroy(findButtons[i].image.sprite.texture);
                } else
                    SpriteLookup.ReleaseResourceSprite(findButtons[i].image.sprite);
                // Note: we don't really want to release here, but need to respond to the ResourceSprites being reclaimed ourselves.
                findButtons[i].image.sprite = null;
            }
        }

        if (tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand, true);
            tutorialHand = null;
        }
    }

    /// <summary>
    /// Reads Quest and the find targets, so it must run after Configure. Progress is treated as a
    /// 0–1 fraction: 0.456 shows "46%" and fills the slider to 0.456.
    /// </summary>
    public void SetProgress()
    {
        var txt = progressBack;
        string text = Quest.IsComplete ? Translation.Get("Panels/Common/Term/Completed") : string.Format("{0:0}%", Quest.Progress * 100);
        
        progress.text = text;
        txt.text = text;
        
        progressSlider.value = Quest.Progress;
        tick.gameObject.SetActive(Quest.IsComplete);
        
        // Complete shows an enabled Claim. An incomplete quest shows an enabled Go when
        // HasGoAction is true or the quest is SkipOnClaim. Otherwise it shows a disabled Claim.
        if (Quest.IsComplete)
        {
            actionButton.Interactable = true;
            actionText.text = Translation.Get("Panels/Common/Term/Claim");
        }
        else if (HasGoAction() || Quest.CanSkipOnClaim == KittyQuest.KittyQuestSkippable.Skippable.SkipOnClaim)
        {
            actionButton.Interactable = true;
            actionText.text = Translation.Get("Panels/Common/Term/Go");
        }
        else
        {
            actionText.text = Translation.Get("Panels/Common/Term/Claim");
            actionButton.Interactable = false;
        }
        
        // Recomputed rather than read from storyMode, so it reflects the controller's state when
        // this is called.
        bool isStoryChainQuest = Quest.QuestClass == KittyQuest.QuestClasses.Character && (Singleton<StoryChainController>.Instance != null && Singleton<StoryChainController>.Instance.StoryChainActive);
        // Only complete, non-FTU, non-Daily, non-story quests are handled here: skip is shown and
        // interactable exactly when SkipOnClaim. All other quests keep the state Configure gave
        // them.
        if (Quest.IsComplete && Quest.QuestClass != KittyQuest.QuestClasses.FTU && Quest.QuestClass != KittyQuest.QuestClasses.Daily && !isStoryChainQuest)
        {
            bool shouldShowSkip = false;
            if (Quest.CanSkipOnClaim == KittyQuest.KittyQuestSkippable.Skippable.SkipOnClaim)
                shouldShowSkip = true;
            else 
                shouldShowSkip = false;
            skipButton.Interactable = shouldShowSkip;
            skipButton.gameObject.SetActive(shouldShowSkip);
        }
    }
    
    void ClearRewards()
    {
        // Every child of rewardCollection is destroyed, not only the cells tracked in the list.
        foreach (Transform t in rewardCollection)
            Destroy(t.gameObject);

        rewards.Clear();
    }

    void PopulateRewards()
    {
        if (rewards == null)
            rewards = new List<QuestRewardCell>();

        ClearRewards();
        
        // New cells are appended to rewardCollection once ClearRewards has removed the earlier ones.
        foreach (var r in Quest.Tier.Reward.Rewards)
        {
            var cell = Instantiate(questReward, rewardCollection);
            
            if (cell != null)
            {
                cell.QuestReward = r;
                
                // "n0" adds group separators with no decimals, so 1500 shows as "1,500" under a
                // comma-grouping culture.
                cell.Amount.text = r.amount.ToString("n0");
                
                rewards.Add(cell);
            }
        }
    }
    
    /// <summary>
    /// Requires a non-null cat. An exploring cat opens the map. A cat found in a room enters kitty
    /// cam on that room's first child KittyController. Otherwise the cat collection panel is
    /// configured.
    /// </summary>
    void FindCat()
    {
        if (cat.exploring)
        {
            Singleton<PanelManager>.Instance.ShowPanel<MapPanel>();
        }
        else
        {
            var room = HouseController.Instance.FindCatInRooms(cat.catId);
            if (room != null)
            {
                MasterCamera.Instance.EnterKittyCam(room.GetComponentInChildren<KittyController>());
            }
            else
            {
                var collectionPanel = Singleton<PanelManager>.Instance.GetPanel<InventoryCatCollectionPanel>();
                if (collectionPanel != null)
                    collectionPanel.ConfigureWithType(InventoryCatCollectionPanel.CollectionType.Collection);
            }
        }
    }

    void FindFurniture()
    {
        bool foundInRoom = false;

        // The first room holding the item becomes current and the camera returns there; returning
        // at once skips the hide at the end.
        foreach (var r in HouseController.Instance.AllRooms())
        {
            var fi = r.GetFurnitureWithId(shopItem.ItemId);
            if (fi != null)
            {
                foundInRoom = true;
                Debug.LogFormat("@@@ {0} found in {1}, {2}", shopItem.ItemName, r.RoomNumber, r.Name);
                HouseController.Instance.CurrentRoom = r;
                MasterCamera.Instance.ReturnToRoom();
                return;
            }
        }

        if (!foundInRoom)
        {
            var found = shopItem as ShopFurnitureItem;
            // A findable furniture item not placed in any room opens the map at its location.
            // Anything else opens the store with the item selected, and both paths then hide the
            // details.
            if (found != null && found.IsFindable)
            {
                var location = ItemManager.Instance.FindLocationForItem(found);
                var mp = Singleton<PanelManager>.Instance.GetPanel<MapPanel>();
                if (mp != null)
                {
                    mp.Configure(location);
                }
                Singleton<PanelManager>.Instance.GetPanel<QuestPopupPanel>().HideDetails(true);
                return;
            }
            else
            {
                var sp = Singleton<PanelManager>.Instance.GetPanel<StorePanel>();
                if (sp != null)
                {
                    sp.ShowWithSelectedItem(shopItem);
                }
            }
        }
        Singleton<PanelManager>.Instance.GetPanel<QuestPopupPanel>().HideDetails(true);
    }

    /// <summary>
    /// Handles the generic and named find buttons.
    /// </summary>
    public void OnFind()
    {
        // The popup is hidden before finding; with no QuestPopupPanel parent, only the find runs.
        var popup = this.GetComponentInParent<QuestPopupPanel>();

        if (popup != null)
            popup.HideDetails(true);

        if (cat != null)
            FindCat();
    }

    /// <summary>
    /// Handles the generic and named find furniture/locations buttons.
    /// </summary>
    public void OnFindFurniture()
    {
        var popup = this.GetComponentInParent<QuestPopupPanel>();

        if (popup != null)
            popup.HideDetails(true);

        // Checked in order shop item, location, hardware, so a shop match takes precedence over
        // the others.
        if (shopItem != null)
            FindFurniture();
        else if (location != null)
        {
            var mp = Singleton<PanelManager>.Instance.GetPanel<MapPanel>();
            if (mp != null)
            {
                mp.Configure(location);
            }
        }
        else if (hardware != null)
        {
            Singleton<PanelManager>.Instance.ShowPanel<StorageInfoPanel>();
        }
    }

    private KittyQuest.KittyQuestTier.Skip GetSkipCost()
    {
        return Quest.Tier.SkipCost;
    }

    /// <summary>
    /// Details are hidden first. A complete quest is claimed at the popup's screen position.
    /// Otherwise hardware, currency and furniture-giveaway quests try a donation and stop. The rest
    /// fall through: a cat in the house, then shop item, then location, then kitty giveaway
    /// selection. If none applies, a generic giveaway moment is triggered and the map is shown.
    /// </summary>
    public void OnActionButton()
    {
        var popup = this.GetComponentInParent<QuestPopupPanel>();
        if (popup != null)
            popup.HideDetails(true);

        if (Quest.IsComplete)
        {
            Singleton<KittyQuestManager>.Instance.ClaimQuest(Quest.QuestSlotID, uiCamera.WorldToScreenPoint(this.transform.position));
        }
        else
        {
            HardwareRequestQuestFactory.HardwareRequestQuest hardwareRequestQuest = Quest as HardwareRequestQuestFactory.HardwareRequestQuest;
            if (hardwareRequestQuest != null)
            {
                hardwareRequestQuest.TryDonate();
                return;
            }
            CurrencyRequestQuestFactory.CurrencyRequestQuest currencyRequestQuest = Quest as CurrencyRequestQuestFactory.CurrencyRequestQuest;
            if (currencyRequestQuest != null)
            {
                currencyRequestQuest.TryDonate();
                return;
            }
            FurnitureGiveawayQuestFactory.FurnitureGiveawayQuest giveawayQuest = Quest as FurnitureGiveawayQuestFactory.FurnitureGiveawayQuest;
            if (giveawayQuest != null)
            {
                giveawayQuest.TryDonate();
                return;
            }
            if (cat != null && cat.IsInHouse)
                OnFind();
            else if (shopItem != null)
                FindFurniture();
            else if (location != null)
            {
                var mp = Singleton<PanelManager>.Instance.GetPanel<MapPanel>();
                if (mp != null)
                {
                    mp.Configure(location);
                }
            }
            else if (Quest is KittyGiveawayQuestFactory.KittyGiveawayQuest)
            {
                CatSelectForGiveaway();
            }
            else
            {
                StoryMomentManager.Instance.TriggerMomentOnAnytimeGroup(StoryMomentManager.AnytimeMomentTriggers.GiveawayGeneric);
                Singleton<PanelManager>.Instance.GetPanel<MapPanel>().Show();
            }
        }
    }

    bool HasGoAction()
    {
        // Follows OnActionButton's navigation branches; a hardware target alone does not count as
        // a Go action.
        return (cat != null && cat.IsInHouse) || shopItem != null || location != null || this.IsActionableQuest();
    }

    bool IsActionableQuest()
    {
        if (Quest == null)
            return false;

        // These four quest types have their own action in OnActionButton (donation or cat
        // selection).
        return (Quest is KittyGiveawayQuestFactory.KittyGiveawayQuest
                || Quest is HardwareRequestQuestFactory.HardwareRequestQuest
                || Quest is CurrencyRequestQuestFactory.CurrencyRequestQuest
                || Quest is FurnitureGiveawayQuestFactory.FurnitureGiveawayQuest);
    }

    /// <summary>
    /// Asks for confirmation with the gem sprite and the current skip amount. The skip or
    /// cannot-afford path runs only in the confirm delegate.
    /// </summary>
    public void OnSkip()
    {
        var skipCost = GetSkipCost().amount;
        var msgPanel = MessagePanel.ShowMessage(MessagePanel.MessageType.SkipQuestConfirm, new string[] { skipCost.ToString() });
        msgPanel.SetItemButton(msgPanel.GemSprite, Translation.Get("Panels/Common/Term/SKIP"), skipCost);
        msgPanel.SetMessageDelegate(
            delegate ()
            {
                MKLog.Log("Skip action confirmed.");

                // have to recheck skip cost, maybe not enough
                if (PlayerCurrency.Instance.CanSpendGems(GetSkipCost().amount))
                {
                    Singleton<KittyQuestManager>.Instance.SkipQuest(Quest.QuestSlotID);
                }
                else
                {
                    Utils.Currency.OnCannotAfford(ShopItemCost.CostTypes.Gem, GetSkipCost().amount);
                }
            },
            delegate ()
            {
                MKLog.Log("Skip action cancelled.");
            }
            );
    }

    // Call this before showing the panel to specify where an FTU hand should be located
    public static void ShowFTUHandOnNext(FTUHandTarget target)
    {
        showFTUHand = target;
    }

    public void OnInfoPressed()
    {
        // Uses the same non-empty name test as the info button's visibility; the name becomes the
        // title and the helper info the message.
        if (Quest != null && !string.IsNullOrEmpty(Quest.QuestName))
        {
            MessagePanel.ShowMessage(MessagePanel.MessageType.TitleAndMessage, new string[] { Quest.QuestName, Quest.QuestHelperInfo });
        }
    }
    
    public void OnTitlePressed()
    {
        // In story mode with an active chain, the details close and the story overview opens for
        // that chain; otherwise it acts as dismiss.
        if (storyMode && Singleton<StoryChainController>.Instance.ActiveChain != null)
        {
            Singleton<PanelManager>.Instance.GetPanel<QuestPopupPanel>().HideDetails(true);
            Singleton<PanelManager>.Instance.GetPanel<StoryOverviewPanel>().ConfigureAndShow(Singleton<StoryChainController>.Instance.ActiveChain);
        } else {
            this.OnDismissPressed();
        }
    }

    public void OnDismissPressed()
    {
        Singleton<PanelManager>.Instance.GetPanel<QuestPopupPanel>().HideDetails(true);
    }

    public void CatSelectForGiveaway()
    {
        // Only OnActionButton calls this, and only when Quest is a KittyGiveawayQuest, so the cast
        // result is set. The quest's IsCatValid filters which cats can be picked.
        KittyGiveawayQuestFactory.KittyGiveawayQuest giveawayQuest = Quest as KittyGiveawayQuestFactory.KittyGiveawayQuest;
        CatSelectionPanel.SelectCats(
            Translation.Get("Panels/Common/Term/Select"),
            1, true,
            giveawayQuest.IsCatValid, 
            null,
                (CustomKittyAttributes[] selected) =>
                {
                    // The giveaway goes ahead only when exactly one non-null cat comes back; a
                    // cancel or empty selection does nothing.
                    if (selected != null && selected.Length == 1 && selected[0] != null)
                    {
                        giveawayQuest.GiveawayKitty(selected[0]);
                    }
                }
            );
    }
}
