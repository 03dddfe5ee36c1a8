// The cats' profiles: each trait that a profile reads is one of the game's traits.
using System.Linq;
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class CatBioTests
{
    // Sir Herbert Sherbet, then the first visitor (the first common cat, made Smart): a tap on the cat, its menu's info.
    [Fact]
    public void TheProfilesOfSirHerbertSherbetAndTheFirstVisitorShowTheirTraits()
    {
        using var play = Play.Home();
        play.HideOpenPanels();
        play.Renovate();
        play.Tap("PlayerCurrency.AddGems 100 Premium Store Pile");
        play.Tap("SlidingDrawer.OnHurry");
        play.Wait(1);
        play.Tap("VisitingPanel.OnGo");
        play.Wait(1);
        foreach (string catId in new[] { PlayerKitties.Instance.SirHerbertSherbetIdentifier, HouseController.Instance.GetVisitingCats().Single().catId })
        {
            var kitty = HouseController.Instance.FindCatInRooms(catId).GetComponent<KittyController>();
            MasterCamera.Instance.EnterKittyCam(kitty);
            kitty.ShowCatMenu();
            play.Wait(0.1f);
            play.Tap("CatMenu.OnInfoSelected");
            play.Wait(0.5f);
            Assert.True(Play.Find<ProfilePanel>().isActiveAndEnabled);
        }
        Assert.False(play.Logged("Unable to find CatBioItem"));
    }
}
