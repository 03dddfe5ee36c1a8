public static class Constants
{
    // Tabs of ShopCurrencyPanel.SelectTab.
    public static class CurrencyType
    {
        public const int Coins = 0;
        public const int Gems = 1;
    }

    // Category indexes of InventoryPanel.ShowWithCategory: the order of the panel's containers
    // (furniture, hats, hardware, treats, keepsakes, cat collection, cards).
    public static class InventoryCategory
    {
        public const int Treats = 3;
        public const int Keepsakes = 4;
        public const int KittyCollection = 5;
        public const int Cards = 6;
    }
}
