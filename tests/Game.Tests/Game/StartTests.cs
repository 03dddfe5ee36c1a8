// The start: splash, MKNet, consent once, preload, Play into Home, which opens on the lucky spin's introduction.
using TorvaRa;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class StartTests
{
    [Fact]
    public void AFirstRunAsksConsentThenPlayLoadsHomeAndASecondRunSkipsTheConsent()
    {
        string folder;
        using (var play = new Play())
        {
            folder = play.Folder;
            play.Wait(2);
            Assert.True(Play.Find<GDPRPanel>().isActiveAndEnabled);
            Assert.Null(Play.Find<HouseController>());

            play.Tap("GDPRPanel.Accept");
            play.Wait(2);
            Assert.True(MKPlayerPrefs.GetBool("PlayerManager_GDPR"));
            play.Tap("SplashScreenLoader.PlayButtonPressed");
            play.Wait(3);
            Assert.Equal("Home", SceneManager.GetActiveScene().name);
            Assert.NotNull(Play.Find<HouseController>());
            Assert.NotNull(Play.Find<PanelManager>());
        }

        using (var again = new Play(folder))
        {
            again.Wait(2);
            Assert.Null(Play.Find<GDPRPanel>());
            again.Tap("SplashScreenLoader.PlayButtonPressed");
            again.Wait(3);
            Assert.Equal("Home", SceneManager.GetActiveScene().name);
        }
    }

    // The first start opens on the line that introduces the lucky spin; once it is read, the loop offers the lucky spin.
    [Fact]
    public void TheFirstLineIntroducesTheLuckySpinWhichTheLoopThenOffers()
    {
        using var play = Play.First();
        Assert.Null(Play.Find<LuckySpinPanel>());
        play.Tap("DialoguePanel.CloseDialogue");
        play.Wait(3);
        Assert.NotNull(Play.Find<LuckySpinPanel>());
    }

    [Fact]
    public void DeclinedConsentIsStoredAndTheGameStillStarts()
    {
        using (var play = Play.Home(consent: false))
        {
            Assert.False(MKPlayerPrefs.GetBool("PlayerManager_GDPR", true));
            Assert.False(Play.Find<GDPR>().AcceptedGdpr);
        }
    }
}
