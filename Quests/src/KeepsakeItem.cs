/*
 * Keepsake collectable whose sprites load from Keepsakes/ and whose unlock state is stored in
 * KeepsakeInventory by id.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Keepsake Item.asset", menuName = "KittyKeeper/KeepsakeItems/Keepsake")]
public class KeepsakeItem : CollectableItem
{
    public override string ResourceLocation
    {
        get
        {
            return "Keepsakes/";
        }
    }
    public override string ResourceThumbsLocation
    {
        get
        {
            return "Keepsakes/Thumbs/";
        }
    }

    public override bool Unlocked
    {
        get
        {
            // When a KeepsakesManager exists, its DebugUnlockAll flag reports every keepsake as
            // unlocked. Without one, only the inventory is consulted.
            if (KeepsakesManager.Instance != null)
                return KeepsakesManager.Instance.DebugUnlockAll ||
                    KeepsakeInventory.Instance.GetItems().Contains(id);

            return KeepsakeInventory.Instance.ContainsItem(id);
        }
        set
        {
            if (value)
                KeepsakeInventory.Instance.AddItem(id);
            else
                KeepsakeInventory.Instance.RemoveItem(id);
        }
    }
}
