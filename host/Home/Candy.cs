// The candy store's part of Home: its one tab (Resources/Store/Candy.json) with its button and the prefab of its cells, its preview cell, and the gift box bars.
using System.Linq;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeCandy()
        {
            EngineLoop.Prefabs["Prefabs/CandyStoreItemCell"] = Prefab<CandyStoreItemCell>("CandyStoreItemCell").gameObject;
            CandyStorePanel store = Scene<PanelManager>().GetComponentInChildren<CandyStorePanel>(true);
            Set(store, "containers", new System.Collections.Generic.List<InventoryShopPanelCategoryContainer> { Resources.Load<CandyStoreItemsContainer>("Store/Candy") });
            Set(store, "categoryButtons", new System.Collections.Generic.List<InventoryShopPanelCategoryButton> { Child(store.transform, typeof(InventoryShopPanelCategoryButton)).GetComponent<InventoryShopPanelCategoryButton>() });
            // The gift box bars of the store and the map: a divider and the rewards (Resources/GiftBoxes) of each box.
            foreach (GiftBoxProgressBar bar in new[] { store.GiftBoxProgressBar, Scene<PanelManager>().GetComponentInChildren<MapPanel>(true).GiftBoxProgressBar })
            {
                Set(bar, "dividers", new[] { "Small", "Medium", "Large" }.Select(box => Child(bar.transform, typeof(RectTransform)).transform).ToArray());
                Set(bar, "rewards", new[] { "Small", "Medium", "Large" }.Select(box => Resources.Load<GiftBoxReward>("GiftBoxes/" + box)).ToArray());
            }
            Set(store, "panelPreviewCell", Child(store.transform, typeof(StorePreviewCell)).GetComponent<StorePreviewCell>());
        }
    }
}
