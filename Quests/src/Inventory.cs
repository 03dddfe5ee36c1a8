/*
 * Generic list of unique items kept in player prefs as JSON under a key chosen at load time.
 * LoadItems must run first, because it sets the key and creates the list that every other member
 * uses.
 */
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;

public class Inventory<U> : IItem<U>
{
    // protected properties
    protected string prefsKey;
    protected List<U> items;

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public List<U> GetItems()
    {
        // Returns the live list, not a copy; changes made through it are not stored until
        // SaveItems runs.
        return items;
    }

    #endregion

    // -----------------------------------------------------------------------------------------------------------------
    #region IItem implementation

    public List<U> LoadItems(string prefsKey)
    {
        this.prefsKey = prefsKey;

        if (!MKPlayerPrefs.HasKey(prefsKey))
        {
            items = new List<U>();
        }
        else
        {
            string jsonString = MKPlayerPrefs.GetString(prefsKey, string.Empty);
            items = new List<U>(JsonHelper.FromJson<U>(jsonString));
            // The loaded list is written straight back, so the stored string is replaced by a
            // fresh serialization of what was read.
            SaveItems();
        }

        return items;
    }

    public bool ContainsItem(U item)
    {
        return items.Contains(item);
    }

    public void AddItem(U item)
    {
        // Duplicates are ignored, so adding the same item twice keeps one copy and skips the save.
        if (ContainsItem(item))
        {
            return;
        }

        items.Add(item);
        SaveItems();
    }

    public void SaveItems()
    {
        string jsonString = JsonHelper.ToJson<U>(items.ToArray());
        MKPlayerPrefs.SetString(prefsKey, jsonString);
        MKPlayerPrefs.Save();
    }

    #endregion
}
