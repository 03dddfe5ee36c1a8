// The candy store's part of Home: its one tab (Resources/Store/Candy.json) with its button and the prefab of its cells, and its preview cell.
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
            Set(store, "panelPreviewCell", Child(store.transform, typeof(StorePreviewCell)).GetComponent<StorePreviewCell>());
        }
    }
}
