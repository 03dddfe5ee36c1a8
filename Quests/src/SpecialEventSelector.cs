/*
 * Ties an object either to one specific special event or to a whole event category. From a list of
 * such objects, it picks the one that applies to a given event. FindMatch checks single-event
 * selectors for an exact match first and falls back to category selectors only after that, so a
 * specific binding wins over a category binding. Within each pass, the first match in list order
 * is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorvaRa.SpecialEvents;

[Serializable]
public class SpecialEventSelector
{
    // this class determines whether an object (item selector) is selectable for a special event/event category
    // selectable objects expose it through the interface SpecialEventSelectableInterface

    [SerializeField]
    private SpecialEventManager.EventCategory eventCategory;

    [SerializeField]
    private SpecialEvent oneTimeSpecialEvent;

    public SpecialEventManager.EventCategory EventCategory
    {
        get { return eventCategory; }
    }

    public SpecialEvent OneTimeSpecialEvent
    {
        get { return oneTimeSpecialEvent; }
    }

    public bool IsEventCategory
    {
        // Category None means no category, so a selector can be single-event, category, both, or
        // neither.
        get { return eventCategory != SpecialEventManager.EventCategory.None; }
    }

    public bool IsSingleEvent
    {
        get { return oneTimeSpecialEvent != null; }
    }

    /// <summary>
    /// When both are set, the category wins: its event list is returned and the single event is
    /// ignored. When neither is set, a new empty list is returned.
    /// </summary>
    public List<SpecialEvent> GetEventsInCategory()
    {
        if (IsEventCategory)
        {
            return SpecialEventManager.Instance.GetEventsOfCategory(eventCategory);
        }
        else if (IsSingleEvent)
        {
            var events = new List<SpecialEvent>();
            events.Add(oneTimeSpecialEvent);
            return events;
        }
        else
        {
            return new List<SpecialEvent>();
        }
    }    

    public static bool CheckForMatch(List<SpecialEventSelectableInterface> selectors, SpecialEvent specialEvent)
    {
       return FindMatch(selectors, specialEvent) != null;
    }

    public static T FindMatch<T>(List<T> selectors, SpecialEvent specialEvent) where T : SpecialEventSelectableInterface
    {
        // A null event or an empty list returns default(T) without searching.
        if (specialEvent == null || selectors.Count < 1)
        {
            return default(T);
        }

        // The filter skips null entries before it reads x.SpecialEventSelector, so a null
        // entry in the list is passed over rather than throwing.
        var singlesEnum = from x in selectors where x != null && x.SpecialEventSelector.IsSingleEvent select x;

        foreach (var selector in singlesEnum)
        {
            if (selector.SpecialEventSelector.OneTimeSpecialEvent == specialEvent)
            {               
                return selector;
            }
        }

        // Reached only when no single-event selector matched. So for an event covered by both
        // kinds, the single-event entry is chosen.
        var eventsEnum = from x in selectors where x != null && x.SpecialEventSelector.IsEventCategory select x;

        foreach (var selector in eventsEnum)
        {
            if (selector.SpecialEventSelector.EventCategory == specialEvent.EventCategory)
            {                   
                return selector;
            }
        }

        return default(T);
    }
}
