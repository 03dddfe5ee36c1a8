using System;
using System.Collections.Generic;
using System.Linq;
using TorvaRa;
using UnityEngine;

/// <summary>
/// The chests to find on the mystery islands, one slot per island. Each found chest holds kitty
/// cards. The slots are refilled once a day. The last two are bonus slots, locked until bought.
/// </summary>
public class KittyChestsManager : Singleton<KittyChestsManager>
{
    public enum KittyChestType
    {
        Small,
        Medium,
        Large
    }

    /// <summary>
    /// Locate: still to be found on its island.
    /// </summary>
    public enum ChestFoundStates
    {
        Locate,
        Found,
        Locked
    }

    [Serializable]
    public struct KittyChestItem
    {
        public KittyChestType chestType;
        public ChestFoundStates foundState;
    }

    private const string foundChestsKey = "KittyChestsManager_FoundChests";
    private const string lockedChestsCountKey = "KittyChestsManager_LockedChestsCount";
    private const string gatherDateKey = "KittyChestsManager_GatherDate";
    private const int gatherHours = 24;
    private const int bonusChestSlot1 = 3;
    private const int bonusChestSlot2 = 4;

    // Slots 3 and 4 belong to Treasure Trail and Mount Meow (see PurchaseManager.AddChestSlot).
    private static readonly List<ChestFoundStates> defaultChestFoundStates = new List<ChestFoundStates>
    {
        ChestFoundStates.Locate, ChestFoundStates.Locate, ChestFoundStates.Locate, ChestFoundStates.Locked, ChestFoundStates.Locked
    };

    private List<KittyChestItem> foundChests;
    private ObservablePrefInt lockedChestsCount;
    private ObservablePrefDateTime gatherDate;

    public List<KittyChestItem> FoundChests
    {
        get { return foundChests; }
    }

    public List<ChestFoundStates> DefaultChestFoundStates
    {
        get { return defaultChestFoundStates; }
    }

    public ObservablePrefInt LockedChestsCount
    {
        get { return lockedChestsCount; }
    }

    /// <summary>
    /// The slot the next chest found goes into: the first still to locate, else the first locked
    /// one (to be bought), else the slot count when every chest has been found.
    /// </summary>
    public int FoundIndex
    {
        get
        {
            int index = foundChests.FindIndex(x => x.foundState == ChestFoundStates.Locate);
            if (index < 0)
            {
                index = foundChests.FindIndex(x => x.foundState == ChestFoundStates.Locked);
            }
            return index < 0 ? foundChests.Count : index;
        }
    }

    public bool HasPurchasedBonusChestSlot1
    {
        get { return foundChests[bonusChestSlot1].foundState != ChestFoundStates.Locked; }
    }

    public bool HasPurchasedBonusChestSlot2
    {
        get { return foundChests[bonusChestSlot2].foundState != ChestFoundStates.Locked; }
    }

    protected override void Awake()
    {
        base.Awake();

        lockedChestsCount = new ObservablePrefInt(lockedChestsCountKey, defaultChestFoundStates.Count(x => x == ChestFoundStates.Locked));
        // Never gathered: the first check resets the chests at once.
        gatherDate = new ObservablePrefDateTime(gatherDateKey, DateTime.MinValue);

        foundChests = MKPlayerPrefs.HasKey(foundChestsKey)
            ? JsonHelper.FromJson<KittyChestItem>(MKPlayerPrefs.GetString(foundChestsKey)).ToList()
            : defaultChestFoundStates.Select(x => new KittyChestItem { chestType = KittyChestType.Small, foundState = x }).ToList();
    }

    public bool CanGatherChests()
    {
        return Utils.Date.GetServerTime() >= gatherDate.Value;
    }

    public string GatherDateTimeFormat()
    {
        return Utils.Date.TimeFormat(gatherDate.Value - Utils.Date.GetServerTime());
    }

    /// <summary>
    /// Every chest is to be found again, apart from bonus slots still locked, and the next reset
    /// is a day away.
    /// </summary>
    public void ResetChests()
    {
        for (int i = 0; i < foundChests.Count; i++)
        {
            foundChests[i] = new KittyChestItem
            {
                chestType = KittyChestType.Small,
                foundState = foundChests[i].foundState == ChestFoundStates.Locked ? ChestFoundStates.Locked : ChestFoundStates.Locate
            };
        }

        gatherDate.Value = Utils.Date.GetServerTime().AddHours(gatherHours);
        SaveKittyChests();
    }

    /// <summary>
    /// Puts a chest found exploring into the next slot to locate; with none left it is not kept.
    /// </summary>
    public void UpdateChest(KittyChestItem chestItem)
    {
        int index = FoundIndex;
        if (index >= foundChests.Count || foundChests[index].foundState != ChestFoundStates.Locate)
        {
            return;
        }

        foundChests[index] = chestItem;
        SaveKittyChests();
    }

    /// <summary>
    /// Starts the purchase of a bonus slot; PurchaseManager opens the slot when the store pays.
    /// </summary>
    public void UnlockChest(int index)
    {
        IAPItem slotItem = index == bonusChestSlot1 ? PurchaseManager.Instance.chestSlot1 : index == bonusChestSlot2 ? PurchaseManager.Instance.chestSlot2 : null;
        if (slotItem == null)
        {
            return;
        }

        MKIAPManager.PurchaseItem(slotItem.friendlyID, null);
    }

    public void SaveKittyChests()
    {
        MKPlayerPrefs.SetString(foundChestsKey, JsonHelper.ToJson(foundChests.ToArray()));
        MKPlayerPrefs.Save();
    }

    /// <summary>
    /// Distinct cards: one for a small chest, two for a medium and three for a large.
    /// </summary>
    public List<KittyCard> GetCardsForGivenChestType(KittyChestType chestType)
    {
        return PickCards(KittyCardManager.Instance.GetCardList(KittyCardManager.KittyCardSort.None, null), chestType);
    }

    /// <summary>
    /// As GetCardsForGivenChestType, but only cards Jude can be given, for the tutorial.
    /// </summary>
    public List<KittyCard> GetCardsThatMatchJude(KittyChestType chestType)
    {
        List<CustomKittyAttributes> jude = new List<CustomKittyAttributes> { PlayerKitties.Instance.Jude };
        return PickCards(KittyCardManager.Instance.GetCardList(KittyCardManager.KittyCardSort.None, x => KittyCardManager.Instance.FilteredList(x, jude).Count > 0), chestType);
    }

    private static List<KittyCard> PickCards(List<KittyCard> cards, KittyChestType chestType)
    {
        cards.Shuffle();
        return cards.Take((int)chestType + 1).ToList();
    }

    public Sprite GetSpriteForChestType(KittyChestType chestType, string path)
    {
        return SpriteLookup.GetResourceSprite(path + chestType);
    }

    public Sprite GetOpenSpriteForChestType(KittyChestType chestType, string path)
    {
        return SpriteLookup.GetResourceSprite(path + chestType + "_Open");
    }
}
