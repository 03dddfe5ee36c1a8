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
        using (var play = Home())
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
        using (var play = Home())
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
            Assert.False(HouseController.Instance.IsRoomLocked("R02"));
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

    [Fact]
    public void MissingHardwareIsBoughtWithGemsOnlyWhenTheGemsAreThere()
    {
        using var play = RenovationOfTheBedroom();
        var hammer = HardwareManager.Instance.GetHardwareItem("Hammer");
        Assert.False(Renovate().Interactable);

        play.Tap("HardwareCell.OnIncrementHardware");
        Assert.Equal(0, HardwareManager.Instance.GetHardwareCount(hammer));
        Assert.Equal(5, PlayerCurrency.Instance.Gems.Value);

        play.Tap("PlayerCurrency.AddGems 5 Premium Store Pile");
        play.Tap("HardwareCell.OnIncrementHardware");
        Assert.Equal(2, HardwareManager.Instance.GetHardwareCount(hammer));
        Assert.Equal(0, PlayerCurrency.Instance.Gems.Value);
        Assert.True(Renovate().Interactable);
    }

    [Fact]
    public void HardwareIsSpentAllOrNothingAndRemovedNoFurtherThanZero()
    {
        using var play = Home();
        var hammer = HardwareManager.Instance.GetHardwareItem("Hammer");
        HardwareManager.Instance.AddHardware(hammer, 2);
        HardwareManager.Instance.SpendHardware(hammer, 3);
        Assert.Equal(2, HardwareManager.Instance.GetHardwareCount(hammer));
        HardwareManager.Instance.RemoveHardware(hammer, 5);
        Assert.Equal(0, HardwareManager.Instance.GetHardwareCount(hammer));
    }

    [Fact]
    public void ARenovationSpendsCoinsAndHardwareAndTheRoomIsRenovatedWhenItsTimeIsUpButTooFewCoinsRefuse()
    {
        using var play = RenovationOfTheBedroom();
        var hammer = HardwareManager.Instance.GetHardwareItem("Hammer");
        HardwareManager.Instance.AddHardware(hammer, 2);

        play.Tap("RenovatePanel.RenovateButtomPressed");
        Assert.True(Play.Find<RenovatePanel>().isActiveAndEnabled);
        Assert.Equal(2, HardwareManager.Instance.GetHardwareCount(hammer));

        play.Tap("PlayerCurrency.AddCoins 50 Soft Store Pile");
        play.Tap("RenovatePanel.RenovateButtomPressed");
        play.Wait(1);
        Assert.Null(Play.Find<RenovatePanel>());
        Assert.Equal(0, PlayerCurrency.Instance.Coins.Value);
        Assert.Equal(0, HardwareManager.Instance.GetHardwareCount(hammer));
        Assert.True(HouseController.Instance.IsRoomRenovated("R02"));
    }

    // Home with the panels that greet the player closed, as the player closes them.
    static Play Home()
    {
        var play = Play.Home();
        for (int i = 0; i < 5 && PanelManager.Instance.GetActivePanel() != null; i++)
        {
            play.Tap(PanelManager.Instance.GetActivePanel().GetType().Name + ".Hide");
            play.Wait(1);
        }
        return play;
    }

    // Level 2 unlocks the bedroom (its rewards: 50 coins, 5 gems); a tap on the room opens its renovation.
    static Play RenovationOfTheBedroom()
    {
        var play = Home();
        play.Tap("PlayerLevel.AddXP 100 QuestReward false");
        play.Wait(1);
        play.Tap("LevelUpPanel.Hide");
        play.Wait(1);
        HouseController.Instance.GetRoom("R02").LockedRoomTapped();
        play.Wait(1);
        Assert.True(Play.Find<RenovatePanel>().isActiveAndEnabled);
        return play;
    }

    static KittyButton Renovate() => (KittyButton)typeof(RenovatePanel).GetField("renovateButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Play.Find<RenovatePanel>());
}
