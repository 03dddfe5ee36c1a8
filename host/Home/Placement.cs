// Furniture placement's part of Home: the purchase popup, hidden, with its buy button's label, the placement guide prefab
// that ItemPlacement puts on each piece, the inventory's first tab, the furniture owned, and the
// grids that the store's and the inventory's cells are laid out in. Runs after the house is built.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomePlacement()
        {
            var hud = Scene<PanelManager>().GetComponentInChildren<HUDPanel>(true);
            Label(hud.FurniturePurchasePopup.BuyButton);
            hud.FurniturePurchasePopup.gameObject.SetActive(false); // hidden until a piece is bought or placed

            var guide = Prefab<ItemPlacementGuide>("PlacementGuide");
            Set(guide.FurniturePlacementCanvas, "itemPlacementGuide", guide);
            Set(Scene<ItemPlacement>(), "placementGuidePrefab", guide.gameObject);

            var inventory = Scene<PanelManager>().GetComponentInChildren<InventoryPanel>(true);
            var furniture = ScriptableObject.CreateInstance<InventoryPanelFurnitureContainer>();
            Set(furniture, "cellPrefab", Prefab<InventoryFurnitureCell>("FurnitureCell").gameObject);
            var tabs = Get<List<InventoryShopPanelCategoryContainer>>(inventory, "containers");
            if (tabs.Count == 0) tabs.Add(null);
            tabs[0] = furniture;
            var tabButtons = Get<List<InventoryShopPanelCategoryButton>>(inventory, "categoryButtons");
            if (tabButtons.Count == 0) tabButtons.Add(Prefab<InventoryShopPanelCategoryButton>("Tab0"));
            Set(inventory, "subCategoryButtonPrefab", Prefab<InventoryShopPanelSubCategoryButton>("Tab").gameObject);
            var preview = new GameObject("Preview").AddComponent<InventoryPreviewCell>();
            preview.transform.SetParent(inventory.transform, false);
            Set(inventory, "panelPreviewCell", preview);

            // The grids that the store's and the inventory's cells are laid out in.
            foreach (CellResizer resizer in Scene<PanelManager>().GetComponentsInChildren<CellResizer>(true))
            {
                if (Get<GridLayoutGroup>(resizer, "gridLayoutGroup")) continue;
                Set(resizer, "contentRect", resizer.transform);
                Set(resizer, "gridLayoutGroup", resizer.gameObject.AddComponent<GridLayoutGroup>());
            }
        }

        // A text button's label, a child of the button.
        static void Label(KittyTextButton button)
        {
            var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
            text.transform.SetParent(button.transform, false);
            Set(button, "buttonText", text);
        }
    }
}
