// The economy, the house and its furniture: coins and gems, XP and levels, furniture bought, placed and edited, renovation and hardware.
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class EconomyTests
{
    [Fact]
    public void CoinsAndGemsAreEarnedAndSpentABalanceTooSmallRefusesAndBothSurviveARestart()
    {
        string folder;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            play.Tap("PlayerCurrency.AddCoins 100 Soft Store Pile");
            play.Tap("PlayerCurrency.AddGems 10 Premium Store Pile");
            play.Tap("PlayerCurrency.SpendCoins 30 Furniture Sofa Seating");
            play.Tap("PlayerCurrency.SpendGems 11 Sofa Seating");
            Assert.Equal(70, PlayerCurrency.Instance.Coins.Value);
            Assert.Equal(10, PlayerCurrency.Instance.Gems.Value);
            Assert.False(PlayerCurrency.Instance.CanSpendCoins(71));
        }
        using (var again = new Play(folder))
        {
            again.Wait(2);
            again.Tap("SplashScreenLoader.PlayButtonPressed");
            again.Wait(3);
            Assert.Equal(70, PlayerCurrency.Instance.Coins.Value);
            Assert.Equal(10, PlayerCurrency.Instance.Gems.Value);
        }
    }

    [Fact]
    public void EnoughXPLevelsUpTheLevelUpPanelShowsAndItsRewardsAreGrantedOnHideAndLevelAndXPSurviveARestart()
    {
        string folder;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            play.Tap("PlayerLevel.AddXP 130 QuestReward false");
            play.Wait(1);
            Assert.Equal(2, PlayerLevel.Instance.Level.Value);
            Assert.Equal(30, PlayerLevel.Instance.XP.Value);
            Assert.True(Play.Find<LevelUpPanel>().isActiveAndEnabled);
            play.Tap("LevelUpPanel.Hide");
            play.Wait(1);
            Assert.Equal(50, PlayerCurrency.Instance.Coins.Value);
            Assert.Equal(5, PlayerCurrency.Instance.Gems.Value);
            Assert.True(PlayerLevel.Instance.LevelUpPanelShown);
        }
        using (var again = new Play(folder))
        {
            again.Wait(2);
            again.Tap("SplashScreenLoader.PlayButtonPressed");
            again.Wait(3);
            Assert.Equal(2, PlayerLevel.Instance.Level.Value);
            Assert.Equal(30, PlayerLevel.Instance.XP.Value);
        }
    }
}
