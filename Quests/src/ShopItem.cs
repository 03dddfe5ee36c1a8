/*
 * Base asset for anything sold in the shop, holding its ID, cost, multipliers, level requirement
 * and store availability windows. Subclasses set the category through SetCategory, which runs when
 * the asset wakes, and may override the sprites and the translation key pattern. A daily reward
 * can grant an item before the player reaches its minimum level, and Quantity and ItemLocked both
 * handle that case specially. Ownership and placement counts come from ItemManager and from the
 * rooms in HouseController.
 */
using System;
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;


public abstract class ShopItem : ScriptableObject, iAvailabilityItemChecking
{
    [Header("Properties")]
    [SerializeField] protected string itemId;

    [SerializeField] protected string itemName;

    [SerializeField] protected ShopItemCost itemCost;

    [Header("Coin Multiplier")]
    [SerializeField] protected float coinMultiplier = 0.0f;

    [Header("XP Multiplier")]
    [SerializeField] protected float xpMultiplier = 0.0f;

    protected LocationItem location;

    /// <summary>
    /// Stays None until Awake calls the subclass's SetCategory.
    /// </summary>
    protected ItemManager.ItemCategories itemCategory=ItemManager.ItemCategories.None;

    [Header("Requirements")]
    [SerializeField] protected int quantity = 1;

    [SerializeField] protected int minimumLevel;

    public bool dailyRewardUnlocked = false;

    [SerializeField] protected bool priorityUnlock;

    [SerializeField] private bool specialEventItem;

    [SerializeField] private string specialEventId;

    [SerializeField] private bool kittyAdventuresItem;

    public string ItemId => itemId;

    public string ItemName => Translation.Get(NameTerm);

    public string ItemNameAsUniqueID => itemName;

    /// <summary>
    /// A format pattern; ShopHatItem fills {0} and {1}, and ItemName translates whatever this
    /// returns.
    /// </summary>
    public virtual string NameTerm => "ShopItems/{0}/{1}/Name";
    


    public ShopItemCost ItemCost => itemCost;

    public float CoinMultiplier => coinMultiplier;

    public float XpMultiplier => xpMultiplier;

    public LocationItem Location
    {
        get => location;
        set => location = value;

    }

    public virtual int Quantity
    {
        get
        {
            // An item unlocked early by a daily reward reports a quantity of 1 until the player
            // reaches the minimum level.
            if (PlayerLevel.Instance.Level < minimumLevel && dailyRewardUnlocked)
                return 1;

            return quantity;
        }
    }

    public ItemManager.ItemCategories ItemCategory => itemCategory;

    public int MinimumLevel => minimumLevel;

    public bool IsNew { get; set; }

    public virtual Sprite SpriteThumbnail
    {
        get
        {
            return SpriteLookup.GetResourceSprite("ShopItemImages/Thumbs/" + itemId);
        }
    }

    public virtual Sprite Sprite
    {
        get
        {
            return SpriteLookup.GetResourceSprite("ShopItemImages/" + itemId);
        }
    }

    /// <summary>
    /// There is a setting to disable locked items on certain room types if the item is placed.
    /// We need to check the placed count instead of just level ist
    /// </summary>
    public bool ItemLocked
    {
        // Example below the minimum level: with 1 owned and 0 placed the item is unlocked, and
        // once it is placed, placed equals owned and it locks again until the level is reached.
        get
        {
            //if player has obtained it via dailyreward, it might be unlocked extern, then we check for all available furniture placed
            if (dailyRewardUnlocked && PlayerLevel.Instance.Level < minimumLevel && ItemManager.Instance.GetItemPlacedCount(this) < ItemManager.Instance.GetItemOwnedCount(this))
                return false;

            return PlayerLevel.Instance.Level < minimumLevel;
        }
    }

    public bool PriorityUnlock => priorityUnlock;



    public bool IsSpecialEventItem => specialEventItem;

    public string SpecialEventId => specialEventId;

    public bool IsKittyAdventuresItem => kittyAdventuresItem;

    public void DailyRewardUnlocked()
    {
        dailyRewardUnlocked = true;
        // Sets the flag that Quantity and ItemLocked check, and records one owned copy through
        // ItemManager.
        ItemManager.Instance.SetItemOwned(this, 1, true);
    }

    public int GetCount()
    {
        int count = 0;

        // Counts copies loaded in rooms by matching ItemId; rooms with no furniture data or no
        // loaded items add nothing.
        foreach (RoomManager rm in HouseController.Instance.AllRooms())
        {
            if (rm.RoomFurniture == null)
                continue;

            if(rm.RoomFurniture.LoadedItems.Count == 0)
                continue;

            // inefficient, but this loop doesn't get run very much
            foreach (FurnitureItem fi in rm.RoomFurniture.LoadedItems)
            {
                if (fi.Data.ItemId == itemId)
                {
                    ++count;
                }
            }
        }

        return count;
    }

    void Awake()
    {
        SetCategory();
    }

    [SerializeField] private List<AvailabilityItem> availabilityItems;

    public List<AvailabilityItem> AvailabilityItems
    {
        get
        {
            // Created on first access, so callers never receive null even when the asset has no
            // serialized list.
            if (availabilityItems == null)
            {
                availabilityItems = new List<AvailabilityItem>();
            }

            return availabilityItems;
        }
    }

    public bool AvailableInStore()
    {
        // Checks the availability windows at the time returned by Utils.Date.GetServerTime;
        // AvailableInStoreAt checks any given moment.
        DateTime time = Utils.Date.GetServerTime();

        return AvailabilityItem.CheckAvailablitiesAt(AvailabilityItems, time);
    }

    public bool AvailableInStoreAt(DateTime dateTime)
    {
        return AvailabilityItem.CheckAvailablitiesAt(AvailabilityItems, dateTime);
    }

    public bool AddAvailability(AvailabilityItem availabilityItem)
    {
        return AvailabilityItem.AddAvailability(AvailabilityItems, availabilityItem);
    }

    protected abstract void SetCategory();
}
