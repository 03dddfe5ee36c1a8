/*
 * String inventory for lures; the most recently constructed instance becomes the static Instance.
 */
using TorvaRa;
using UnityEngine;

public class LuresInventory : Inventory<string>
{
    // public properties
    public static LuresInventory Instance { get; private set; }

    public LuresInventory()
    {
        Instance = this;
    }
}
