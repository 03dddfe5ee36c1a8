/*
 * String inventory for toys; the most recently constructed instance becomes the static Instance.
 */
using TorvaRa;
using UnityEngine;

public class ToyInventory : Inventory<string>
{
    // public properties
    public static ToyInventory Instance { get; private set; }

    public ToyInventory()
    {
        Instance = this;
    }
}
