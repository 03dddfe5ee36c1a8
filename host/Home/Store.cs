// The store's part of Home: the in-app products that PurchaseManager's fields reference (Resources/IAP/<field>.json), the rewarded-video buttons and the store's tabs.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeStore()
        {
            PurchaseManager purchases = sleeping.Select(o => o.GetComponent<PurchaseManager>()).First(c => c);
            foreach (FieldInfo field in typeof(PurchaseManager).GetFields())
            {
                if (field.FieldType == typeof(IAPItem)) Set(purchases, field.Name, Resources.Load<IAPItem>("IAP/" + field.Name));
            }
            // Each rewarded-video button is a KittyButton that plays the ad.
            PanelManager panels = sleeping.Select(o => o.GetComponent<PanelManager>()).First(c => c);
            foreach (WatchVideoCamera button in panels.GetComponentsInChildren<WatchVideoCamera>(true))
            {
                Set(button, "playButton", button.GetComponent<KittyButton>() ?? button.gameObject.AddComponent<KittyButton>());
            }
            // The album cell's badge on a cat that can be bought shows its multiplier.
            var badge = Get<RewardsBadge>(Get<CollectionCell>(panels.GetComponentInChildren<CollectionPanel>(true), "collectionCellPrefab"), "rewardsBadge");
            Set(badge, "multiplierText", Child(badge.transform, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>());
            // The store's tabs in order (Resources/Store/<tab>.json), each with the prefab of its cells.
            foreach (Type cell in new[] { typeof(StoreFurnitureCell), typeof(StoreHatCell), typeof(StoreTreatsCell), typeof(StoreChestsCell) })
            {
                EngineLoop.Prefabs["Prefabs/" + cell.Name] = Child(prefabs, cell);
            }
            StorePanel store = panels.GetComponentInChildren<StorePanel>(true);
            Set(store, "containers", new[] { "Furniture", "Hats", "Treats", "Chests" }.Select(tab => Resources.Load<InventoryShopPanelCategoryContainer>("Store/" + tab)).ToList());
            Set(store, "categoryButtons", Enumerable.Range(0, 4).Select(i => Child(store.transform, typeof(InventoryShopPanelCategoryButton)).GetComponent<InventoryShopPanelCategoryButton>()).ToList());
            Set(store, "panelPreviewCell", Child(store.transform, typeof(StorePreviewCell)).GetComponent<StorePreviewCell>());
            Set(store, "subCategoryButtonPrefab", Child(prefabs, typeof(InventoryShopPanelSubCategoryButton)));
        }

        static GameObject Child(Transform parent, Type type)
        {
            var go = new GameObject(type.Name);
            go.transform.SetParent(parent, false);
            go.AddComponent(type);
            return go;
        }
    }
}
