/*
 * Shows the close-up panel for one map location. ConfigureLocation fills it with icons for cats
 * already at the location, the location's character, grids of findable cats, furniture, hats or
 * chests, and the visit button state. Pressing visit opens cat selection with a count limit, a
 * filter and quest highlighting; the chosen cats go to the lures panel, and island locations take
 * a single cat. currentLocation is the state that the populate and button methods all read, so
 * ConfigureLocation must set it before they run, and OnDisable clears it. Enabling and hiding
 * animate the image scale, notify the registered delegate and toggle map panel elements.
 */
using DG.Tweening;
using TorvaRa;
using TorvaRa.Quests;
using TorvaRa.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static ExplorationQuestFactory;
using static TorvaRa.Utils.IconAndText;

public class MapZoomedView : MonoBehaviour
{
    [SerializeField] private Image locationImage;
    /// <summary>
    /// Icons created by ConfigureLocation; ClearIcons destroys and empties them, and GetFirstIcon
    /// returns the first.
    /// </summary>
    private List<MapKittyIcon> kittyIcons;
    [SerializeField] private Image locationIcon;
    [SerializeField] private GameObject kittyIconPrefab;
    [SerializeField] private KittyButton visitButton;
    [SerializeField] private KittyButton closeButton;
    [SerializeField] private TMPro.TextMeshProUGUI locationTitle;
    [SerializeField] private TMPro.TextMeshProUGUI locationTitleBack;
    [SerializeField] private TMPro.TextMeshProUGUI locationDescription;
    [SerializeField] private GameObject selectLocationText;
    [SerializeField] private TMPro.TextMeshProUGUI locationFullText;

    [Header("Character")]
    [SerializeField] private Image characterImage;
    [SerializeField] private TMPro.TextMeshProUGUI characterName;
    [SerializeField] private TMPro.TextMeshProUGUI levelLockedIndicator;

    [Header("Items to find")]
    [SerializeField] private MapFindableCell mapFindableCellPrefab;
    [SerializeField] private Transform rareCatsContainer;
    [SerializeField] private TMPro.TextMeshProUGUI rareCatsTitle;
    [SerializeField] private Transform furnitureContainer;
    [SerializeField] private Transform hatContainer;
    [SerializeField] private Transform chestsContainer;
    [SerializeField] private TMPro.TextMeshProUGUI furnitureTitle;
    [SerializeField] private TMPro.TextMeshProUGUI hatTitle;

    [SerializeField] private EventItemsContainer eventItemsContainer;

    /// <summary>
    /// While true, ClosePanel does nothing and the close button is not interactable.
    /// </summary>
    private bool lockView = false;
    public bool LockView
    {
        get
        {
            return lockView;
        }
        set
        {
            this.lockView = value;
            closeButton.Interactable = !lockView;
        }
    }

    /// <summary>
    /// Called with true from OnEnable and false from OnDisable.
    /// </summary>
    public delegate void ZoomedViewDelete(bool shown);
    private ZoomedViewDelete zoomedViewDelegate;


    private MapLocation currentLocation;
    public MapLocation CurrentLocation
    {
        get
        {
            return currentLocation;
        }

        set
        {
            this.currentLocation = value;
        }
    }

    /// <summary>
    /// Read only in ConfigureVisitButton, so SetVisitButtonLocked takes effect on the next call to
    /// that method.
    /// </summary>
    private bool lockVisitButton = false;

    private void Awake()
    {
        kittyIcons = new List<MapKittyIcon>();
        // Raycasts on the image only hit pixels with alpha of at least 0.4, so transparent areas
        // around the location art do not take clicks.
        locationImage.alphaHitTestMinimumThreshold = 0.4f;
    }

    public void ConfigureLocation(MapLocation location, bool pulseRush, bool islandLocation)
    {
        // Covers a call that arrives before Awake has created the list.
        if (kittyIcons == null)
        {
            kittyIcons = new List<MapKittyIcon>();
        }
        
        locationTitle.text = locationTitleBack.text = location.LocationItem.NameText;
        currentLocation = location;
        locationIcon.sprite = location.MapIcon;
        // currentLocation is reassigned first, so the anchor sweep in ClearIcons targets the new
        // location's anchors, while the kittyIcons list still removes icons made for the previous
        // one.
        ClearIcons();

        // Stops at the first limit reached: one icon on islands, the per-location cat limit, or
        // the number of anchors. Example: 5 cats, limit 3, 4 anchors gives 3 icons.
        for (int i = 0; i < location.KittiesAtLocation.Count; i++)
        {
            if (currentLocation.LocationItem as IslandLocationItem != null && i >= 1) { break; }
            if (i >= PlayerDataManager.Instance.Exploration.MaxLimitOfCatsPerLocation) { break; }
            if (location.MapZoomedAnchors.KittyAnchors.Length <= i) { break; }

            GameObject displayKitten = Instantiate(kittyIconPrefab, location.MapZoomedAnchors.KittyAnchors[i]);
            MapKittyIcon iconKitten = displayKitten.GetComponent<MapKittyIcon>();
            iconKitten.SetIcon(location.KittiesAtLocation[i]);
            kittyIcons.Add(iconKitten);

            iconKitten.PulseRush(pulseRush);
        }

        if (location.MapZoomedAnchors != null && location.MapZoomedAnchors.IconAnchor != null)
        {
            locationIcon.transform.position = location.MapZoomedAnchors.IconAnchor.position;
        }
        locationImage.sprite = location.LocationItem.GetZoomedImage();

        AddLocationCharacterDetails(location);
        PopulateFindableRareCats();
        PopulateFindableFurnitureItems();
        PopulateFindableHatItems();
        PopulateFindableChests();
        ConfigureVisitButton();

        // A location counts as unlocked when its id is in LocationInventory; the cat button is
        // interactable only when it is unlocked and pulseRush is off.
        bool locationIsUnlocked = LocationInventory.Instance.GetItems().Contains(location.LocationItem.Id);
        if (pulseRush)
        {
            PanelManager.Instance.GetPanel<MapPanel>().CatButtonInteractivity(false);
        }
        else
        {
            PanelManager.Instance.GetPanel<MapPanel>().CatButtonInteractivity(locationIsUnlocked);
        }

        
        // Island locations show only the chests grid; other locations show the rare cats,
        // furniture and hat grids.
        rareCatsContainer.transform.parent.gameObject.SetActive(!islandLocation);
        furnitureContainer.transform.parent.gameObject.SetActive(!islandLocation);
        hatContainer.transform.parent.gameObject.SetActive(!islandLocation);
        chestsContainer.transform.parent.gameObject.SetActive(islandLocation);

        List<IReward<PlayerReward>> findables = new List<IReward<PlayerReward>>();
        foreach (var reward in location.LocationItem.LocationKitties)
        {
            findables.Add(reward);
        }

        foreach (var reward in location.LocationItem.LocationFurniture)
        {
            findables.Add(reward);
        }

        foreach (var reward in location.LocationItem.LocationHats)
        {
            findables.Add(reward);
        }
    }

    void AddLocationCharacterDetails(MapLocation location)
    {
        // Uses only the first character; if it is null, the image and name keep whatever was shown
        // before.
        CharacterItem character = location.LocationItem.Characters[0];
        if (character == null)
        {
            return;
        }

        characterImage.sprite = character.Sprite;
        characterName.text = character.Name;
    }

    /// <summary>
    /// If the location's unlock level is above the player level, the lock indicator is shown and
    /// visit is hidden. Otherwise visit is interactable only with room for another cat and no lock,
    /// and is then shown only with room and a location, so a full location hides the button rather
    /// than just disabling it.
    /// </summary>
    public void ConfigureVisitButton()
    {
        var levelUnlock = CurrentLocation.GetUnlockedLevel().Value;
        bool additionalCatCanVisit = CanAddAnotherExploringCat();

        if (levelUnlock > (int)PlayerLevel.Instance.Level)
        {
            if (levelLockedIndicator != null)
            {
                levelLockedIndicator.gameObject.SetActive(true);
                levelLockedIndicator.text = IconAndText.UnlocksAtLevel(levelUnlock, isMapZoomed: false);
            }
            visitButton.gameObject.SetActive(false);
        }
        else
        {
            if (levelLockedIndicator != null)
            {
                levelLockedIndicator.gameObject.SetActive(false);
            }
            visitButton.gameObject.SetActive(true);
            visitButton.Interactable = additionalCatCanVisit 
                && lockVisitButton == false;

            visitButton.gameObject.SetActive(additionalCatCanVisit && currentLocation != null);
        }

        // The full message shows whenever no cat can be added, which includes having no location;
        // the select prompt shows only with no location.
        TMPro.TextMeshProUGUI locationFullIndicator = locationFullText;
        locationFullIndicator.gameObject.SetActive(!additionalCatCanVisit);
        selectLocationText.gameObject.SetActive(currentLocation == null);
    }

    /// <summary>
    /// Island capacity is one cat; others use MaxLimitOfCatsPerLocation. Example: limit 3 with 2
    /// cats gives true, with 3 gives false.
    /// </summary>
    private bool CanAddAnotherExploringCat()
    {
        if (currentLocation == null)
        {
            return false;
        }

        if (currentLocation.LocationItem as IslandLocationItem != null)
        {
            return currentLocation.KittiesAtLocation.Count < 1;
        }
        return currentLocation.KittiesAtLocation.Count < PlayerDataManager.Instance.Exploration.MaxLimitOfCatsPerLocation;
    }

    /// <summary>
    /// Destroys icons under the current location's anchors and in kittyIcons, plus every child of
    /// the four findable grids. Unity defers Destroy to the end of the frame, so old cells briefly
    /// sit beside cells added in the same frame.
    /// </summary>
    void ClearIcons()
    {
        if (currentLocation != null
            && currentLocation.MapZoomedAnchors != null)
        {
            foreach (Transform anchor in currentLocation.MapZoomedAnchors.KittyAnchors)
            {
                MapKittyIcon icon = anchor.GetComponentInChildren<MapKittyIcon>();
                if (icon != null)
                {
                    Destroy(icon.gameObject);
                }
            }
        }

        foreach (MapKittyIcon kittyIcon in kittyIcons)
        {
            if (kittyIcon != null)
            {
                Destroy(kittyIcon.gameObject);
            }
        }
        kittyIcons.Clear();


        foreach (Transform child in rareCatsContainer)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in furnitureContainer)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in hatContainer)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in chestsContainer)
        {
            Destroy(child.gameObject);
        }
    }
    /// <summary>
    /// Removes icons only under this location's anchors; matching entries left in kittyIcons become
    /// destroyed objects, which the null check in ClearIcons skips.
    /// </summary>
    public void ClearIconForLocation(MapLocation location)
    {
        if (location == null)
        {
            return;
        }

        if (location.MapZoomedAnchors == null)
        {
            return;
        }

        foreach (Transform anchor in location.MapZoomedAnchors.KittyAnchors)
        {
            MapKittyIcon icon = anchor.GetComponentInChildren<MapKittyIcon>();
            if (icon != null)
            {
                Destroy(icon.gameObject);
            }
        }
    }
    void OnEnable()
    {
        locationImage.rectTransform.localScale = Vector3.zero;
        // The image grows from zero to full scale over 0.2 s; independent update keeps the tween
        // running even when Time.timeScale is 0.
        locationImage.rectTransform.DOScale(1, 0.2f).SetUpdate(isIndependentUpdate: true);

        if (zoomedViewDelegate != null)
        {
            zoomedViewDelegate(true);
        }

        // While zoomed in, the events panel is cleared and the findable items panel and gift box
        // bar are hidden; OnDisable restores them.
        PanelManager.Instance.GetPanel<MapPanel>().EventsPanel.ConfigureForMapPanel(null, false);
        PanelManager.Instance.GetPanel<MapPanel>().FindableItemsPanel.gameObject.SetActive(false);
        PanelManager.Instance.GetPanel<MapPanel>().GiftBoxProgressBar.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Hands the sprites back to SpriteLookup before dropping references, matching the
        // GetResourceSprite style of loading used for the zoomed content.
        SpriteLookup.ReleaseResourceSprite(locationImage.sprite);
        locationImage.sprite = null;

        if (characterImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(characterImage.sprite);
            characterImage.sprite = null;
        }
        MapManager.Instance.MapTouch.LockGestures = false;
        PanelManager.Instance.GetPanel<MapPanel>().CatButtonInteractivity(true);
        this.gameObject.SetActive(false);

        if (zoomedViewDelegate != null)
        {
            zoomedViewDelegate(false);
        }
        currentLocation = null;
        PanelManager.Instance.GetPanel<MapPanel>().ConfigureEventsPanel();

        // The gift box bar returns only off the island map, with a current event of the Christmas
        // category whose minimum level the player has reached.
        if (!PanelManager.Instance.GetPanel<MapPanel>().IslandMap.gameObject.activeInHierarchy)
        {
            SpecialEvent specialEvent = SpecialEventManager.Instance.GetCurrentEvent();
        
            if (specialEvent != null && PlayerLevel.Instance.Level.Value >= specialEvent.MinimumLevel 
                                     && specialEvent.EventCategory == SpecialEventManager.EventCategory.Christmas)
            {
                PanelManager.Instance.GetPanel<MapPanel>().GiftBoxProgressBar.gameObject.SetActive(true);
                PanelManager.Instance.GetPanel<MapPanel>().GiftBoxProgressBar.Configure();
            }
        }
    }

    /// <summary>
    /// Ignored while LockView is set; otherwise clears icons and starts the animated hide.
    /// </summary>
    public void ClosePanel()
    {
        if (!this.lockView)
        {
            ClearIcons();
            Hide();
        }
    }

    public void Hide()
    {
        StartCoroutine(HideIE());
    }

    private IEnumerator HideIE()
    {
        locationImage.rectTransform.DOScale(0, 0.2f).SetUpdate(isIndependentUpdate: true);
        // Waits 0.21 s of real time, just past the 0.2 s scale-down, so the animation finishes
        // before deactivation fires OnDisable.
        yield return new WaitForSecondsRealtime(0.21f);
        this.gameObject.SetActive(false); 
        ClearIcons();
    }

    /// <summary>
    /// An existing explorer kitty skips selection and goes straight to the lures panel, which is
    /// told to preserve it. Otherwise the limit is the free slots: limit 3 with 1 cat gives 2,
    /// islands give 1 minus the cats present, and a null SirHerbertSherbet forces 1.
    /// </summary>
    public void VisitButtonPressed()
    {
        if (MapManager.Instance.CurrentExplorerKitty != null)
        {
            PanelManager.Instance.GetPanel<LuresPanel>().SetPreserveExploringKitty(true);
            OnCatSelectionMade(new[] { MapManager.Instance.CurrentExplorerKitty });
            return;
        }

        PanelManager.Instance.GetPanel<LuresPanel>().SetPreserveExploringKitty(false);
        int maxCount = PlayerDataManager.Instance.Exploration.MaxLimitOfCatsPerLocation - currentLocation.KittiesAtLocation.Count;
        
        if (currentLocation.LocationItem as IslandLocationItem != null)
        {
            maxCount = 1 - currentLocation.KittiesAtLocation.Count;
        }

        if (PlayerKitties.Instance.SirHerbertSherbet == null)
        {
            maxCount = 1;
        }
        CatSelectionPanel.SelectCats(Translation.Get("Panels/Common/Term/Select"), maxCount, false, CatSelectValidation, CatSelectionConfigure, OnCatSelectionMade);
    }

    /// <summary>
    /// Only for quest id 1 when it is an exploration quest at this location with a trait or
    /// interest set. Cells whose kitty matches either one show the quest giver, and then the sort
    /// puts showing cells first. SetSiblingIndex applies that order to the layout.
    /// </summary>
    private void CatSelectionConfigure(List<CatSelectCell> cells)
    {
        var quest = Singleton<KittyQuestManager>.Instance.Quests.GetQuest(1L);
        if (quest == null) { return; }

        ExplorationQuest explorationQuest = quest as ExplorationQuest;
        if (explorationQuest == null) { return; }
        if (string.IsNullOrEmpty(explorationQuest.PersonalityTrait) && string.IsNullOrEmpty(explorationQuest.CatInterest)) { return; }

        if (string.IsNullOrEmpty(explorationQuest.LocationID) || explorationQuest.LocationID != currentLocation.LocationItem.Id) { return; }

        var character = CharacterManager.GetCharacter(explorationQuest.QuestGiver.identifier);
        if (character == null) { return; }

        foreach (CatSelectCell cell in cells)
        {
            bool canComplete = explorationQuest.PersonalityTrait == cell.Kitty.personalities || explorationQuest.CatInterest == cell.Kitty.interests;
            cell.SetQuestCharacter(canComplete ? character : null);
        }

        cells.Sort((a, b) => b.ShowingQuest.CompareTo(a.ShowingQuest));
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].transform.SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// A cat can be picked only if it is placed, not already exploring, and not of Hero rarity.
    /// </summary>
    bool CatSelectValidation(CustomKittyAttributes kitty)
    {
        if (!PlayerKitties.Instance.IsExploring(kitty) && PlayerKitties.Instance.IsPlaced(kitty) && kitty.rarity != KittyController.Rarity.Hero)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// On islands, any selection of more than one cat is ignored, so the island lures get an array
    /// of zero or one cat. Other locations need at least one cat.
    /// </summary>
    private void OnCatSelectionMade(CustomKittyAttributes[] kitties)
    {
        if (this.currentLocation == null)
        {
            TorvaRa.MKLog.Log("[MapZoomedView] OnCatSelectionMade(): currentLocation == null", "red");
            return;
        }

        if (kitties == null)
        {
            return;
        }

        if (currentLocation.LocationItem as IslandLocationItem != null)
        {
            if (kitties.Length > 1)
            {
                return;
            }

            LuresPanel luresPanel = PanelManager.Instance.GetPanel<LuresPanel>();
            luresPanel.ConfigureIslandLures(kitties, currentLocation.LocationItem as IslandLocationItem);
        }
        else if (kitties.Length > 0)
        {
            LuresPanel luresPanel = PanelManager.Instance.GetPanel<LuresPanel>();
            luresPanel.Configure(kitties, this.currentLocation.LocationItem);
        }
    }

    string FormatCount(int owned, int found)
    {
        // Example: owned 2, found 5 gives "2/5".
        return string.Format("{0}/{1}", owned, found);
    }

    int FindOwnedCats()
    {
        // Owned cats are all location cats minus the unfound ones, for example 6 minus 4 gives 2.
        return currentLocation.LocationItem.LocationKitties.Count - currentLocation.LocationItem.LocationKittiesUnfound.Count;
    }

    /// <summary>
    /// Counts the items that ItemManager reports as owned.
    /// </summary>
    int FindOwnedShopItems(List<ShopItem> items)
    {
        int count = 0;
        foreach (ShopItem item in items)
        {
            if (ItemManager.Instance.GetItemOwned(item))
            {
                count++;
            }
        }
        return count;
    }

    public void SetZoomedViewDelegate(ZoomedViewDelete zoomedViewDelegate)
    {
        this.zoomedViewDelegate = zoomedViewDelegate;
    }

    public void SetVisitButtonLocked(bool locked)
    {
        this.lockVisitButton = locked;
    }

    /// <summary>
    /// Adds one cell per location cat, loading its thumbnail by catId. A cat counts as owned when
    /// any cat in CatCollection has the same catId. The title then shows owned over total in
    /// smaller text, such as "(2/5)".
    /// </summary>
    void PopulateFindableRareCats()
    {
        var kitties = currentLocation.LocationItem.LocationKitties;
        int count = 0;
        foreach (var kitty in kitties)
        {
            MapFindableCell cell = Instantiate(mapFindableCellPrefab, rareCatsContainer);
            if (cell != null)
            {
                string id = kitty.KittyItem.Attributes.catId;
                bool unlocked = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == id) != null;

                cell.Configure(SpriteLookup.GetResourceSprite("Kitties/Thumbs/" + id + "-thumb"), unlocked);

                if (unlocked)
                {
                    count++;
                }
            }
        }

        rareCatsTitle.text = string.Format("{0} <size=-10>({1}/{2})</size>",
                Translation.Get("Panels/MapPanel/ZoomedView/ChanceToFind/RareCats/Title"),
                count,
                kitties.Count
            );
    }

    /// <summary>
    /// Adds one cell per value of KittyChestType, each shown as unlocked, whatever the location.
    /// </summary>
    void PopulateFindableChests()
    {
        foreach (var kittyChestType in Enum.GetValues(typeof(KittyChestsManager.KittyChestType)).Cast<KittyChestsManager.KittyChestType>().ToArray())
        {
            MapFindableCell cell = Instantiate(mapFindableCellPrefab, chestsContainer);
            if (cell != null)
            {
                cell.Configure(KittyChestsManager.Instance.GetSpriteForChestType(kittyChestType, "KittyChests/Chest_"), true);
            }
        }
    }

    /// <summary>
    /// Works like the rare cats grid, but ownership comes from ItemManager and the thumbnail from
    /// the shop item.
    /// </summary>
    void PopulateFindableFurnitureItems()
    {
        var furnitures = currentLocation.LocationItem.LocationFurniture;
        int count = 0;
        
        foreach (var furniture in furnitures)
        {
            MapFindableCell cell = Instantiate(mapFindableCellPrefab, furnitureContainer);
            if (cell != null)
            {
                var unlocked = ItemManager.Instance.GetItemOwned(furniture.ShopItem);

                cell.Configure(furniture.ShopItem.SpriteThumbnail, unlocked);

                if (unlocked)
                {
                    count++;
                }
            }
        }

        furnitureTitle.text = string.Format("{0} <size=-10>({1}/{2})</size>",
                Translation.Get("Panels/MapPanel/ZoomedView/ChanceToFind/Furniture/Title"),
                count,
                furnitures.Count
            );
    }

    /// <summary>
    /// Each hat cell shows the unlock state from HatManager; this title has no count.
    /// </summary>
    void PopulateFindableHatItems()
    {
        var hats = currentLocation.LocationItem.LocationHats;

        foreach (var hat in hats)
        {
            MapFindableCell cell = Instantiate(mapFindableCellPrefab, hatContainer);
            if (cell != null)
            {
                cell.Configure(hat.HatItem.SpriteThumbnail, HatManager.Instance.IsHatUnlocked(hat.HatItem));
            }
        }

        hatTitle.text = string.Format("{0}", Translation.Get("Panels/MapPanel/ZoomedView/ChanceToFind/Hats/Title"));
    }

    public MapKittyIcon GetFirstIcon()
    {
        // Returns null when ConfigureLocation has made no icons yet or the list was cleared.
        if (kittyIcons == null || kittyIcons.Count == 0)
        {
            return null;
        }

        return kittyIcons[0];
    }
}
