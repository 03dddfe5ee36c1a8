/*
 * String inventory for locations; the most recently constructed instance becomes the static
 * Instance.
 */
using TorvaRa;
using UnityEngine;

public class LocationInventory : Inventory<string>
{
    // public properties
    public static LocationInventory Instance { get; private set; }

    public LocationInventory()
    {
        Instance = this;
    }
}
