/*
 * Describes one dated event as an asset: its category, level gate, theme, story trigger, special
 * offer and reward givers, with start and end dates that server values replace once
 * UpdateWithServerDates has stored them. SpecialEventManager works out from this object whether
 * the event is active, started or complete and how long it has left. The dates it uses are the
 * ones StartDate and EndDate return. Reward lookups hand the rewardGivers list to the same
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaRa.Networking;
using UnityEngine;

/// <summary>
/// One dated event (a Halloween, a Christmas...): its dates, theme, special offer and the rewards
/// it gives. The server's config can move the dates; EditorDate keeps the asset's own.
/// </summary>
public class SpecialEvent : ScriptableObject
{
    [SerializeField]
    private SpecialEventManager.EventCategory eventCategory;

    [SerializeField]
    private int minimumLevel;

    [SerializeField, Tooltip("Theme asset name under Resources/SpecialEvents/Themes")]
    private string themeName;

    [SerializeField]
    private StoryMomentManager.AnytimeMomentTriggers anyTimeMomentTrigger;

    [Header("Dates, until the server gives its own")]
    [SerializeField]
    private JsonDateTime startDate;

    [SerializeField]
    private JsonDateTime endDate;

    [Header("Special offer")]
    [SerializeField]
    private IAPItem specialOfferIAP;

    [SerializeField]
    private KittyItem specialOfferPackageCat;

    [SerializeField]
    private List<SpecialEventRewardGiver> rewardGivers = new List<SpecialEventRewardGiver>();

    /// <summary>
    /// Both stay null until a server date arrives. They are kept across calls, so a later config
    /// that lacks a date leaves the earlier server value in place.
    /// </summary>
    private DateTime? serverStartDate;
    private DateTime? serverEndDate;

    public string Identifier
    {
        // The asset's own name is the key, so renaming the asset changes the event's identity.
        get { return name; }
    }

    public string Title
    {
        get { return Translation.Get("SpecialEvents/{0}/Title", name); }
    }

    public SpecialEventManager.EventCategory EventCategory
    {
        get { return eventCategory; }
    }

    public int MinimumLevel
    {
        get { return minimumLevel; }
    }

    public string ThemeName
    {
        get { return themeName; }
    }

    public StoryMomentManager.AnytimeMomentTriggers AnyTimeMomentTrigger
    {
        get { return anyTimeMomentTrigger; }
    }

    public IAPItem SpecialOfferIAP
    {
        get { return specialOfferIAP; }
    }

    public KittyItem SpecialOfferPackageCat
    {
        get { return specialOfferPackageCat; }
    }

    /// <summary>
    /// The debug menu's "ForceLocalTime": true ignores the server's dates.
    /// </summary>
    public bool EditorDate { get; set; }

    public DateTime StartDate
    {
        // EditorDate wins over any server date; otherwise the asset's serialized JsonDateTime is
        // used only while no server date is stored. For example, with EditorDate false and a
        // server start stored, the server value is returned.
        get { return EditorDate || serverStartDate == null ? (DateTime)startDate : serverStartDate.Value; }
    }

    public DateTime EndDate
    {
        get { return EditorDate || serverEndDate == null ? (DateTime)endDate : serverEndDate.Value; }
    }

    public TimeSpan TimeRemaining()
    {
        return SpecialEventManager.SpecialEventTimeRemaining(this);
    }

    public bool IsActiveAt(DateTime dateTime)
    {
        return SpecialEventManager.EventIsActive(this, dateTime);
    }

    /// <summary>
    /// Started once its story moment has been played.
    /// </summary>
    public bool IsStarted()
    {
        return SpecialEventManager.IsSpecialEventStarted(this);
    }

    public bool IsComplete()
    {
        return SpecialEventManager.IsSpecialEventComplete(this);
    }

    /// <summary>
    /// A date missing from the config leaves the one held before.
    /// </summary>
    public void UpdateWithServerDates(MKConfig.ConfigData configData)
    {
        // Without a config nothing changes, so both stored server dates remain.
        if (configData == null)
        {
            return;
        }

        // The ?? keeps the previous server date when the manager returns null, so a config missing
        // one date does not fall back to the asset's date.
        serverStartDate = SpecialEventManager.GetSpecialEventStartDateTimeFromServer(this) ?? serverStartDate;
        serverEndDate = SpecialEventManager.GetSpecialEventEndDateTimeFromServer(this) ?? serverEndDate;
    }

    public SpecialEventRewardGiver GetRewardGiver(SpecialEventReward specialEventReward)
    {
        // Null entries are skipped, and when several givers hold the same reward the first in the
        // list is returned.
        return rewardGivers.FirstOrDefault(x => x != null && x.SpecialEventReward == specialEventReward);
    }

    public bool HasReward(SpecialEventReward specialEventReward)
    {
        return GetRewardGiver(specialEventReward) != null;
    }

    public List<IReward<PlayerReward>> GetRewardsOfType(PlayerReward.Reward type, SpecialEventManager.RewardGiverType giverType = SpecialEventManager.RewardGiverType.None, ScriptableObject rewardGiver = null)
    {
        return SpecialEventManager.GetRewardsOfType(rewardGivers, type, giverType, rewardGiver);
    }

    /// <summary>
    /// The rewards found for certain at a location (chance 1), optionally only those not collected
    /// yet.
    /// </summary>
    public List<IReward<PlayerReward>> GetForcedRewards(LocationItem location, bool uncollectedOnly)
    {
        // A chance of at least 1 marks a guaranteed drop. When uncollectedOnly is false, the
        // short-circuit skips the collected check, so collected rewards are kept.
        List<SpecialEventRewardGiver> forced = rewardGivers.Where(x => x != null && x.Chance >= 1f && x.SpecialEventReward != null && (!uncollectedOnly || !SpecialEventManager.SpecialEventRewardWasCollected(x.SpecialEventReward))).ToList();
        // The filtered givers are looked up as exploration givers for this location, whatever
        // giver type they came from.
        return SpecialEventManager.GetRewardsForGiver(forced, SpecialEventManager.RewardGiverType.Exploration, location);
    }
}
