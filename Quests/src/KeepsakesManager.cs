/*
 * Keeps one KeepsakesManager alive, since a later one destroys its own GameObject in Awake. It
 * exposes the suitcase prefabs, returns the base class's Items as Keepsakes, backs its Inventory
 * with KeepsakeInventory, and adds a debug toggle bound to DebugUnlockAll.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeepsakesManager : CollectableManager
{
    public static KeepsakesManager Instance { get; private set; }

    #region Suitcase
    [Header("Suitcase")]
    [SerializeField]
    private Suitcase closedSuitcasePrefab;
    [SerializeField]
    private Suitcase openSuitcasePrefab;

    public Suitcase ClosedSuitcasePrefab { get { return closedSuitcasePrefab; } }
    public Suitcase OpenSuitcasePrefab { get { return openSuitcasePrefab; } }
    #endregion

    public List<CollectableItem> Keepsakes { get { return Items; } }
    public override Inventory<string> Inventory { get { return KeepsakeInventory.Instance; } }

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        // Only the surviving instance registers the toggle.
        DebugMenu.Instance.SetToggle("KeepsakesToggle", "Unlock All Keepsakes", DebugUnlockAll, (bool value) => { DebugUnlockAll = value; });
    }

    public override string GetCollectableType()
    {
        return "KeepsakeCollectable";
    }
}
