/*
 * String inventory for keepsakes. Each new instance becomes the static Instance, and RemoveItem
 * deletes an entry and saves, doing nothing when the entry is absent.
 */
using TorvaRa;
using UnityEngine;

public class KeepsakeInventory : Inventory<string>
{
    // public properties
    public static KeepsakeInventory Instance { get; private set; }

    public KeepsakeInventory()
    {
        Instance = this;
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public void RemoveItem(string item)
    {
        if (!items.Contains(item))
        {
            return;
        }

        items.Remove(item);
        SaveItems();
    }

    #endregion
}
