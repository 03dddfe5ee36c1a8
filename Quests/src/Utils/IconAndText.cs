namespace Utils
{
    // Text with the TextMeshPro sprite of a currency.
    public static class IconAndText
    {
        public static string CurrencyText(bool gems, bool withIcon, bool withName)
        {
            string currency = gems ? "Gem" : "Coin";
            string icon = withIcon ? string.Format("<sprite name=\"{0}\">", currency) : string.Empty;
            string name = withName ? Translation.Get("Currency/{0}/Name", currency) : string.Empty;
            return (icon + " " + name).Trim();
        }

        // The question before spending, e.g. "Spend <sprite name="Gem"> 30?".
        public static string SpendCurrency(bool gems, int amount)
        {
            return string.Format("{0} {1}?", Translation.Get("Panels/Common/Term/Spend"), string.Format(ShopItemCost.CostFormat, gems ? "Gem" : "Coin", amount.ToString("n0")));
        }

        // "Unlocks at Level 5", on two lines for the zoomed-out map; no level gives no text.
        public static string UnlocksAtLevel(int? level, bool isMapZoomed)
        {
            if (level == null)
            {
                return string.Empty;
            }

            return string.Format("{0}{1}{2} {3}", Translation.Get("Panels/Common/Term/UnlocksAt"), isMapZoomed ? "\n" : " ", Translation.Get("Panels/Common/Term/Level"), level.Value);
        }
    }
}
