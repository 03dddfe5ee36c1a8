using System.Globalization;
using UnityEngine;

namespace Utils
{
    public static class Colours
    {
        // "RRGGBB" or "RRGGBBAA" (anything after the eighth digit is ignored) to a colour whose
        // parts are 0 to 255; NormaliseColour brings them to Unity's 0 to 1.
        public static Color HexToColour(string hex)
        {
            float alpha = hex.Length >= 8 ? Part(hex, 6) : 255f;
            return new Color(Part(hex, 0), Part(hex, 2), Part(hex, 4), alpha);
        }

        public static Color NormaliseColour(Color colour)
        {
            return new Color(colour.r / 255f, colour.g / 255f, colour.b / 255f, colour.a / 255f);
        }

        // No sub category gives null, which leaves a UI graphic on its default material.
        public static Material LoadMaterial(ItemManager.FurnitureSubCategories? subCategory = null)
        {
            return subCategory == null ? null : Resources.Load<Material>("Materials/StoreTabs/" + subCategory.Value);
        }

        public static Material LoadRarityMaterial(KittyController.Rarity rarity)
        {
            return Resources.Load<Material>("Materials/Rarity/" + rarity);
        }

        static float Part(string hex, int start)
        {
            return int.Parse(hex.Substring(start, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
