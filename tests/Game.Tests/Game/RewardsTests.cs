// Rewards from the start: the lucky spin, the daily reward, passive coins, chests and cards, the yard trees.
using System;
using System.Reflection;
using TorvaRa;
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class RewardsTests
{
    [Fact]
    public void TheFirstSpinIsFreeItsPrizeIsGrantedTheNextCostsGemsAndWithoutThemItIsRefused()
    {
        using var play = Play.Home();
        PanelManager.Instance.ShowPanel(typeof(LuckySpinPanel), false);
        var currency = PlayerCurrency.Instance;
        int coins = currency.Coins, gems = currency.Gems;

        play.Tap("LuckySpinPanel.OnSpin");
        play.Wait(5);
        play.Tap("LuckySpinPanel.OnCollectRewards");
        play.Wait(2);
        Assert.Equal(1, (int)LuckySpinManager.Instance.SpinCount);
        Assert.True(currency.Coins > coins || currency.Gems > gems);

        currency.AddGems(5 - currency.Gems, PlayerCurrency.CurrencyTypes.Soft, "test");
        play.Tap("LuckySpinPanel.OnSpin");
        play.Wait(5);
        Assert.Equal(0, (int)currency.Gems);
        Assert.Equal(2, (int)LuckySpinManager.Instance.SpinCount);
        play.Tap("LuckySpinPanel.OnCollectRewards");
        play.Wait(2);

        currency.AddGems(-currency.Gems, PlayerCurrency.CurrencyTypes.Soft, "test");
        play.Tap("LuckySpinPanel.OnSpin");
        play.Wait(5);
        Assert.Equal(2, (int)LuckySpinManager.Instance.SpinCount);
    }

    [Fact]
    public void AnAdWatchedAfterTheFirstSpinMakesTheNextFreeAndADayLaterTheCountResets()
    {
        string folder;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            PanelManager.Instance.ShowPanel(typeof(LuckySpinPanel), false);
            play.Tap("LuckySpinPanel.OnSpin");
            play.Wait(5);
            play.Tap("LuckySpinPanel.OnCollectRewards");
            play.Wait(2);

            Ads.AdService.TestProvideAd(Utils.AdPlacementIds.Default);
            Field<WatchVideoCamera>(Play.Find<LuckySpinPanel>(), "watchVideoCamera").OnPlay();
            play.Wait(1);
            PlayerCurrency.Instance.AddGems(-PlayerCurrency.Instance.Gems, PlayerCurrency.CurrencyTypes.Soft, "test");
            play.Tap("LuckySpinPanel.OnSpin");
            play.Wait(5);
            Assert.Equal(2, (int)LuckySpinManager.Instance.SpinCount);
            LuckySpinManager.Instance.LastSpinDate.Value = DateTime.Now.AddHours(-25);
        }

        using (var again = new Play(folder))
        {
            again.Wait(2);
            again.Tap("SplashScreenLoader.PlayButtonPressed");
            again.Wait(3);
            PanelManager.Instance.ShowPanel(typeof(LuckySpinPanel), false);
            Assert.Equal(0, (int)LuckySpinManager.Instance.SpinCount);
        }
    }

    static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }
}
