// Friends, settings and the player's account, from the start.
using System.Linq;
using TorvaRa;
using TorvaRa.Networking.UserData;
using TorvaRa.Networking.UserIdentification;
using UTNotifications;
using Game.Tests.Networking;
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class SocialTests
{
    [Fact]
    public void SettingsToggleSoundMusicConsentAndNotifications()
    {
        using var play = Play.Home();
        play.Tap("HUDPanel.ShowSettingsPanel");
        play.Tap("SettingsPanel.OnSoundToggle");
        play.Tap("SettingsPanel.OnMusicToggle");
        play.Tap("SettingsPanel.OnGDPRToggle");
        // Each toggle flips its setting once from its starting state. Consent is therefore
        // expected off after one tap.
        Assert.False(MKAudioManager.SoundEffectsEnabled);
        Assert.False(MKAudioManager.MusicEnabled);
        Assert.False(GDPR.Instance.LoadGDPR());

        play.Tap("SettingsPanel.NotificationButtonPressed");
        // Turning notifications on schedules both the day-one and day-thirty reminders. The second
        // press turns them off and leaves nothing scheduled.
        Assert.True(Notifications.Instance.Active);
        Assert.Contains(Manager.Instance.Scheduled, n => n.Id == (int)NotificationID.DayThirty);
        Assert.Contains(Manager.Instance.Scheduled, n => n.Id == (int)NotificationID.DayOne);
        play.Tap("SettingsPanel.NotificationButtonPressed");
        Assert.False(Notifications.Instance.Active);
        Assert.Empty(Manager.Instance.Scheduled);

        // Tapping sound and music again turns both back on.
        play.Tap("SettingsPanel.OnSoundToggle");
        play.Tap("SettingsPanel.OnMusicToggle");
        Assert.True(MKAudioManager.SoundEffectsEnabled && MKAudioManager.MusicEnabled);
    }

    [Fact]
    public void TheTenthTapOnTheIdMakesTheUserAndTheDebugButtonFollowsThePlayersData()
    {
        using var play = Play.Home();
        play.Tap("HUDPanel.ShowSettingsPanel");
        // Nine taps on the id button must not start the user set-up. The tenth does, after a
        // second's wait.
        for (int i = 0; i < 9; i++) play.Tap("SettingsPanel.ForceGenerateUserIdPressed");
        Assert.False(play.Logged("InitOnDemand"));
        play.Tap("SettingsPanel.ForceGenerateUserIdPressed");
        play.Wait(1);
        Assert.True(play.Logged("InitOnDemand"));
        Assert.NotNull(MKUserID.CurrentUser);

        Assert.False(DebugButton().activeSelf);
        // The debug flag is set in user data, and the settings panel is closed and reopened so the
        // button's visibility is read again.
        MKUserData.SetBool("MKNet_Debug", true);
        play.Tap("SettingsPanel.Hide");
        play.Tap("HUDPanel.ShowSettingsPanel");
        Assert.True(DebugButton().activeSelf);
        play.Tap("SettingsPanel.OnDebugPressed");
        Assert.True(DebugMenu.Instance.IsShowing);
        // Opening the debug menu closes the settings panel.
        Assert.Null(Play.Find<SettingsPanel>());
    }

    [Fact]
    public void ResetDataClearsThePlayersPrefs()
    {
        using var play = Play.Home();
        // Consent is saved in prefs by the time Home is reached, and Reset data clears it.
        Assert.True(MKPlayerPrefs.GetBool("PlayerManager_GDPR"));
        play.Tap("HUDPanel.ShowSettingsPanel");
        play.Tap("SettingsPanel.OnResetData");
        Assert.False(MKPlayerPrefs.GetBool("PlayerManager_GDPR"));
    }

    [Fact]
    public void ASupportTicketIsSentAndABadEmailIsRefusedWithItsMessage()
    {
        using var play = Play.Home();
        play.Tap("HUDPanel.ShowSettingsPanel");
        play.Tap("SettingsPanel.OnSupportPressed");
        // A tap string starting with "type" enters the text that follows into the named input
        // field.
        play.Tap("type SupportPanel.emailInput not an email");
        play.Tap("type SupportPanel.messageInput My cat is stuck.");
        play.Tap("SupportPanel.ButtonEvent_OnSubmit");
        play.Wait(1);
        Assert.NotNull(Play.Find<SupportPanel>());
        // The refusal is compared with the translated text for the invalid-email key. The support
        // panel stays open.
        Assert.Equal(Brarevel.Translations.Translation.Get("MKNet/Support/InvalidEmail"), Message());

        play.Tap("type SupportPanel.emailInput ann@example.com");
        play.Tap("SupportPanel.ButtonEvent_OnSubmit");
        play.Wait(1);
        Assert.Null(Play.Find<SupportPanel>());
        // Once the address is valid the panel closes, and the test server holds a ticket with that
        // address and message.
        Assert.Contains(Net.Server.Tickets, t => t.Email == "ann@example.com" && t.Message == "My cat is stuck.");
    }

    [Fact]
    public void AContentCodeIsRedeemedOnceAndTheServersRefusalsShow()
    {
        using var play = Play.Home();
        play.Wait(2);
        play.Tap("PanelManager.ShowPanel ContentCodePanel true");
        play.Tap("type ContentCodePanel.codeInput WELCOME");
        play.Tap("ContentCodePanel.ButtonEvent_RedeemCode");
        play.Wait(1);
        // The first code is expected to leave exactly 50 gems, and the second 100 coins, with no
        // message shown.
        Assert.Equal(50, PlayerCurrency.Instance.Gems.Value);
        play.Tap("type ContentCodePanel.codeInput COINS100");
        play.Tap("ContentCodePanel.ButtonEvent_RedeemCode");
        play.Wait(1);
        Assert.Null(Message());
        Assert.Equal(100, PlayerCurrency.Instance.Coins.Value);
        play.Tap("ContentCodePanel.ButtonEvent_RedeemCode");
        play.Wait(1);
        // Redeeming the same code again is refused with the server's message, as is the USEDUP
        // code. The totals stay at 100 coins and 50 gems.
        Assert.Equal("You have already redeemed this code.", Message());
        play.Tap("type ContentCodePanel.codeInput USEDUP");
        play.Tap("ContentCodePanel.ButtonEvent_RedeemCode");
        play.Wait(1);
        Assert.Equal("Code is invalid, please check code and try again.", Message());
        Assert.Equal((100, 50), (PlayerCurrency.Instance.Coins.Value, PlayerCurrency.Instance.Gems.Value));
    }

    [Fact]
    public void AConflictWithTheServersDataKeepsThisDevicesOrTakesTheServers()
    {
        // The whole conflict flow runs twice, once keeping this device's data and once taking the
        // server's.
        foreach (bool keepLocal in new[] { true, false })
        {
            string id;
            string folder;
            using (var first = Play.Home())
            {
                id = MKUserID.CurrentUser.userId;
                folder = first.Folder;
            }
            lock (Net.Server.Gate)   // another device saved its own game
            {
                if (!Net.Server.Data.ContainsKey(id)) Net.Server.Data[id] = new GameServer.UserData();
                // Raising the server's version by 5 and its coins to 999 makes its copy differ
                // from the device's. The resumed session should then show the conflict panel.
                Net.Server.Data[id].Version += 5;
                Net.Server.Data[id].Integers["PlayerCurrency_Coins"] = 999;
            }
            using var play = Play.Resume(folder);
            var panel = Play.Find<ConflictResolverPanel>();
            Assert.NotNull(panel);
            var displays = UnityEngine.Object.FindObjectsOfType<DataSummaryDisplay>();
            // Exactly one summary display shows 999 coins, and that one is the server's copy.
            Assert.Equal(new[] { "999" }, displays.Select(d => Text(d, "coinsText")).Where(t => t == "999"));
            // With keepLocal true this selects the display not showing 999, which is the device's.
            // With false it selects the server's.
            displays.First(d => (Text(d, "coinsText") == "999") != keepLocal).ButtonEvent_Selected();
            play.Tap("MessagePanel.OnConfirm");
            play.Wait(3);
            // Keeping local data stays in scene 1. Taking the server's goes back to scene 0, where
            // consent and Play come next.
            Assert.Equal(keepLocal ? 1 : 0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(keepLocal, MKUserData.GetInt("PlayerCurrency_Coins") != 999);
            if (!keepLocal)   // the server's copy holds no consent; then back in Home its coins stay, and the next ones add to them
            {
                play.Tap("GDPRPanel.Accept");
                play.Wait(2);
                play.Tap("SplashScreenLoader.PlayButtonPressed");
                play.Wait(3);
                Assert.Equal(999, PlayerCurrency.Instance.Coins.Value);
                play.Tap("PlayerCurrency.AddCoins 5 Soft Store Pile");
                // The 5 coins are added to the 999 taken from the server, so 1004 is saved.
                Assert.Equal(1004, MKUserData.GetInt("PlayerCurrency_Coins"));
            }
        }
    }

    [Fact]
    public void TheBackButtonOnHomeAsksToCloseAndCloseQuitsTheApp()
    {
        using var play = Play.Home();
        // Home opens with the special cat panel active. The first Escape closes that panel rather
        // than asking to quit.
        Assert.IsType<SpecialCatPanel>(PanelManager.Instance.GetActivePanel());
        UnityEngine.Input.SimulateKeyDown(UnityEngine.KeyCode.Escape);
        play.Wait(0.1f);
        Assert.Null(Play.Find<CloseAppPanel>());
        Assert.Null(PanelManager.Instance.GetActivePanel());
        UnityEngine.Input.SimulateKeyDown(UnityEngine.KeyCode.Escape);
        play.Wait(0.1f);
        // The second Escape, with no panel active, opens the close-app panel, and Close marks the
        // app as quitting.
        Assert.NotNull(Play.Find<CloseAppPanel>());
        play.Tap("CloseAppPanel.CloseApp");
        Assert.True(UnityEngine.Application.IsQuitting);
    }

    [Fact]
    public void TheAdventuresLeaderboardShowsTheEventAndTheGameCentreSignInFails()
    {
        using var play = Play.Home();
        play.Tap("HUDPanel.ShowKittyAdventuresPanel");
        var panel = Play.Find<KittyAdventuresPanel>();
        Assert.NotNull(panel);
        Assert.Equal("Spring Adventure", Text(panel, "eventTitle"));
        Assert.StartsWith("Event ends in: ", Text(panel, "eventEnds"));
        var rows = (UnityEngine.Transform)typeof(KittyAdventuresPanel).GetField("contentParent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel);
        // The leaderboard's private content parent is expected to hold four rows.
        Assert.Equal(4, rows.GetComponentsInChildren<LeaderboardCell>().Length);

        play.Tap("SocialManager.ConfigureGameCenter");
        // Sign-in is expected to fail in the test run, with the failure logged and no
        // authentication recorded.
        Assert.True(play.Logged("Authentication failed"));
        Assert.False(SocialManager.Instance.HasAuthenticated);
    }

    [Fact]
    public void ClosingTheLevelUpPanelAtLevelSevenAsksForARatingAndSureOpensTheStoreOnce()
    {
        using var play = Play.Home();
        LevelUp(play);
        // One level-up from the start reaches level 2, which brings no rating panel.
        Assert.Equal(2, PlayerLevel.Instance.Level.Value);
        Assert.Null(Play.Find<RateUsPanel>());
        while (PlayerLevel.Instance.Level.Value < 7) LevelUp(play);
        Assert.True(Play.Find<RateUsPanel>().isActiveAndEnabled);

        play.Tap("RateUsPanel.OnSurePressed");
        // Sure logs the opened store address and saves the rating as done, so reaching level 8
        // does not ask again.
        Assert.True(play.Logged("OpenURL: market://"));
        Assert.True(MKPlayerPrefs.GetBool("RateApp_Complete"));
        LevelUp(play);
        Assert.Equal(8, PlayerLevel.Instance.Level.Value);
        Assert.Null(Play.Find<RateUsPanel>());
    }

    [Fact]
    public void LaterLeavesTheRatingToAskAgainAtTheNextRatingLevel()
    {
        using var play = Play.Home();
        while (PlayerLevel.Instance.Level.Value < 7) LevelUp(play);
        // Later leaves the rating flag unset. The next level-up is then expected to show the panel
        // again.
        play.Tap("RateUsPanel.OnLaterPressed");
        Assert.Null(Play.Find<RateUsPanel>());
        Assert.False(MKPlayerPrefs.GetBool("RateApp_Complete"));
        LevelUp(play);
        Assert.True(Play.Find<RateUsPanel>().isActiveAndEnabled);
    }

    [Fact]
    public void ResetDataInTheDebugMenuDeletesAllDataThroughItsSceneAndTheNextHomeStartsAfresh()
    {
        using var play = Play.Home();
        int coins = PlayerCurrency.Instance.Coins.Value;
        // One level is gained before the reset so the test can see the reset clear it.
        LevelUp(play);
        MKUserData.SetBool("MKNet_Debug", true);
        play.Tap("HUDPanel.ShowSettingsPanel");
        play.Tap("SettingsPanel.OnDebugPressed");
        play.Tap("DebugMenu.Press Reset");
        play.Wait(1);
        Assert.Equal("Splash", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // The reset moves to the Splash scene and removes the saved level key.
        Assert.False(MKPlayerPrefs.HasKey("PlayerManager_Level"));

        play.Wait(2);
        play.Tap("GDPRPanel.Accept");
        play.Wait(2);
        play.Tap("SplashScreenLoader.PlayButtonPressed");
        play.Wait(3);
        // After consent and Play the new Home starts at level 1 with the same coins as the first
        // start.
        Assert.Equal((1, coins), (PlayerLevel.Instance.Level.Value, PlayerCurrency.Instance.Coins.Value));
    }

    // The offers that a closed level-up panel brings are closed, then the XP of the next level is added and its panel closed.
    static void LevelUp(Play play)
    {
        play.HideOpenPanels();
        // Exactly the points the next level needs are added, so each call raises the level by one.
        play.LevelUp(PlayerLevel.Instance.PointsForNextLevel);
    }

    static string Text(object owner, string field) =>
        ((TMPro.TextMeshProUGUI)owner.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(owner)).text;

    static string Message()
    {
        // This returns null when no message panel exists, which the redeem test relies on after a
        // successful code.
        var shown = UnityEngine.Object.FindObjectsOfType<MessagePanel>().LastOrDefault();
        return shown == null ? null : ((TMPro.TextMeshProUGUI)typeof(MessagePanel).GetField("description", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(shown)).text;
    }

    static UnityEngine.GameObject DebugButton()
    {
        var field = typeof(SettingsPanel).GetField("debugButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        // The button is a private field of the settings panel taken from the panel manager.
        return (UnityEngine.GameObject)field.GetValue(PanelManager.Instance.GetPanel<SettingsPanel>());
    }
}
