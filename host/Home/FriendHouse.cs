// Scene 2, a friend's house: the cat and furniture catalogues, the rooms under the friend's house
// controller, and the panel that leads home. The player's own managers stay from Home.
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        // A scene of its own's cats: the KittyManager with its data and the KittyGenerator, one cat prefab for every rig.
        static void AddKitties()
        {
            var kittyData = Add<KittyManager>();
            JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("KittyManager").text, kittyData);
            var kitty = Prefab<KittyController>("Kitty");
            AssetsOf(kitty.gameObject);
            Set(Add<KittyGenerator>(), "kittyPrefab", kitty.gameObject);
            foreach (KittyItem item in kittyData.Kitties) Set(item, "rig", kitty.gameObject);
        }

        static void BuildFriendHouse()
        {
            prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);

            AddKitties();

            var furniture = Prefab<FurnitureItem>("Furniture");
            var items = Add<ItemManager>();
            // Only its catalogue serves here, for the friend's furniture: disabled, it runs no Start, which counts the player's own house.
            items.enabled = false;
            foreach (string id in new[] { "00001a", "00002a" })
            {
                var item = Resources.Load<ShopFurnitureItem>("Furniture/" + id);
                Set(item, "furniturePrefab", furniture);
                items.ShopItems.Add(item);
            }
            Add<RoomFurnitureLoader>();

            var house = Add<FriendHouseController>();
            Set(house, "itemPlacement", null);
            Transform rooms = Get<Transform>(house, "roomTransform");
            rooms.SetParent(house.transform, false);
            foreach (var (number, x) in new[] { ("R01", 0f), ("R02", 12f) })
            {
                var room = Room(rooms, number, x);
                room.RoomInfoPanel.gameObject.SetActive(false);
                room.gameObject.SetActive(true);
            }

            var panels = Add<PanelManager>();
            var home = new GameObject("FriendsHousePanel");
            home.transform.SetParent(panels.transform);
            home.AddComponent<FriendsHousePanel>();
            sleeping.Add(home);
            Wake();
        }
    }
}
