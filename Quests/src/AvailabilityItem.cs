using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One window, start to end inclusive, in which an item is sold.
/// </summary>
[Serializable]
public class AvailabilityItem
{
    [SerializeField]
    private JsonDateTime startDate;

    [SerializeField]
    private JsonDateTime endDate;

    /// <summary>
    /// An item with no windows is always available; otherwise one window must hold dateTime.
    /// </summary>
    public static bool CheckAvailablitiesAt(List<AvailabilityItem> availabilityItems, DateTime dateTime)
    {
        return availabilityItems.Count == 0 || availabilityItems.Any(x => x != null && dateTime >= x.startDate && dateTime <= x.endDate);
    }

    /// <summary>
    /// False, and nothing added, for a null window or one with the same dates as a listed one.
    /// </summary>
    public static bool AddAvailability(List<AvailabilityItem> availabilityItems, AvailabilityItem availabilityItem)
    {
        if (availabilityItem == null || availabilityItems.Any(x => x != null && x.startDate.value == availabilityItem.startDate.value && x.endDate.value == availabilityItem.endDate.value))
        {
            return false;
        }

        availabilityItems.Add(availabilityItem);
        return true;
    }
}
