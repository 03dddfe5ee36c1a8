// Furniture placement's part of Home: the purchase popup's buy button with its label, and the placement guide prefab
// that ItemPlacement puts on each piece (its button canvas with the buttons' labels). Runs after the house is built.
using TMPro;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomePlacement()
        {
            var hud = Scene<PanelManager>().GetComponentInChildren<HUDPanel>(true);
            Label(hud.FurniturePurchasePopup.BuyButton);

            var guide = Prefab<ItemPlacementGuide>("PlacementGuide");
            var canvas = guide.FurniturePlacementCanvas;
            Set(canvas, "itemPlacementGuide", guide);
            Set(Scene<ItemPlacement>(), "placementGuidePrefab", guide.gameObject);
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
