using UnityEngine;

namespace Utils
{
    public static class Currency
    {
        const float GEMS_PER_HOUR = 10f;

        // Coins to move a cat into the house, by the player's level.
        public static int AddCatToHouseCost()
        {
            return PlayerDataManager.Instance.House.GetCostOfAddingCatsForLevel(PlayerLevel.Instance.Level.Value);
        }

        // Gems to skip a wait of the given hours, rounded: 1.5 h costs 15, a few minutes cost 0.
        public static int CalculateGemCost(float hours)
        {
            return Mathf.RoundToInt(hours * GEMS_PER_HOUR);
        }

        public static void OnCannotAfford(ShopItemCost cost)
        {
            OnCannotAfford(cost.CostType, cost.CostAmount);
        }

        // Short of coins or gems, the player is asked whether to buy some, and yes opens the
        // currency shop on that tab. Candy and ribbons are not sold there, so nothing is shown.
        public static void OnCannotAfford(ShopItemCost.CostTypes costType, int amount)
        {
            if (costType != ShopItemCost.CostTypes.Coin && costType != ShopItemCost.CostTypes.Gem)
            {
                return;
            }

            bool gems = costType == ShopItemCost.CostTypes.Gem;
            MessagePanel panel = MessagePanel.ShowMessage(gems ? MessagePanel.MessageType.BuyGemsQuestion : MessagePanel.MessageType.BuyCoinsQuestion);
            if (panel != null)
            {
                panel.SetMessageDelegate(() => PanelManager.Instance.GetPanel<ShopCurrencyPanel>().SelectTab(gems ? Constants.CurrencyType.Gems : Constants.CurrencyType.Coins));
            }
        }
    }
}
