/*
 * Base for collectable catalogues: subclasses supply the backing inventory and a type name, and
 * the base looks items up by ID and reports which IDs are collected.
 */
using TorvaRa;
using System.Collections.Generic;
using UnityEngine;

public abstract class CollectableManager : MonoBehaviour
{
	[SerializeField]
	private List<CollectableItem> items;

	public bool DebugUnlockAll { get; protected set; }

	public List<CollectableItem> Items => items;

	public CollectableItem GetCollectableWithID(string id)
    {
        foreach (CollectableItem item in items)
        {
            if (item.ID == id)
                return item;
        }

        return null;
    }

    public virtual List<string> GetCollectedIDs()
    {
		// In debug unlock mode every catalogue ID counts as collected, whatever the inventory
		// holds.
		if (DebugUnlockAll)
        {
			var ids = new List<string>();

			foreach(var collectable in Items)
            {
				ids.Add(collectable.ID);
            }

			return ids;
		}

		return Inventory.GetItems();
    }

	public abstract Inventory<string> Inventory { get; }

	public abstract string GetCollectableType();
}
