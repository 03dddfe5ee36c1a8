/*
 * Groups UI objects that belong to one special event or event category, so that only the group
 * matching the current event is visible. UpdateThemeUI hides every group first and then shows the
 * one that SpecialEventSelector.FindMatch picks. With no event or no match, all groups stay
 * hidden.
 */
using System;
using System.Collections.Generic;
using TorvaRa.SpecialEvents;
using UnityEngine;

[Serializable]
public class ThemeUIGroup : SpecialEventSelectableInterface
{
    [SerializeField]
    private SpecialEventSelector specialEventSelector;

    [SerializeField]
    private List<GameObject> eventUI;

    // Special Event Selectable Interface

    public string Identifier
    {
        get
        {
            // A single event is checked before a category, in the same order FindMatch uses. The
            // result is only a label, built from the event asset's name or the category's enum
            // name.
            if (specialEventSelector.IsSingleEvent)
            {
                return specialEventSelector.OneTimeSpecialEvent.name;
            }
            else if (specialEventSelector.IsEventCategory)
            {
                return specialEventSelector.EventCategory.ToString();
            }

            return "Invalid Special Event Selector";
        }
    }

    public SpecialEventSelector SpecialEventSelector
    {
        get { return specialEventSelector; }
    }    

    public void Show(bool show)
    {
        foreach (var ui in eventUI)
        {
            if (ui != null)
            {
                ui.SetActive(show);
            }
        }
    }

    public static void UpdateThemeUI(List<ThemeUIGroup> themeUIGroups, SpecialEvent specialEvent)
    {
        if (themeUIGroups == null || themeUIGroups.Count < 1)
        {
            return;
        }

        foreach (var ui in themeUIGroups)
        {
            if (ui != null)
                ui.Show(false);
        }

        if (specialEvent == null)
        {
            return;
        }

        ThemeUIGroup themeUI = SpecialEventSelector.FindMatch(themeUIGroups, specialEvent);

        if (themeUI != null)
        {
            themeUI.Show(true);
        }
    }
}
