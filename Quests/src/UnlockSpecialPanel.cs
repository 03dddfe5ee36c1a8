/*
 * Shows the reveal screen for a newly obtained cat, furniture piece or hat, then carries out the
 * player's choice of placing it in the house or keeping it in the collection. A caller runs one
 * Configure method before showing the panel. Each one stores the item in kittyItem, kitty,
 * shopFurnitureItem or shopHatItem and calls a Show...Details helper that sets the buttons, text
 * and image. Some of them also record ownership right away. The button handlers branch on which of
 * those fields is set, and lucky-spin configurations take their own paths. Update spins the light
 * rays and fills in the cat sprite lazily, while OnHide resets flags, frees the sprite and
 * destroys the panel once canDestroy is set.
 */
using TorvaRa;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class UnlockSpecialPanel : Panel
{
    [Header("Rarity / Badge")]
    [SerializeField]
    private Image rarityBadge;

    [SerializeField]
    private Image badgeContainer;

    [Header("Item Data")]
    [SerializeField]
    private TextMeshProUGUI itemName;

    [SerializeField]
    private Image itemImage;

    [SerializeField]
    private TextMeshProUGUI rarityUnlocked;

    [SerializeField]
    private TextMeshProUGUI unlocked;

    [Header("Effects")]
    [SerializeField]
    private Image lightRays;

    [SerializeField]
    private ParticleSystem particles;

    [Header("Add Buttons")]
    [SerializeField]
    private KittyButton addToHouseButton;

    [SerializeField]
    private TextMeshProUGUI addToHouseCost;

    [SerializeField]
    private KittyButton addToCollectionButton;

    [SerializeField]
    private KittyButton addItemButton;

    private KittyItem kittyItem;

    private ShopFurnitureItem shopFurnitureItem;

    private ShopHatItem shopHatItem;

    private CustomKittyAttributes kitty;

    private TutorialHand tutorialHand;

    /// <summary>
    /// True when configured from a KittyItem and false when configured from bare attributes.
    /// Together with the null checks, AddToHouse and AddToCollection use it to pick their branch.
    /// </summary>
    private bool foundRareCat;

    /// <summary>
    /// Tells OnHide how to free itemImage's sprite. When true the sprite is released through
    /// SpriteLookup; when false its texture is destroyed unless it is packed.
    /// </summary>
    private bool spriteFromResources = true;

    /// <summary>
    /// Set just before Hide by every completed add flow, so OnHide destroys the panel's GameObject.
    /// </summary>
    private bool canDestroy;

    /// <summary>
    /// Set by ShowCatDetails; Update tries each frame to fetch the cat sprite until it gets a
    /// non-null one.
    /// </summary>
    private bool needCatImage;

    /// <summary>
    /// When set, OnShow locks every button except add-to-house and shows a tap hand. The value is
    /// also passed to the room selector, and OnHide clears it.
    /// </summary>
    private bool forceAddToHouse;

    /// <summary>
    /// Set by the two lucky-spin configure methods; it sends AddToHouse and AddToCollection into
    /// the lucky-spin variants.
    /// </summary>
    private bool isLuckySpin;

    private bool hatFtuMode;

    private string hatFtuText;

    /// <summary>
    /// Stored by SetHatFoundDelegate and cleared in OnHide.
    /// </summary>
    private HatFoundDelegate hatFoundDelegate;

    public delegate void AddedToCollectionDelegate(CustomKittyAttributes kitty);

    public delegate void HatFoundDelegate();

    /// <summary>
    /// Static event raised with the cat's attributes when a cat is put into the collection or into
    /// a room through this panel.
    /// </summary>
    public static event AddedToCollectionDelegate onCatAddedToCollection;

    public void ConfigureKitty(KittyItem kittyItem, bool canPlace, bool isIap = false)
    {
        this.kittyItem = kittyItem;
        kitty = kittyItem.Attributes;
        // Every cat except the one matching SirHerbertSherbetIdentifier joins the collection
        // immediately, unplaced. That cat is instead forced into the add-to-house flow when the
        // panel shows (see the check below).
        if (kittyItem.Attributes.catId != PlayerKitties.Instance.SirHerbertSherbetIdentifier)
        {
            PlayerKitties.Instance.AddKittyToCollection(kittyItem, false, string.Empty);
        }
        foundRareCat = true;

        if (isIap)
        {
            unlocked.text = Translation.Get("Panels/UnlockSpecialPanel/UnlockTextIAP");
        }
        else
        {
            unlocked.text = Translation.Get("Panels/UnlockSpecialPanel/UnlockText");
        }
        KittyGenerator.Instance.SaveCatImage(this.kittyItem.Attributes);
        ShowCatDetails(kittyItem.Attributes);
        if (kittyItem.Attributes.catId == PlayerKitties.Instance.SirHerbertSherbetIdentifier)
        {
            forceAddToHouse = true;
        }
    }

    /// <summary>
    /// Nothing is saved here. The cat's owned and placed flags are written only when the player
    /// picks house or collection.
    /// </summary>
    public void ConfigureKitty(CustomKittyAttributes kitty, bool canPlace)
    {
        this.kitty = kitty;
        foundRareCat = false;

        unlocked.text = Translation.Get("Panels/UnlockSpecialPanel/UnlockText");
        ShowCatDetails(kitty);
    }

    /// <summary>
    /// The item is cast to ShopFurnitureItem, so passing any other ShopItem subtype throws
    /// InvalidCastException.
    /// </summary>
    public void ConfigureShopItem(ShopItem shopFurnitureItem, bool canPlace = true, bool daily = false, bool questReward = false, bool isIap = false)
    {
        this.shopFurnitureItem = (ShopFurnitureItem)shopFurnitureItem;
        // SelectedItem stays set only for IAP purchases. OnAddShopItem and the furniture placement
        // callback introduce an item through an event cat only when SelectedItem is non-null.
        if (isIap)
        {
            ItemManager.Instance.SelectedItem = (ShopFurnitureItem)shopFurnitureItem;
        }
        else
        {
            ItemManager.Instance.SelectedItem = null;
        }

        if (isIap)
        {
            unlocked.text = Translation.Get("Panels/UnlockSpecialPanel/UnlockTextIAP");
        }
        else
        {
            if (questReward)
            {
                unlocked.text = string.Empty;
            }
            else
            {
                unlocked.text = Translation.Get("Panels/UnlockSpecialPanel/UnlockText");
            }
        }
        ShowShopItemDetails(shopFurnitureItem);

        // This must run after ShowShopItemDetails, because it overwrites the category text that
        // the helper writes.
        if (questReward)
        {
            rarityUnlocked.text = Translation.Get("Panels/UnlockSpecialPanel/RarityUnlockText/Quest");
        }

        if (daily)
        {
            shopFurnitureItem.DailyRewardUnlocked();
        }
        // Ownership is recorded at configure time, before the player picks any button.
        ItemManager.Instance.SetItemOwned(shopFurnitureItem);
    }

    public void SetHatFoundDelegate(HatFoundDelegate hatFoundDelegate = null)
    {
        this.hatFoundDelegate = hatFoundDelegate;
    }

    /// <summary>
    /// In FTU mode the add-to-house button is disabled, and OnShow shows hatFtuText through the
    /// dialogue panel.
    /// </summary>
    public void ConfigureHatItem(ShopHatItem shopHatItem, bool hatFtuMode = false, string hatFtuText = "")
    {
        this.shopHatItem = shopHatItem;
        this.hatFtuMode = hatFtuMode;
        this.hatFtuText = hatFtuText;
        addToHouseButton.Interactable = true;
        if (hatFtuMode)
        {
            addToHouseButton.Interactable = false;
        }

        unlocked.text = Translation.Get("Panels/UnlockSpecialPanel/UnlockText");
        ShowHatItemDetails(shopHatItem);

        // Only quest and special-event hats are marked unlocked here, but every hat has its owned
        // count raised.
        if (shopHatItem.QuestReward || shopHatItem.IsSpecialEventItem)
        {
            HatManager.Instance.SetHatUnlocked(shopHatItem);
        }
        HatManager.Instance.IncreaseHatOwned(shopHatItem);
    }

    private LuckySpinDelegate luckySpinDelegate;

    public delegate void LuckySpinDelegate();

    /// <summary>
    /// The lucky-spin callback runs once the cat or item ends up in the house or collection, and is
    /// then cleared.
    /// </summary>
    public void ConfigureKittyForLuckySpin(CustomKittyAttributes kitty, bool canPlace, LuckySpinDelegate luckySpinDelegate = null)
    {
        this.luckySpinDelegate = luckySpinDelegate;

        isLuckySpin = true;
        ConfigureKitty(kitty, canPlace);
    }

    public void ConfigureShopItemForLuckSpin(ShopItem shopItem, bool canPlace, LuckySpinDelegate luckySpinDelegate = null)
    {
        this.luckySpinDelegate = luckySpinDelegate;

        isLuckySpin = true;
        ConfigureShopItem(shopItem, canPlace, false, false, false);
    }

    /// <summary>
    /// Runs every frame while the panel is active.
    /// </summary>
    private void Update()
    {
        if (lightRays != null)
        {
            // Rotates at -50 degrees per second on unscaled time, so the rays keep spinning when
            // timeScale is zero; a 0.02 s frame turns them 1 degree clockwise.
            lightRays.transform.Rotate(0f, 0f, -50f * Time.unscaledDeltaTime);
        }

        if (needCatImage)
        {
            // If both kittyItem and kitty are set, kittyItem takes priority.
            if (kitty != null || kittyItem != null)
            {
                if (kittyItem != null)
                {
                    // Non-common cats load a prebuilt sprite from the "Kitties/{catId}" resource
                    // path, and common cats use their generated sprite. spriteFromResources
                    // records which one was used so it is freed the right way.
                    if (kittyItem.Attributes.rarity != KittyController.Rarity.Common)
                    {
                        itemImage.sprite = SpriteLookup.GetResourceSprite(string.Format("Kitties/{0}", kittyItem.Attributes.catId));
                        spriteFromResources = true;
                    }
                    else
                    {
                        itemImage.sprite = kittyItem.Attributes.GetCatSprite();
                        spriteFromResources = false;
                    }
                }
                else if (kitty != null)
                {
                    if (kitty.rarity != KittyController.Rarity.Common)
                    {
                        itemImage.sprite = SpriteLookup.GetResourceSprite(string.Format("Kitties/{0}", kitty.catId));
                        spriteFromResources = true;
                    }
                    else
                    {
                        itemImage.sprite = kitty.GetCatSprite();
                        spriteFromResources = false;
                    }
                }

                // A null sprite leaves needCatImage set, so the next frame retries while the image
                // stays hidden.
                if (itemImage.sprite != null)
                {
                    itemImage.gameObject.SetActive(true);
                    needCatImage = false;
                }
            }
        }
    }

    /// <summary>
    /// Forced add-to-house and hat FTU dialogue are both applied on show, after the base show
    /// logic.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();
        if (forceAddToHouse)
        {
            ForceAddToHouse();
        }

        if (hatFtuMode)
        {
            DialoguePanel panel = PanelManager.Instance.GetPanel<DialoguePanel>();
            DialoguePanel.DialogueCharacters mom = DialoguePanel.DialogueCharacters.Jude;
            DialogueComponent texts = new DialogueComponent
            {
                expression = DialoguePanel.Expressions.Neutral,
                text = hatFtuText
            };
            panel.ShowDialogue(mom, texts, delegate
            {
            });

            // Places this panel just before the dialogue panel in sibling order, so the dialogue
            // draws on top of it.
            transform.SetSiblingIndex(PanelManager.Instance.GetPanel<DialoguePanel>().transform.GetSiblingIndex() - 1);
        }
    }

    /// <summary>
    /// Clears per-show state; on hide the flags that set up interactivity go back to their
    /// defaults.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        forceAddToHouse = false;
        addToCollectionButton.Interactable = true;
        addToCollectionButton.Pulsing = false;
        addToHouseButton.Pulsing = false;
        hatFoundDelegate = null;
        // HouseController's foundDelegate is invoked on every hide whenever it is set.
        if (HouseController.Instance.foundDelegate != null)
        {
            HouseController.Instance.foundDelegate();
        }

        if (itemImage != null)
        {
            if (itemImage.sprite != null)
            {
                // Resource sprites are handed back to SpriteLookup. Generated sprites have their
                // texture destroyed unless they sit in a packed atlas.
                if (spriteFromResources)
                {
                    SpriteLookup.ReleaseResourceSprite(itemImage.sprite);
                }
                else if (!itemImage.sprite.packed)
                {
                    Destroy(itemImage.sprite.texture);
                }
            }
        }

        // Unity destroys the object at the end of the frame, so the cleanup below still runs.
        if (canDestroy)
        {
            Destroy(gameObject);
        }

        if (tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand, true);
            tutorialHand = null;
        }

        // If the house is in the daily rewards state, hiding this panel exits that state.
        if (HouseController.Instance.StateMachine.IsState(typeof(DailyRewardsState)))
        {
            HouseController.Instance.StateMachine.GetCurrentState().Exit();
        }
    }

    /// <summary>
    /// Triggers the Herbert FTU quest step for that cat, shows both cat buttons and the rarity
    /// badge, and defers the image to Update.
    /// </summary>
    private void ShowCatDetails(CustomKittyAttributes kitty)
    {
        if (kitty.catId == PlayerKitties.Instance.SirHerbertSherbetIdentifier)
        {
            FtuTriggerQuestFactory.FtuTriggerQuest.TriggerFTUQuestProgress(FtuTriggerQuestFactory.FTUQuestTrigger.HerbertFound);
        }
        addToHouseButton.gameObject.SetActive(true);
        addToCollectionButton.gameObject.SetActive(true);
        addItemButton.gameObject.SetActive(false);
        badgeContainer.gameObject.SetActive(true);
        rarityUnlocked.text = string.Format("{0} {1}", kitty.GetRarityString(), Translation.Get("Panels/Common/Term/Cat"));
        rarityBadge.sprite = kitty.GetRarityBadge();
        itemName.text = kitty.Name;
        itemImage.sprite = null;
        itemImage.gameObject.SetActive(false);
        needCatImage = true;
        // The cost is formatted with "n0" after a TextMeshPro coin sprite tag; for example, 1500
        // becomes "1,500" under an English culture.
        addToHouseCost.text = string.Format("<sprite name=\"Coin\">{0}", GetPlaceCatCost().ToString("n0"));
    }

    /// <summary>
    /// Furniture has no badge, so any badge sprite left over from an earlier cat display is
    /// released and cleared.
    /// </summary>
    private void ShowShopItemDetails(ShopItem item)
    {
        addToHouseButton.gameObject.SetActive(true);
        addToCollectionButton.gameObject.SetActive(false);
        addItemButton.gameObject.SetActive(true);
        badgeContainer.gameObject.SetActive(false);
        rarityUnlocked.text = string.Format("{0} {1}", item.ItemCategory.ToString(), Translation.Get("Panels/Common/Term/item"));

        if (rarityBadge.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(rarityBadge.sprite);
            rarityBadge.sprite = null;
        }

        itemName.text = item.ItemName;
        itemImage.sprite = item.Sprite;
        // Marks the item sprite as a resource sprite, so OnHide releases it through SpriteLookup.
        spriteFromResources = true;
        addToHouseCost.text = Translation.Get("Panels/UnlockSpecialPanel/AddToCostText/Item");
        MKAudioManager.Play("furniture found", Utils.SoundLibraries.Sounds, false, 1f, -1f);
    }

    /// <summary>
    /// Same layout as furniture but with hat cost text; the badge sprite is left untouched.
    /// </summary>
    private void ShowHatItemDetails(ShopItem item)
    {
        addToHouseButton.gameObject.SetActive(true);
        addToCollectionButton.gameObject.SetActive(false);
        addItemButton.gameObject.SetActive(true);
        badgeContainer.gameObject.SetActive(false);
        rarityUnlocked.text = string.Format("{0} {1}", item.ItemCategory.ToString(), Translation.Get("Panels/Common/Term/item"));
        itemName.text = item.ItemName;
        itemImage.sprite = item.Sprite;
        spriteFromResources = true;
        addToHouseCost.text = Translation.Get("Panels/UnlockSpecialPanel/AddToCostText/Hat");
        MKAudioManager.Play("furniture found", Utils.SoundLibraries.Sounds, false, 1f, -1f);
    }

    /// <summary>
    /// Two end-of-frame waits come before the room camera switch and two more before placement
    /// starts. The completion callback hides the map, marks the panel for destruction and hides it.
    /// </summary>
    private IEnumerator PlaceFurnitureItem(RoomManager room, ShopFurnitureItem item)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterRoomCam(room, false);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        ItemPlacement.Instance.SetCompletionDelegate(delegate ()
        {
            PanelManager.Instance.HidePanel(typeof(MapPanel));
            canDestroy = true;
            Hide();
        });

        ItemPlacement.Instance.PlaceFurnitureItem(item);
    }

    /// <summary>
    /// In the house camera with a room selector available, placement goes through room selection
    /// and returns early. Otherwise furniture is placed directly.
    /// </summary>
    private void PlaceItem(ShopItem item)
    {
        if (MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.House)
        {
            RoomSelectorPanel panel = PanelManager.Instance.GetPanel<RoomSelectorPanel>();
            if (panel != null)
            {
                panel.Configure(true, forceAddToHouse);
                panel.SetConfirmDelegate(delegate(RoomManager room)
                {
                    MasterCamera.Instance.StartCoroutine(PlaceFurnitureItem(room, item as ShopFurnitureItem));
                });
                return;
            }
        }
        if (item.GetType() == typeof(ShopFurnitureItem))
        {
            ItemPlacement.Instance.PlaceFurnitureItem((ShopFurnitureItem)item);
            PanelManager.Instance.HidePanel(typeof(MapPanel));
            Hide();
        }

        // This runs on every path that does not return early, including after direct furniture
        // placement.
        PanelManager.Instance.GetPanel<MapPanel>().Hide();
    }

    /// <summary>
    /// The hat is given immediately and the panel hides without being destroyed, since canDestroy
    /// is not set here.
    /// </summary>
    private void UseHat(ShopHatItem hatItem)
    {
        HatManager.Instance.GiveHat(hatItem);
        PanelManager.Instance.HidePanel(typeof(MapPanel));
        Hide();
    }

    /// <summary>
    /// The panel hides and is marked for destruction first. An IAP item (SelectedItem set) is then
    /// introduced by the seasonal event cat: Nosfurratu for Halloween, SantaPaws for Christmas.
    /// </summary>
    public void OnAddShopItem()
    {
        canDestroy = true;
        Hide();
        if (ItemManager.Instance.SelectedItem != null)
        {
            SpecialEvent currentEvent = SpecialEventManager.Instance.GetCurrentEvent();
            if (currentEvent != null)
            {
                if (currentEvent.EventCategory == SpecialEventManager.EventCategory.Halloween)
                {
                    ItemManager.Instance.IntroduceShopItem(KittyManager.Instance.Nosfurratu, ItemManager.Instance.SelectedItem);
                }
                if (currentEvent.EventCategory == SpecialEventManager.EventCategory.Christmas)
                {
                    ItemManager.Instance.IntroduceShopItem(KittyManager.Instance.SantaPaws, ItemManager.Instance.SelectedItem);
                }
            }
        }
    }

    public void OnAddToHouse()
    {
        AddToHouse();
    }

    /// <summary>
    /// Also registered by SelectRoom as the room selector's collection callback, so choosing
    /// collection there ends the same way.
    /// </summary>
    public void OnAddToCollection()
    {
        AddToCollection();
        canDestroy = true;
        Hide();
    }

    /// <summary>
    /// The room selector gets the cat for its collection option and both callbacks. The map panel
    /// is hidden even when no selector panel is found.
    /// </summary>
    private void SelectRoom(RoomSelectorPanel.OnConfirmDelegate confirmDelegate, RoomSelectorPanel.OnCancelDelegate cancelDelegate = null)
    {
        RoomSelectorPanel panel = PanelManager.Instance.GetPanel<RoomSelectorPanel>();
        if (panel != null)
        {
            panel.Configure(true, forceAddToHouse);
            panel.ConfigureWithCollection(kitty);
            
            panel.SetConfirmDelegate(new RoomSelectorPanel.OnConfirmDelegate(confirmDelegate), cancelDelegate);
            panel.SetCollectionDelegate(OnAddToCollection);
        }
        PanelManager.Instance.GetPanel<MapPanel>().Hide();
    }

    /// <summary>
    /// A cat configured from bare attributes.
    /// </summary>
    private bool IsCommonCat
    {
        get
        {
            return !foundRareCat && kitty != null;
        }
    }

    /// <summary>
    /// A cat configured from a KittyItem.
    /// </summary>
    private bool IsRareCat
    {
        get
        {
            return foundRareCat && kittyItem != null;
        }
    }

    /// <summary>
    /// Lucky-spin placement costs no coins. A common cat goes through room selection and falls back
    /// to the collection when the room is full. Furniture goes through the exploration furniture
    /// panel.
    /// </summary>
    private void AddLuckySpinItemToHouse()
    {
        if (IsCommonCat)
        {

            SelectRoom(delegate (RoomManager room)
            {
                if (room.HasAvailableRoom)
                {
                    kitty.owned = true;
                    kitty.placed = true;
                    kitty.roomNumber = room.RoomNumber;
                    PlayerKitties.Instance.SaveCats(false);
                    if (onCatAddedToCollection != null)
                    {
                        MKLog.Log("AddToCollection delegate", "yellow");
                        onCatAddedToCollection(kitty);
                    }
                    GameObject kitty2 = KittyGenerator.Instance.LoadKitty(kitty, false);
                    HouseController.Instance.AddCat(kitty2, room);
                    if (MasterCamera.Instance.CurrentCamType != CameraNode.CameraNodeTypes.Placement)
                    {
                        MasterCamera.Instance.StartCoroutine(SetCamNode(kitty2));
                    }
                    MeetCatQuestFactory.MeetCatQuest.NewCatMet(kitty);
                    NamePanel panel = PanelManager.Instance.GetPanel<NamePanel>();
                    if (panel != null)
                    {
                        // For a placed common cat, the lucky-spin callback is deferred until the
                        // name panel confirms.
                        panel.SetConfirmDelegate(delegate (string _)
                        {
                            if (luckySpinDelegate != null)
                            {
                                luckySpinDelegate();
                            }
                            luckySpinDelegate = null;
                        });
                        panel.Configure(kitty);
                    }
                }
                else
                {
                    AddLuckySpinItemToCollection();
                }
                canDestroy = true;
                Hide();
            });
        }
        else if (shopFurnitureItem != null)
        {
            ExplorationFurniturePanel panel = PanelManager.Instance.GetPanel<ExplorationFurniturePanel>();
            panel.Show(shopFurnitureItem, delegate
            {
                if (luckySpinDelegate != null)
                {
                    luckySpinDelegate();
                }
                luckySpinDelegate = null;
                canDestroy = true;
                Hide();
            });
        }
    }

    /// <summary>
    /// The camera is returned to pan first. The branch order matters: an unowned common cat, then a
    /// rare KittyItem cat, then furniture, then a hat.
    /// </summary>
    private void AddToHouse()
    {
        MasterCamera.Instance.ReturnToPan(false);
        if (!foundRareCat && kitty != null)
        {
            if (isLuckySpin)
            {
                AddLuckySpinItemToHouse();
                return;
            }

            // Affordability is checked before the room selector opens, and SpendCoins charges only
            // when the room has space.
            if (!PlayerCurrency.Instance.CanSpendCoins(GetPlaceCatCost()))
            {
                Currency.OnCannotAfford(ShopItemCost.CostTypes.Coin, GetPlaceCatCost());
            }
            else
            {
                SelectRoom(delegate (RoomManager room)
                {
                    // Full room: the cat-limit message is shown. Room with space and coins spent:
                    // the cat is placed. Room with space but SpendCoins fails: the cat goes to the
                    // collection.
                    if (!room.HasAvailableRoom || PlayerCurrency.Instance.SpendCoins(GetPlaceCatCost(), PlayerCurrency.SpendTypes.PlaceCat, string.Empty))
                    {
                        if (room.HasAvailableRoom)
                        {
                            kitty.owned = true;
                            kitty.placed = true;
                            kitty.roomNumber = room.RoomNumber;
                            PlayerKitties.Instance.SaveCats(false);
                            if (onCatAddedToCollection != null)
                            {
                                MKLog.Log("AddToCollection delegate", "yellow");
                                onCatAddedToCollection(kitty);
                            }
                            GameObject kitty2 = KittyGenerator.Instance.LoadKitty(kitty, false);
                            HouseController.Instance.AddCat(kitty2, room);
                            if (MasterCamera.Instance.CurrentCamType != CameraNode.CameraNodeTypes.Placement)
                            {
                                MasterCamera.Instance.StartCoroutine(SetCamNode(kitty2));
                            }
                            MeetCatQuestFactory.MeetCatQuest.NewCatMet(kitty);
                            // Only common cats are offered the naming panel after placement.
                            if (kitty.rarity == KittyController.Rarity.Common)
                            {
                                NamePanel panel = PanelManager.Instance.GetPanel<NamePanel>();
                                if (panel != null)
                                {
                                    panel.Configure(kitty);
                                }
                            }
                        }
                        else
                        {
                            MessagePanel messagePanel = MessagePanel.ShowMessage(MessagePanel.MessageType.CatLimitReached);
                            // Dismissing the message reruns AddToHouse, so the player can choose
                            // another room.
                            messagePanel.SetMessageDelegate(delegate
                            {
                                AddToHouse();
                            });
                        }
                    }
                    else
                    {
                        AddToCollection();
                    }
                    PanelManager.Instance.HidePanel(typeof(MapPanel));
                    canDestroy = true;
                    Hide();
                }, delegate
                {
                    AddToCollection();
                    PanelManager.Instance.HidePanel(typeof(MapPanel));
                });
            }
        }
        else if (kittyItem != null)
        {
            if (!PlayerCurrency.Instance.CanSpendCoins(GetPlaceCatCost()))
            {
                Currency.OnCannotAfford(ShopItemCost.CostTypes.Coin, GetPlaceCatCost());
            }
            else
            {
                SelectRoom(delegate (RoomManager room)
                {
                    if (!room.HasAvailableRoom || PlayerCurrency.Instance.SpendCoins(GetPlaceCatCost(), PlayerCurrency.SpendTypes.PlaceCat, string.Empty))
                    {
                        if (room.HasAvailableRoom)
                        {
                            // The rare cat is re-added as placed in the chosen room, and its rig
                            // is added to that room.
                            PlayerKitties.Instance.AddKittyToCollection(kittyItem, true, room.RoomNumber);
                            kittyItem.AddKittyRig(room, true);
                            MeetCatQuestFactory.MeetCatQuest.NewCatMet(kitty);
                            StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.AddSpecialCatToHouse);
                        }
                        else
                        {
                            MessagePanel messagePanel = MessagePanel.ShowMessage(MessagePanel.MessageType.CatLimitReached);
                            messagePanel.SetMessageDelegate(delegate
                            {
                                AddToHouse();
                            });
                        }
                    }
                    else
                    {
                        PlayerKitties.Instance.AddKittyToCollection(kittyItem, false, string.Empty);
                    }
                    // Raised on every confirm outcome, including the full-room message case.
                    if (onCatAddedToCollection != null)
                    {
                        MKLog.Log("AddToCollection delegate", "yellow");
                        onCatAddedToCollection(kitty);
                    }
                    PanelManager.Instance.HidePanel(typeof(MapPanel));
                    canDestroy = true;
                    Hide();
                }, delegate
                {
                    PlayerKitties.Instance.AddKittyToCollection(kittyItem, false, string.Empty);
                    PanelManager.Instance.HidePanel(typeof(MapPanel));
                });
            }
        }
        else if (shopFurnitureItem != null)
        {
            if (isLuckySpin)
            {
                AddLuckySpinItemToHouse();
                return;
            }
            // Placement is handed to the exploration furniture panel. Its completion callback
            // introduces IAP items through the event cat, as OnAddShopItem does, then destroys
            // this panel.
            ExplorationFurniturePanel panel = PanelManager.Instance.GetPanel<ExplorationFurniturePanel>();
            panel.Show(shopFurnitureItem, delegate
            {
                MKLog.Log("Furniture Placement Complete.");
                if (ItemManager.Instance.SelectedItem != null)
                {
                    SpecialEvent currentEvent = SpecialEventManager.Instance.GetCurrentEvent();
                    if (currentEvent != null)
                    {
                        if (currentEvent.EventCategory == SpecialEventManager.EventCategory.Halloween)
                        {
                            ItemManager.Instance.IntroduceShopItem(KittyManager.Instance.Nosfurratu, ItemManager.Instance.SelectedItem);
                        }
                        if (currentEvent.EventCategory == SpecialEventManager.EventCategory.Christmas)
                        {
                            ItemManager.Instance.IntroduceShopItem(KittyManager.Instance.SantaPaws, ItemManager.Instance.SelectedItem);
                        }
                    }
                }
                canDestroy = true;
                Hide();
            });
        }
        else if (shopHatItem != null)
        {
            UseHat(shopHatItem);

        }

    }

    /// <summary>
    /// Waits until the end of the frame before pointing the camera at the new cat's
    /// KittyController.
    /// </summary>
    private IEnumerator SetCamNode(GameObject newKitty)
    {
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterKittyCam(newKitty.GetComponentInChildren<KittyController>(), false);
    }

    /// <summary>
    /// Only a common cat is written here. Furniture ownership was already recorded by
    /// ConfigureShopItem. The lucky-spin callback fires once and is cleared.
    /// </summary>
    private void AddLuckySpinItemToCollection()
    {
        if (IsCommonCat)
        {
            kitty.owned = true;
            kitty.placed = false;
            PlayerKitties.Instance.SaveCats(false);
            MeetCatQuestFactory.MeetCatQuest.NewCatMet(kitty);
        }

        if (luckySpinDelegate != null)
        {
            luckySpinDelegate();
        }

        luckySpinDelegate = null;
    }

    /// <summary>
    /// The lucky-spin path does not raise onCatAddedToCollection.
    /// </summary>
    private void AddToCollection()
    {
        if (isLuckySpin)
        {
            AddLuckySpinItemToCollection();
            return;
        }

        if (!foundRareCat && kitty != null)
        {
            kitty.owned = true;
            kitty.placed = false;
            PlayerKitties.Instance.SaveCats(false);
            MeetCatQuestFactory.MeetCatQuest.NewCatMet(kitty);
            if (onCatAddedToCollection != null)
            {
                MKLog.Log("AddToCollection delegate", "yellow");
                onCatAddedToCollection(kitty);
            }
        }
        else if (kittyItem != null)
        {
            // The KittyItem is added unplaced again; ConfigureKitty already did this for every cat
            // except the Herbert cat.
            PlayerKitties.Instance.AddKittyToCollection(kittyItem, false, string.Empty);
            MeetCatQuestFactory.MeetCatQuest.NewCatMet(kitty);
            StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.AddVisitingCatToCollection);
            if (onCatAddedToCollection != null)
            {
                MKLog.Log("AddToCollection delegate", "yellow");
                onCatAddedToCollection(kitty);
            }  
        }
    }

    private int GetPlaceCatCost()
    {
        return Currency.AddCatToHouseCost();
    }

    /// <summary>
    /// The flag is read by the next OnShow and cleared by OnHide.
    /// </summary>
    public void ForceAddToHouseNextShow()
    {
        forceAddToHouse = true;
    }

    /// <summary>
    /// Locks everything except add-to-house and starts a tap hand that loops with a 1.5 s delay.
    /// OnHide cleans up the hand.
    /// </summary>
    private void ForceAddToHouse()
    {
        addItemButton.Interactable = false;
        addToCollectionButton.Interactable = false;
        addToHouseButton.Interactable = true;
        addToHouseButton.Pulsing = true;
        tutorialHand = PawManager.Instance.PlayTapHandOnUI(addToHouseButton.transform as RectTransform);
        tutorialHand.LoopDelay = 1.5f;
    }

    /// <summary>
    /// The back button does nothing, so the panel closes only through its own buttons.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
