/*
 * Tracks how many copies of each shop item the player owns and has placed. It keeps those counts
 * as a list of Item records saved as JSON in MKPlayerPrefs, and answers catalog queries over the
 * serialized shopItems list. Awake sets Instance, loads the list (building it from per-item count
 * prefs when no JSON exists yet), and adds records for items known only from the separate bool and
 * date prefs. Start then recounts furniture loaded in renovated rooms and saves. SetItemOwned,
 * SetItemPlaced and RemoveItemOwned save after each change, stamp or clear per-item purchase
 * dates, and raise the ownership events, while the remaining methods filter the catalog or show
 * panels and report analytics for special furniture.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using UnityEngine;
using TorvaRa;
using Facebook.Unity;

public class ItemManager : MonoBehaviour
{

    #region Fields

    /// <summary>
    /// Catalog assigned in the Inspector; every lookup and filter walks it in order, so
    /// FirstOrDefault lookups return the earliest match.
    /// </summary>
    [SerializeField]
    private List<ShopItem> shopItems;

    // Pref Keys
    private const string ownedItemsPref = "ItemManager_Owned_Items_";
    private const string placedItemsPref = "ItemManager_Placed_Items_";
    private const string itemsPlacedPref = "ItemManager_Placed_";
    private const string ownedItemsCountPref = "ItemManager_Owned_";
    private const string purchasedDatesPref = "ItemManager_Purchase_Dates_";
    /// <summary>
    /// Key of the JSON array of Item records that is the main ownership store; whether it exists
    /// decides if LoadFurnitureItems parses JSON or builds the list from per-item count prefs.
    /// </summary>
    public const string prefsKey = "ItemManager_FurnitureItems";
    /// <summary>
    /// Per-item stores; the HasKey checks below build each item's key as the prefix followed by the
    /// item ID. Only purchasedDates is written in this class, while the other four are read when
    /// building or repairing furnitureItems.
    /// </summary>
    private readonly ObservablePrefDictionary<ObservablePrefBool, bool> ownedItems = new ObservablePrefDictionary<ObservablePrefBool, bool>(ownedItemsPref, false);
    private readonly ObservablePrefDictionary<ObservablePrefBool, bool> placedItems = new ObservablePrefDictionary<ObservablePrefBool, bool>(placedItemsPref, false);
    private readonly ObservablePrefDictionary<ObservablePrefInt, int> itemsPlaced = new ObservablePrefDictionary<ObservablePrefInt, int>(itemsPlacedPref, 0);
    private readonly ObservablePrefDictionary<ObservablePrefInt, int> itemsOwned = new ObservablePrefDictionary<ObservablePrefInt, int>(ownedItemsCountPref, 0);
    private readonly ObservablePrefDictionary<ObservablePrefDateTime, DateTime> purchasedDates = new ObservablePrefDictionary<ObservablePrefDateTime, DateTime>(purchasedDatesPref, DateTime.MinValue);
    /// <summary>
    /// The add paths in this class each add a record only after GetFurnitureItem found none for
    /// that ID, and every lookup takes the first match.
    /// </summary>
    [SerializeField]
    private List<Item> furnitureItems;
    private const string specialItemAddedToCollectionText = "You can find your new special furniture item, {name}, in your inventory.";

    #endregion

    #region Properties
     
    /// <summary>
    /// Set in Awake with no check for an existing instance, so the last ItemManager to wake is the
    /// one returned.
    /// </summary>
    public static ItemManager Instance { get; private set; }

    /// <summary>
    /// Raised by SetItemOwned when countChange is false.
    /// </summary>
    public delegate void ItemOwnedDelegate(ShopItem item);
    public event ItemOwnedDelegate onItemOwned;

    /// <summary>
    /// Raised by SetItemOwned when countChange is true, and by every RemoveItemOwned call that
    /// finds a record, with the owned count after the change.
    /// </summary>
    public delegate void ItemCountDelegate(ShopItem item, int count);
    public event ItemCountDelegate onItemOwnedCountChange;

    public List<ShopItem> ShopItems { get { return this.shopItems; } }
    public List<Item> FurnitureItems { get { return furnitureItems; } }
    private string SpecialItemAddedToCollectionTerm { get { return "IAP/PlayerKitties/SpecialItemAddedToCollection"; } }
    private string SpecialItemAddedToCollectionText { get { return Translation.Get(SpecialItemAddedToCollectionTerm); } }

    public ShopItem SelectedItem { get; set; }

    /// <summary>
    /// Each of these lookups returns the first catalog item with a fixed ID, or null if there is
    /// none; AddCoffin and AddChristmasFurniture look up two of the same IDs with First, which
    /// throws instead.
    /// </summary>
    public ShopItem PumpkinPatch
    {
        get
        {
            return this.shopItems.FirstOrDefault(x => x.ItemId == "00111a");
        }
    }

    public ShopItem CoffinBed
    {
        get
        {
            return this.shopItems.FirstOrDefault(x => x.ItemId == "00112a");
        }
    }

    public ShopItem GhostCouch
    {
        get
        {
            return this.shopItems.FirstOrDefault(x => x.ItemId == "00110a");
        }
    }

    public ShopItem SeanceTable
    {
        get
        {
            return this.shopItems.FirstOrDefault(x => x.ItemId == "00109a");
        }
    }

    public ShopItem SantaSleigh
    {
        get
        {
            return this.shopItems.FirstOrDefault(x => x.ItemId == "00117a");
        }
    }

    #endregion


    #region MonoBehaviour

    /// <summary>
    /// Loading must come before the mismatch check because LoadFurnitureItems replaces the list
    /// that CheckForItemMismatch adds to; neither step's additions are saved until Start.
    /// </summary>
    void Awake()
    {
        Instance = this;

        LoadFurnitureItems();
        CheckForItemMismatch();
    }

    /// <summary>
    /// Reads HouseController.Instance.RoomsRenovated, which must be ready by Start; its closing
    /// save also stores the records added in Awake.
    /// </summary>
    void Start()
    {
        CompareFurnitureCollectionWithPlacedItems();
    }

    #endregion

    #region Public

    /// <summary>
    /// True while some owned copies are unplaced: owned 2 and placed 1 gives 1 &lt; 2, true; owned
    /// 1 and placed 1 gives false; an item with no record gives 0 &lt; 0, false.
    /// </summary>
    public bool IsFreeItem(ShopItem item)
    {
        return GetItemPlacedCount(item) < GetItemOwnedCount(item);
    }

    /// <summary>
    /// True if any one holds: Quantity is 1, StoryMomentManager's IsFreePlayMomentOrCompletedFTU is
    /// false, the player's level is below MinimumLevel, the item was unlocked by a daily reward, or
    /// it is a special event item.
    /// </summary>
    public bool OneItemAllowed(ShopItem item)
    {
        return item.Quantity == 1 || !StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU() || PlayerLevel.Instance.Level < item.MinimumLevel || item.dailyRewardUnlocked || item.IsSpecialEventItem;
    }

    /// <summary>
    /// Candidates are catalog items at or below minumumLevel, with zero-cost items dropped when
    /// common is true; then the first candidate matching each omitList ID is removed.
    /// </summary>
    public ShopItem GetRandomItem(int minumumLevel, bool common = false, List<ShopItem> omitList = null)
    {
        List<ShopItem> items = new List<ShopItem>();

        foreach (var shopItem in this.shopItems) {

            if (common && shopItem.ItemCost.CostAmount == 0) {
                continue;
            }

            if (shopItem.MinimumLevel > minumumLevel) {
                continue;
            }

            items.Add(shopItem);
        }

        if (omitList != null) {

            foreach (var omitItem in omitList) {

                ShopItem itemToRemove = items.FirstOrDefault(x => x.ItemId == omitItem.ItemId);
                if (itemToRemove != null) {
                    items.Remove(itemToRemove);
                }
            }
        }

        // Random.Range with int bounds excludes the upper bound, so the index is 0 to Count-1;
        // with no candidates left Range(0, 0) returns 0 and the indexing throws
        // ArgumentOutOfRangeException, so at least one item must remain.
        return items[UnityEngine.Random.Range(0, items.Count)];
    }

    /// <summary>
    /// Without the JSON key, only items whose owned-count pref exists get a record, built from the
    /// owned and placed count prefs, and the result is saved so the key exists afterwards; with it,
    /// the stored JSON is parsed instead.
    /// </summary>
    public void LoadFurnitureItems()
    {
        this.furnitureItems = new List<Item>();

        if (!MKPlayerPrefs.HasKey(prefsKey)) {

            foreach (var shopItem in this.shopItems) {

                if (shopItem == null) {
                    continue;
                }

                var itemID = shopItem.ItemId;

                if (MKPlayerPrefs.HasKey(string.Format("{0}{1}", ownedItemsCountPref, itemID))) {
                    this.furnitureItems.Add(new Item(itemID, this.itemsOwned[itemID], this.itemsPlaced[itemID]));
                }
            }

            SaveFurnitureItems();
        }
        else {
            string jsonString = MKPlayerPrefs.GetString(prefsKey, string.Empty);
            this.furnitureItems = new List<Item>(JsonHelper.FromJson<Item>(jsonString));
        }
    }

    /// <summary>
    /// Adds records for items that have a bool owned pref or a purchase-date pref but no record
    /// yet; it does not save itself.
    /// </summary>
    private void CheckForItemMismatch()
    {
        foreach (var shopItem in this.shopItems) {

            if (shopItem == null) {
                continue;
            }

            var itemID = shopItem.ItemId;

            // The owned and placed flags become counts of 1 or 0.
            if (MKPlayerPrefs.HasKey(string.Format("{0}{1}", ownedItemsPref, itemID))) {
                Item furnitureItem = GetFurnitureItem(itemID);
                if (furnitureItem == null) {
                    this.furnitureItems.Add(new Item(itemID, this.ownedItems[itemID] ? 1 : 0, this.placedItems[itemID] ? 1 : 0));
                }
            }

            // An item with only a purchase date counts as owned once, with its placed count taken
            // from a room scan; an item that has both prefs keeps the record made from its flags
            // above.
            if (MKPlayerPrefs.HasKey(string.Format("{0}{1}", purchasedDatesPref, itemID))) {
                Item furnitureItem = GetFurnitureItem(itemID);
                if (furnitureItem == null) {
                    this.furnitureItems.Add(new Item(itemID, 1, CheckForPlacedFindableItem(shopItem) ? 1 : 0));
                }
            }
        }
    }

    /// <summary>
    /// True only for a findable ShopFurnitureItem with a loaded copy in some renovated room; other
    /// shop item types return false without scanning.
    /// </summary>
    private bool CheckForPlacedFindableItem(ShopItem shopItem)
    {
        var findableItem = shopItem as ShopFurnitureItem;
        if (findableItem == null) {
            return false;
        }

        if (!findableItem.IsFindable) {
            return false;
        }

        foreach (var room in HouseController.Instance.RoomsRenovated) {

            foreach (var item in room.RoomFurniture.LoadedItems) {

                if (item.Data.ItemId == shopItem.ItemId) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Items with zero copies found are skipped, so their stored counts stay as they are. Trace
    /// with Quantity 2, record owned 1 placed 0, and three copies found: placed becomes 3, owned is
    /// raised to 3, then both are capped to 2.
    /// </summary>
    private void CompareFurnitureCollectionWithPlacedItems()
    {
        // go through all items and compare versus only ones that already had some information, as a precaution...
        foreach (var shopItem in this.shopItems) {

            Item item = GetFurnitureItem(shopItem.ItemId);
            int itemPlacedCount = 0;

            foreach (var roomRenovated in HouseController.Instance.RoomsRenovated) {

                foreach (var furniture in roomRenovated.RoomFurniture.LoadedItems) {
                    if (furniture.Data.ItemId == shopItem.ItemId) {
                        itemPlacedCount++;
                    }
                }
            }

            if (itemPlacedCount == 0) {
                continue;
            }

            if (item == null) {
                // With no record, every copy found counts as both owned and placed.
                this.furnitureItems.Add(new Item(shopItem.ItemId, itemPlacedCount, itemPlacedCount));
            }
            else {

                if (item.placedCount != itemPlacedCount) {
                    item.placedCount = itemPlacedCount;
                }

                // Placed is set first, owned is raised to match, then both are capped by Quantity,
                // which leaves placed ≤ owned ≤ Quantity.
                if (item.ownedCount < item.placedCount) {
                    item.ownedCount = item.placedCount;
                }

                if (item.ownedCount > shopItem.Quantity) {
                    item.ownedCount = shopItem.Quantity;
                }

                if (item.placedCount > shopItem.Quantity) {
                    item.placedCount = shopItem.Quantity;
                }
            }
        }

        SaveFurnitureItems();
    }

    /// <summary>
    /// Keeps the caller's list itself rather than a copy, so later edits to that list change this
    /// manager's state; it is saved at once.
    /// </summary>
    public void UpdateFurnitureItems(List<Item> furnitureItems)
    {
        this.furnitureItems = furnitureItems;
        SaveFurnitureItems();
    }

    /// <summary>
    /// Writes the whole list as one JSON array under prefsKey and flushes; each mutator in this
    /// class calls it right after changing counts.
    /// </summary>
    public void SaveFurnitureItems()
    {
        string jsonString = JsonHelper.ToJson<Item>(this.furnitureItems.ToArray());
        MKPlayerPrefs.SetString(prefsKey, jsonString);
        MKPlayerPrefs.Save(true);
    }

    /// <summary>
    /// The count and ownership queries all go through this and treat a null result as 0 or false.
    /// </summary>
    private Item GetFurnitureItem(string identifier)
    {
        return furnitureItems.FirstOrDefault(x => x.identifier == identifier);
    }

    /// <summary>
    /// Null or empty IDs and IDs with no record give false; otherwise any owned count above zero
    /// counts as owned.
    /// </summary>
    public bool GetItemOwned(string itemID)
    {
        if (string.IsNullOrEmpty(itemID)) {
            return false;
        }

        Item itemObj = GetFurnitureItem(itemID);
        if (itemObj == null) {
            return false;
        }

        return itemObj.ownedCount > 0;
    }

    public bool GetItemOwned(ShopItem shopItem)
    {
        if (shopItem == null) {
            return false;
        }

        return GetItemOwned(shopItem.ItemId);
    }

    public bool GetItemPlaced(ShopItem shopItem)
    {
        Item itemObj = GetFurnitureItem(shopItem.ItemId);
        if (itemObj == null) {
            return false;
        }

        return itemObj.placedCount > 0;
    }

    /// <summary>
    /// Items never stamped give the DateTime.MinValue default the dictionary was created with, as
    /// do dates cleared by SetItemPurchaseDate or RemoveItemOwned.
    /// </summary>
    public DateTime GetItemPurchaseDate(ShopItem item)
    {
        return purchasedDates[item.ItemId];
    }

    public int GetItemPlacedCount(ShopItem shopItem)
    {
        Item itemObj = GetFurnitureItem(shopItem.ItemId);
        if (itemObj == null) {
            return 0;
        }

        return itemObj.placedCount;
    }

    public int GetItemOwnedCount(ShopItem shopItem)
    {
        Item itemObj = GetFurnitureItem(shopItem.ItemId);
        if (itemObj == null) {
            return 0;
        }

        return itemObj.ownedCount;
    }

    /// <summary>
    /// A record already at Quantity returns early, with no save, date change or event; a missing
    /// record is created with owned = increment and placed 0. Trace with Quantity 3: owned 2
    /// becomes 3, and the next call stops at the check. After saving, the date is set to now and
    /// exactly one event fires: onItemOwnedCountChange with the new count when countChange is true,
    /// otherwise onItemOwned.
    /// </summary>
    public void SetItemOwned(ShopItem shopItem, int increment = 1, bool countChange = false)
    {
        Item itemObj = GetFurnitureItem(shopItem.ItemId);

        if (itemObj != null) {

            if (itemObj.ownedCount == shopItem.Quantity) {
                return;
            }

            itemObj.ownedCount += increment;
        }
        else {
            itemObj = new Item(shopItem.ItemId, increment, 0);
            this.furnitureItems.Add(itemObj);
        }

        SaveFurnitureItems();

        SetItemPurchaseDate(shopItem);

        if (countChange) {
            if (onItemOwnedCountChange != null) {
                onItemOwnedCountChange(shopItem, itemObj.ownedCount);
            }
        }
        else {
            if (onItemOwned != null) {
                onItemOwned(shopItem);
            }
        }
    }

    /// <summary>
    /// Unplacing is floored at 0, and owned is then raised to at least placed, so placing an item
    /// with no record creates a 1/1 record while unplacing one changes nothing. Placing stamps the
    /// date with now, and unplacing clears it to MinValue, which takes the item out of
    /// AllPurchasableItems' 60-hour wait.
    /// </summary>
    public void SetItemPlaced(ShopItem shopItem, bool placed = true)
    {
        Item itemObj = GetFurnitureItem(shopItem.ItemId);

        if (itemObj != null) {

            if (placed) {
                itemObj.placedCount++;
            }
            else {
                itemObj.placedCount = Mathf.Max(0, itemObj.placedCount - 1);
            }

            if (itemObj.ownedCount < itemObj.placedCount) {
                itemObj.ownedCount = itemObj.placedCount;
            }
        }
        else {

            if (placed) {
                this.furnitureItems.Add(new Item(shopItem.ItemId, 1, 1));
            }
        }

        SaveFurnitureItems();

        SetItemPurchaseDate(shopItem, !placed);
    }

    /// <summary>
    /// clear writes DateTime.MinValue, which AllPurchasableItems treats as never bought; otherwise
    /// the local current time is written.
    /// </summary>
    public void SetItemPurchaseDate(ShopItem shopItem, bool clear = false)
    {
        purchasedDates[shopItem.ItemId].Value = clear ? DateTime.MinValue : DateTime.Now;
    }

    public void SetItemPurchaseDate(ShopItem shopItem, DateTime purchaseDate)
    {
        purchasedDates[shopItem.ItemId].Value = purchaseDate;
    }

    /// <summary>
    /// Before lowering owned, enough placed copies are taken out of rooms that no more stay placed
    /// than will remain owned. Trace: owned 3, placed 3, count 2 leaves 1, so itemsToRemove =
    /// max(0, 3 - (3 - 2)) = 2. A missing record returns with no event; otherwise the count event
    /// always fires.
    /// </summary>
    public void RemoveItemOwned(ShopItem shopItem, int count)
    {
        Item itemObj = GetFurnitureItem(shopItem.ItemId);

        if (itemObj == null) {
            return;
        }

        int totalCount = itemObj.ownedCount;
        int placedCount = GetItemPlacedCount(shopItem);
        int itemsToRemove = Mathf.Max(0, placedCount - (totalCount - count));

        if (itemsToRemove > 0) {
            List<RoomManager> houseRooms = HouseController.Instance.AllRooms();
            for (int j = 0; j < houseRooms.Count; ++j) {

                RoomManager roomManager = houseRooms[j];
                FurnitureItem furniture = roomManager.GetFurnitureWithId(shopItem.ItemId);

                if (furniture != null) {
                    roomManager.RoomFurniture.RemoveItemFromRoom(furniture, false);
                    Destroy(furniture.gameObject);
                    itemsToRemove--;

                    if (itemsToRemove <= 0) {
                        break;
                    }

                    // Steps back so the same room is checked again for another copy; a room with
                    // none left lets j advance.
                    j--;
                }
            }
        }

        // Floored at 0, so a count above the owned count just empties it; reaching 0 also clears
        // the purchase date below.
        itemObj.ownedCount = Mathf.Max(0, itemObj.ownedCount - count);

        SaveFurnitureItems();

        if (itemObj.ownedCount <= 0) {
            purchasedDates[shopItem.ItemId].Value = DateTime.MinValue;
        }

        if (onItemOwnedCountChange != null) {
            onItemOwnedCountChange(shopItem, itemObj.ownedCount);
        }
    }

    /// <summary>
    /// Returns the first location, in LocationsWithoutMysteryIslandAreas order, whose furniture
    /// rewards include the item's ID, or null.
    /// </summary>
    public LocationItem FindLocationForItem(ShopItem item)
    {
        foreach (var location in LocationManager.Instance.LocationsWithoutMysteryIslandAreas) {
            foreach (var furnitureReward in location.LocationFurniture) {
                if (item.ItemId == furnitureReward.ShopItem.ItemId) {
                    return location;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Lists non-findable items the player's level allows; with buyQuest it also drops items bought
    /// within the last 60 hours and those owned up to Quantity. Example: a never-bought item has
    /// date MinValue, so the hour gap is huge and it stays, while one bought 10 hours ago is
    /// dropped.
    /// </summary>
    public List<ShopItem> AllPurchasableItems(bool buyQuest = true)
    {
        List<ShopItem> purchasableItems = new List<ShopItem>();

        foreach (var item in this.shopItems) {

            if (item is ShopFurnitureItem) {
                if (((ShopFurnitureItem)item).IsFindable) {
                    continue;
                }
            }

            if (buyQuest) {
                DateTime itemPurchaseDate = GetItemPurchaseDate(item);
                if ((DateTime.Now - itemPurchaseDate).TotalHours < 60d) {
                    continue;
                }

                if (GetItemOwnedCount(item) >= item.Quantity) {
                    continue;
                }
            }

            if (PlayerLevel.Instance.Level >= item.MinimumLevel) {
                purchasableItems.Add(item);
            }
        }

        return purchasableItems;
    }

    /// <summary>
    /// Non-furniture items pass the findable check. ownedOnly keeps only items with unplaced owned
    /// copies, so it can only yield items when ignoreFoundItems is false, since that filter drops
    /// every item whose owned count is above zero.
    /// </summary>
    public List<ShopItem> AllFindableItems(bool locationCheck = true, 
		bool ignoreFoundItems = true, 
		bool ignoreStoryItems = true, 
		bool ownedOnly = false, 
		bool ignoreSpecialEventItems = false)
    {
        List<ShopItem> findableItems = new List<ShopItem>();

        foreach (ShopItem item in this.shopItems) {

            if (item is ShopFurnitureItem) {
                if (!((ShopFurnitureItem)item).IsFindable) {
                    continue;
                }
            }

            if (ignoreStoryItems) {
                // Items that are not ShopFurnitureItem have no story flag, so they are not
                // skipped here.
                if (item is ShopFurnitureItem && ((ShopFurnitureItem)item).StoryQuestFindable) {
                    continue;
                }
            }

            if (ignoreFoundItems) {
				if (ItemManager.Instance.GetItemOwned(item)) {
					continue;
				}
            }

			if (ignoreSpecialEventItems) {
				if (item.IsSpecialEventItem) {
					continue;
				}
			}

            if (ownedOnly) {
                if (GetItemPlacedCount(item) >= GetItemOwnedCount(item)) {
                    continue;
                }
            }

            if (locationCheck) {

                // An item without a Location is logged and left out instead of failing, and one
                // whose location ID is not in LocationInventory is also left out.
                if (item.Location == null) {
                    Debug.LogError(string.Format("Item has no location setting: {0}", item.name));
                    continue;
                }

				if (!LocationInventory.Instance.GetItems().Contains(item.Location.Id)) {
					continue;
				}

            }

            findableItems.Add(item);
        }

        return findableItems;
    }

    /// <summary>
    /// Null catalog entries are skipped, so the subcategory lists built on this never see null.
    /// </summary>
    public List<ShopItem> AllItemsForCategory(ItemCategories category)
    {
        List<ShopItem> itemList = new List<ShopItem>();

        foreach (var shopItem in this.shopItems) {

            if (shopItem == null) {
                continue;
            }

            if (shopItem.ItemCategory == category) {
                itemList.Add(shopItem);
            }
        }

        return itemList;
    }

    public List<ShopItem> AllUnlockedItemsForCategory(ItemCategories category)
    {
        List<ShopItem> itemList = new List<ShopItem>();

        foreach (var shopItem in this.shopItems) {

            if (shopItem.ItemCategory == category && shopItem.ItemLocked == false) {
                itemList.Add(shopItem);
            }
        }

        return itemList;
    }

    /// <summary>
    /// Every Clothes-category item must be a ShopClothesItem, or the cast throws
    /// InvalidCastException.
    /// </summary>
    public List<ShopItem> AllItemsForSubCategory(ClothingSubCategories subCategory)
    {
        List<ShopItem> itemList = new List<ShopItem>();

        foreach (var item in AllItemsForCategory(ItemCategories.Clothes)) {

            ShopClothesItem clothingItem = (ShopClothesItem)item;

            if (clothingItem.SubCategory == subCategory) {
                itemList.Add((ShopItem)clothingItem);
            }
        }

        return itemList;
    }

    /// <summary>
    /// Every Furniture-category item must be a ShopFurnitureItem for the cast. Zero-cost items are
    /// dropped unless the subcategory is Findable or showFindable is set, and ownedOnly keeps items
    /// with unplaced owned copies, the same test as IsFreeItem.
    /// </summary>
    public List<ShopItem> AllItemsForSubCategory(FurnitureSubCategories subCategory, bool ownedOnly = false, bool showFindable = false)
    {
        List<ShopItem> itemList = new List<ShopItem>();

        foreach (var item in AllItemsForCategory(ItemCategories.Furniture)) {

            // ignore findable for "other" section
            if (subCategory != FurnitureSubCategories.Findable) {
                if (item.ItemCost.CostAmount == 0 && !showFindable) {
                    continue;
                }
            }

            ShopFurnitureItem furnitureItem = (ShopFurnitureItem)item;

            if (furnitureItem.SubCategory == subCategory) {

                if (ownedOnly) {
                    if (GetItemPlacedCount(furnitureItem) < GetItemOwnedCount(furnitureItem)) {
                        itemList.Add((ShopItem)furnitureItem);
                    }
                }
                else {
                    itemList.Add((ShopItem)furnitureItem);
                }
            }
        }

        return itemList;
    }

    /// <summary>
    /// Matches MinimumLevel exactly, whereas GetRandomItem and AllPurchasableItems accept any level
    /// at or below.
    /// </summary>
    public List<ShopItem> AllItemsForMinimumLevel(int level)
    {
        List<ShopItem> itemList = new List<ShopItem>();

        var items = this.shopItems.Where(x => x.MinimumLevel == level);

        foreach (var item in items) {
            itemList.Add(item);
        }

        return itemList;
    }

    /// <summary>
    /// Sums owned counts over catalog items only, so records whose identifier is not in shopItems
    /// add nothing.
    /// </summary>
    public int TotalItemsOwned()
    {
        int total = 0;

        foreach (var item in this.shopItems) {
            total += GetItemOwnedCount(item);
        }

        return total;
    }

    public enum ItemCategories
    {
        None = -1, Currency = 0,
        Furniture = 1,
        Clothes = 2,
        House = 3,
        Hat = 4
    }

    public enum ClothingSubCategories
    {
        Hats = 0,
        Shirts = 1,
        Miscellaneous = 2
    }

    public enum FurnitureSubCategories
    {
        Findable = 0,
        CatItems = 1,
        Electrical = 2,
        Greenery = 3,
        Miscellaneous = 4,
        Outdoor = 5,
        Seating = 6,
        Shelving = 7,
        Tables = 8,
        WallItems = 9,
        Any = 10
    }

    public enum HouseSubCategories
    {
        Flooring = 0,
        Wallpaper = 1,
        Woodwork = 2
    }

    /// <summary>
    /// The dialogue text is fixed per event and does not depend on shopItem; with no current event
    /// only the store panel opens, and kitty is only checked for null.
    /// </summary>
    public void IntroduceShopItem(KittyItem kitty, ShopItem shopItem)
    {
        if (kitty == null || shopItem == null) {
            return;
        }

        SpecialEvent currentEvent = SpecialEventManager.Instance.GetCurrentEvent();

        CandyStorePanel panel = Singleton<PanelManager>.Instance.GetPanel<CandyStorePanel>();
        panel.ShowWithSelectedItem(shopItem);

        if (currentEvent != null && currentEvent.EventCategory == SpecialEventManager.EventCategory.Halloween) {
                
			DialoguePanel dialoguePanel = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
			DialoguePanel.DialogueCharacters dialogueType = DialoguePanel.DialogueCharacters.Nosfurratu;
			DialogueComponent dialogue = new DialogueComponent
			{
				expression = DialoguePanel.Expressions.Neutral,
				text = Translation.Get("IAP/PurchasedCoffinBed/Description")
			};

        	dialoguePanel.ShowDialogue(dialogueType, dialogue, () => { }, true);
        }

        if (currentEvent != null && currentEvent.EventCategory == SpecialEventManager.EventCategory.Christmas)
        {
                
            DialoguePanel dialoguePanel = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
            DialoguePanel.DialogueCharacters dialogueType = DialoguePanel.DialogueCharacters.SantaPaws;
            DialogueComponent dialogue = new DialogueComponent
            {
                expression = DialoguePanel.Expressions.Neutral,
                text = Translation.Get("IAP/PurchasedSantaSleigh/Description")
            };
                
            dialoguePanel.ShowDialogue(dialogueType, dialogue, () => { }, true);
        }
    }

    /// <summary>
    /// Shows either a new unlock panel or, when itemName is non-null, the placement panel, both for
    /// the item with CoffinBed's ID, and reports analytics in every case, even with no panel. Owned
    /// counts are not changed here, and First throws if the catalog lacks that ID.
    /// </summary>
    public void AddCoffin(string iapStoreName, string itemName, bool showUnlockPanel = false)
    {
        if (showUnlockPanel)
        {
            // Instantiate creates a new copy of the registered panel under ScalarParent instead of
            // reusing it.
            UnlockSpecialPanel panel = GameObject.Instantiate(Singleton<PanelManager>.Instance.GetPanel<UnlockSpecialPanel>(), Singleton<PanelManager>.Instance.ScalarParent);
            panel.ConfigureShopItem(shopItems.First(x => x.ItemId == "00112a"), StoryMomentManager.Instance.AllTutorialGroupsCompleted(), false, false, true);
            panel.Show();
        }
        else if(itemName != null) {

            ExplorationFurniturePanel explorationFurniturePanel = Singleton<PanelManager>.Instance.GetPanel<ExplorationFurniturePanel>();
            explorationFurniturePanel.Show(shopItems.First(x => x.ItemId == "00112a") as ShopFurnitureItem, delegate {
                MKLog.Log("Furniture Placement Complete.", null);
            });
        }

        Dictionary<string, object> eventProperties = new Dictionary<string, object> { { "type", "Furniture" }, { "Furniture_name", "Coffin" }, { "iapStoreName", iapStoreName }, { "itemName", itemName } };
        MKAnalytics.ReportKittyEvent("special_offer_coffin_acquired", eventProperties);
    }

    /// <summary>
    /// Analytics is reported first; unless ignoreDialogues is set, the translated message is shown
    /// with its {name} and {catButtonSprite} placeholders filled in.
    /// </summary>
    public void AddCoffinToInventory(string iapStoreName, string itemName, bool ignoreDialogues = false)
    {
        Dictionary<string, object> eventProperties = new Dictionary<string, object> { { "type", "Furniture" }, { "Furniture_name", "Coffin" }, { "iapStoreName", iapStoreName }, { "itemName", itemName } };
        MKAnalytics.ReportKittyEvent("special_offer_coffin_acquired", eventProperties);

        if (!ignoreDialogues) {

            var dialoguePanel = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
                
            dialoguePanel.ShowDialogue(DialoguePanel.DialogueCharacters.Jude, new DialogueComponent
                {
                    expression = DialoguePanel.Expressions.Neutral,
                    text = SpecialItemAddedToCollectionText,
                    term = SpecialItemAddedToCollectionTerm,
                    keywords = new Translation.KeyWordReplacement[] { 
						new Translation.KeyWordReplacement { key = "{name}", value = "Coffin" },
						new Translation.KeyWordReplacement { key = "{catButtonSprite}", value = "\n<size=100><sprite name=\"CatButton\"></size>"} }
                },
				null,
                true);
        }
    }

    /// <summary>
    /// Same flow as AddCoffin for the item with SantaSleigh's ID, except that the unlock panel
    /// shows when ignoreDialogues is false, and source is reported as iapStoreName.
    /// </summary>
    public void AddChristmasFurniture(string source, string itemName, bool ignoreDialogues = false)
    {
        if (!ignoreDialogues)
        {
            UnlockSpecialPanel panel = GameObject.Instantiate(Singleton<PanelManager>.Instance.GetPanel<UnlockSpecialPanel>(), Singleton<PanelManager>.Instance.ScalarParent);
            panel.ConfigureShopItem(shopItems.First(x => x.ItemId == "00117a"), StoryMomentManager.Instance.AllTutorialGroupsCompleted(), false, false, true);
            panel.Show();
        }
        else if (itemName != null)
        {
            ExplorationFurniturePanel explorationFurniturePanel = Singleton<PanelManager>.Instance.GetPanel<ExplorationFurniturePanel>();
            explorationFurniturePanel.Show(shopItems.First(x => x.ItemId == "00117a") as ShopFurnitureItem, delegate {
                MKLog.Log("Furniture Placement Complete.", null);
            });
        }

        Dictionary<string, object> eventProperties = new Dictionary<string, object>
        {
            { "type", "Furniture" },
            { "Furniture_name", "Sleigh" },
            { "iapStoreName", source },
            { "itemName", itemName }
        };
        MKAnalytics.ReportKittyEvent("special_offer_sleigh_acquired", eventProperties);
    }

    #endregion

}

/// <summary>
/// Serialized record stored in the JSON array under prefsKey, with identifier matching
/// ShopItem.ItemId; the reconcile and placement paths raise ownedCount to at least placedCount.
/// </summary>
[System.Serializable]
public class Item
{
    public string identifier;
    public int ownedCount;
    public int placedCount;

    public Item(string identifier, int ownedCount = 0, int placedCount = 0)
    {
        this.identifier = identifier;
        this.ownedCount = ownedCount;
        this.placedCount = placedCount;
    }
}
