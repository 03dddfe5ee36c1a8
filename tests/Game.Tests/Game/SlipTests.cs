// Slips in the first commit's lines, each on a player's path from the start: a dialogue shown again once closed or hidden, the candy store's Buy button.
using System.Linq;
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class SlipTests
{
    [Fact]
    public void ARefusedPurchasesLineClosedOrHiddenByAnotherPanelOrAHideShowsAgain()
    {
        using var play = Play.Home();
        play.HideOpenPanels();
        foreach (string hide in new[] { "DialoguePanel.CloseDialogue", "HUDPanel.ShowStorePanel", "DialoguePanel.Hide" })
        {
            play.Tap("HUDPanel.ShowShopPanelCurrency 1");
            play.Tap("ShopCurrencyPanel.GivePileOfGems");
            play.Wait(1);
            Assert.True(Play.Find<DialoguePanel>());
            Assert.Equal("IAP/Common/Term/UnknownError", Play.Line());
            play.Tap(hide);
            play.Wait(1);
            Assert.False(Play.Find<DialoguePanel>());
        }
    }

    [Fact]
    public void TheCandyStoresBuyFollowsTheSelectedItemsPrice()
    {
        Play.AtEvent("Halloween", () =>
        {
            using var play = Play.Home();
            play.HideOpenPanels();
            CandyManager.Instance.CandyAmount.Value = 60;
            // The store opens on the sofa (100 candy); the lamp is 50.
            play.Tap("HUDPanel.ShowCandyStorePanel");
            play.Wait(1);
            var panel = PanelManager.Instance.GetPanel<CandyStorePanel>();
            Assert.False(panel.MainButton.Interactable);
            var lamp = SpecialEventManager.Instance.GetCurrentEvent().GetRewardsOfType(PlayerReward.Reward.Furniture).OfType<SpecialEventReward>().Single(r => r.CandyAmount == 50).RewardItem;
            panel.GetComponentsInChildren<CandyStoreItemCell>().Single(c => c.Item == lamp).OnCellSelected();
            Assert.True(panel.MainButton.Interactable);
        });
    }
}
