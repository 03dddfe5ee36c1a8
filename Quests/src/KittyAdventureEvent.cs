/*
 * Defines an asset-backed adventure event: its id, title, type, subject, length in hours and a
 * list of tiers, each pairing a leaderboard reward goal with a ribbon gift type. It also builds
 * two preference keys from the id.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New KittyAdventureEvent.asset", menuName = "KittyKeeper/KittyAdventures/KittyAdventureEvent")]
public class KittyAdventureEvent : ScriptableObject
{
    public enum AdventureEventType
    {
        Leaderboard
    }

    public string eventId;
    public string eventTitle;
    public AdventureEventType eventType;
    public string eventSubject;
    [Tooltip("Event duration in hours")]
    public int eventDuration;

    public List<KittyAdventureTier> tiers;

    /// <summary>
    /// With eventId "spring" this yields "AdventureEvent_spring", and CompletedEventPrefsKey wraps
    /// it as "Completed_AdventureEvent_spring".
    /// </summary>
    public string EventPrefsKey { get { return string.Format("AdventureEvent_{0}", eventId); } }
    public string CompletedEventPrefsKey { get { return string.Format("Completed_{0}", EventPrefsKey); } }
}

[System.Serializable]
public class KittyAdventureTier
{
    public KittyAdventuresManager.RewardGoal rewardGoal;
    public KittyAdventuresManager.RibbonGiftType ribbonGiftType;
}
