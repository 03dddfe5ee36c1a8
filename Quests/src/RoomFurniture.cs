using System.Collections.Generic;
using System.Linq;
using TorvaRa;
using UnityEngine;

/// <summary>
/// The furniture standing in one room. The room's pieces are built when the room sets up, from the
/// player's save or, in a friend's house, from the friend's data, and saved back after each edit.
/// </summary>
public class RoomFurniture : MonoBehaviour
{
    private const string itemsKey = "RoomFurniture_Items_";

    private RoomManager room;
    private List<FurnitureItem> loadedItems = new List<FurnitureItem>();

    public List<FurnitureItem> LoadedItems { get { return loadedItems; } }

    public void SetUpRoom(RoomManager room)
    {
        this.room = room;

        // The rooms set up in their Awake, which may come before the item manager's.
        ItemManager itemManager = ItemManager.Instance != null ? ItemManager.Instance : FindObjectOfType<ItemManager>();
        foreach (FurnitureAttributes attributes in SavedItems())
        {
            ShopFurnitureItem data = itemManager.ShopItems.FirstOrDefault(x => x != null && x.ItemId == attributes.identifier) as ShopFurnitureItem;
            FurnitureItem item = RoomFurnitureLoader.Instance.CreateFurnitureItem(data, transform, attributes.position);
            if (item != null)
            {
                item.transform.eulerAngles = attributes.rotation;
                loadedItems.Add(item);
            }
        }
    }

    public void AddItemToRoom(FurnitureItem item)
    {
        if (item != null && !loadedItems.Contains(item))
        {
            loadedItems.Add(item);
        }
    }

    /// <summary>
    /// The placement editor has counted the piece out of the placed ones before it removes it;
    /// another caller (placedCounted false) leaves that to this. The room is saved either way.
    /// </summary>
    public void RemoveItemFromRoom(FurnitureItem item, bool placedCounted = true)
    {
        loadedItems.Remove(item);
        if (!placedCounted)
        {
            ItemManager.Instance.SetItemPlaced(item.Data, false);
        }
        SaveItemsForRoom();
    }

    public void SaveItemsForRoom()
    {
        // A friend's house is only looked at.
        if (FriendHouseController.Instance != null)
        {
            return;
        }

        List<FurnitureAttributes> items = new List<FurnitureAttributes>();
        foreach (FurnitureItem item in loadedItems)
        {
            if (item != null && item.Data != null)
            {
                items.Add(new FurnitureAttributes { identifier = item.Data.ItemId, position = item.transform.position, rotation = item.transform.eulerAngles });
            }
        }
        MKPlayerPrefs.SetString(itemsKey + room.RoomNumber, JsonHelper.ToJson(items.ToArray()));
        MKPlayerPrefs.Save();
    }

    private FurnitureAttributes[] SavedItems()
    {
        if (FriendHouseController.Instance != null)
        {
            List<FurnitureAttributes> friendItems;
            if (FriendHouseData.FriendFurniture != null && FriendHouseData.FriendFurniture.TryGetValue(room.RoomNumber, out friendItems))
            {
                return friendItems.ToArray();
            }
            return new FurnitureAttributes[0];
        }

        string json = MKPlayerPrefs.GetString(itemsKey + room.RoomNumber, string.Empty);
        return string.IsNullOrEmpty(json) ? new FurnitureAttributes[0] : JsonHelper.FromJson<FurnitureAttributes>(json);
    }
}
