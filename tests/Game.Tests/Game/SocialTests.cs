// Friends, settings and the player's account, from the start.
using System.Linq;
using TorvaRa;
using TorvaRa.Networking.UserData;
using TorvaRa.Networking.UserIdentification;
using UTNotifications;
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
        Assert.False(MKAudioManager.SoundEffectsEnabled);
        Assert.False(MKAudioManager.MusicEnabled);
        Assert.False(GDPR.Instance.LoadGDPR());

        play.Tap("SettingsPanel.NotificationButtonPressed");
        Assert.True(Notifications.Instance.Active);
        Assert.Contains(Manager.Instance.Scheduled, n => n.Id == (int)NotificationID.DayThirty);
        play.Tap("SettingsPanel.NotificationButtonPressed");
        Assert.False(Notifications.Instance.Active);
        Assert.Empty(Manager.Instance.Scheduled);

        play.Tap("SettingsPanel.OnSoundToggle");
        play.Tap("SettingsPanel.OnMusicToggle");
        Assert.True(MKAudioManager.SoundEffectsEnabled && MKAudioManager.MusicEnabled);
    }

    [Fact]
    public void TheTenthTapOnTheIdMakesTheUserAndTheDebugButtonFollowsThePlayersData()
    {
        using var play = Play.Home();
        play.Tap("HUDPanel.ShowSettingsPanel");
        for (int i = 0; i < 9; i++) play.Tap("SettingsPanel.ForceGenerateUserIdPressed");
        Assert.False(play.Logged("InitOnDemand"));
        play.Tap("SettingsPanel.ForceGenerateUserIdPressed");
        play.Wait(1);
        Assert.True(play.Logged("InitOnDemand"));
        Assert.NotNull(MKUserID.CurrentUser);

        Assert.False(DebugButton().activeSelf);
        MKUserData.SetBool("MKNet_Debug", true);
        play.Tap("HUDPanel.ShowSettingsPanel");
        Assert.True(DebugButton().activeSelf);
        play.Tap("SettingsPanel.OnDebugPressed");
        Assert.True(DebugMenu.Instance.IsShowing);
        Assert.Null(Play.Find<SettingsPanel>());
    }

    [Fact]
    public void ResetDataClearsThePlayersPrefs()
    {
        using var play = Play.Home();
        Assert.True(MKPlayerPrefs.GetBool("PlayerManager_GDPR"));
        play.Tap("HUDPanel.ShowSettingsPanel");
        play.Tap("SettingsPanel.OnResetData");
        Assert.False(MKPlayerPrefs.GetBool("PlayerManager_GDPR"));
    }

    static UnityEngine.GameObject DebugButton()
    {
        var field = typeof(SettingsPanel).GetField("debugButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        return (UnityEngine.GameObject)field.GetValue(PanelManager.Instance.GetPanel<SettingsPanel>());
    }
}
