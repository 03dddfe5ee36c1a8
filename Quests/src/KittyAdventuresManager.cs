/*
 * Keeps one current adventure event with start and end times, the reward lists, and a ribbon count
 * stored in player prefs. Awake loads the ribbon count and starts the first configured event at
 * the current server time. SetAdventureEvent stores the start and end as strings, and the getters
 * parse them back. Each frame, Update clears the event once IsAdventureEventActive turns false,
 * which leaves both dates null until another event is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KittyAdventuresManager : Singleton<KittyAdventuresManager>
{
    [Header("Adventure dates")]
    [SerializeField]
    private string startDate;
    [SerializeField]
    private string endDate;

    [Header("Adventure events")]
    [SerializeField]
    private List<KittyAdventureEvent> adventureEvents;

    [Header("Rewards")]
    [SerializeField]
    private List<KittyItem> kittyRewards;
    [SerializeField]
    private List<ShopItem> furnitureRewards;
    [SerializeField]
    private List<ShopHatItem> hatRewards;

    [Header("Ribbon amount")]
    [SerializeField]
    private Observable<int> ribbonAmount;
    private const string prefsKey = "KittyAdventures_RibbonAmount";

    [Header("Ribbon awards")]
    public List<GiftBox> giftBoxes;

    #region Getters

    public DateTime StartDate { get { return Convert.ToDateTime(startDate); } }
    public DateTime EndDate { get { return Convert.ToDateTime(endDate); } }
    /// <summary>
    /// Falls back to a fresh empty list so callers can iterate without a null check; adding to that
    /// fallback list stores nothing.
    /// </summary>
    public List<KittyAdventureEvent> AdventureEvents { get { return adventureEvents != null ? adventureEvents : new List<KittyAdventureEvent>(); } }
    public List<KittyItem> KittyRewards { get { return kittyRewards; } }
    public List<ShopItem> FurnitureRewards { get { return furnitureRewards; } }
    public List<ShopHatItem> HatRewards { get { return hatRewards; } }
    public KittyAdventureEvent CurrentAdventureEvent { get; private set; }
    public bool CanShowAdventureEvent { get { return StoryMomentManager.Instance.AllTutorialGroupsCompleted(); } }
    /// <summary>
    /// Short-circuits before parsing the dates, so the null dates left by ClearAdventureEvent are
    /// never read here. It is also false while tutorial groups are incomplete, so in that case
    /// Update clears the event set in Awake on the first frame.
    /// </summary>
    public bool IsAdventureEventActive { get { return CanShowAdventureEvent && CurrentAdventureEvent != null && Utils.Date.GetServerTime() >= StartDate && Utils.Date.GetServerTime() <= EndDate; } }
    public Observable<int> RibbonAmount { get { return ribbonAmount; } set { ribbonAmount = value; } }

    #endregion

    #region Unity

    protected override void Awake()
    {
        base.Awake();
        // Replaces any inspector value with one backed by the prefsKey preference, starting at 0
        // when nothing is saved.
        ribbonAmount = new ObservablePrefInt(prefsKey, 0);

        // Needs at least one event in the inspector list; an empty list throws here.
        SetAdventureEvent(adventureEvents[0]);
    }

    #endregion

    public void SetAdventureEvent(KittyAdventureEvent adventureEvent)
    {
        CurrentAdventureEvent = adventureEvent;
        startDate = Utils.Date.GetServerTime().ToString();
        // The dates round-trip through culture-dependent strings read back by Convert.ToDateTime;
        // with eventDuration 48, the end lands 48 hours after the start.
        endDate = Utils.Date.GetServerTime().AddHours(adventureEvent.eventDuration).ToString();
    }

    public void ClearAdventureEvent()
    {
        CurrentAdventureEvent = null;
        startDate = null;
        endDate = null;
    }

    private void Update()
    {
        if (CurrentAdventureEvent != null && !IsAdventureEventActive)
        {
            ClearAdventureEvent();
        }
    }

    public enum RewardGoal
    {
        TopOne,
        TopThree,
        TopTen,
        Participation
    }

    public enum RibbonGiftType
    {
        Participation,
        Small,
        Medium,
        Large
    }
}

[System.Serializable]
public struct GiftBox
{
    public KittyAdventuresManager.RibbonGiftType type;
    public int ribbonAmount;

    public KittyChestsManager.KittyChestType? GetChestType()
    {
        switch(type)
        {
            case KittyAdventuresManager.RibbonGiftType.Small:
                return KittyChestsManager.KittyChestType.Small;
            case KittyAdventuresManager.RibbonGiftType.Medium:
                return KittyChestsManager.KittyChestType.Medium;
            case KittyAdventuresManager.RibbonGiftType.Large:
                return KittyChestsManager.KittyChestType.Large;
        }
        // Participation maps to no chest type, so callers get null for it.
        return null;
    }
}
