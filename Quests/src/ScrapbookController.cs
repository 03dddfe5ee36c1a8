/*
 * Scrapbook collectable manager backed by ScrapbookInventory. The first instance is kept; later
 * ones destroy their game object before registering the debug toggle that sets DebugUnlockAll.
 */
using UnityEngine;

public class ScrapbookController : CollectableManager {

    public static ScrapbookController Instance { get; private set; }

    public override Inventory<string> Inventory
    {
        get
        {
            return ScrapbookInventory.Instance;
        }
    }

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DebugMenu.Instance.SetToggle("ScrapbookToggle", "Unlock All Scraps", DebugUnlockAll,
                                     (bool value) => { DebugUnlockAll = value; });
    }


    public override string GetCollectableType()
    {
        return "ScrapbookCollectable";
    }
}
