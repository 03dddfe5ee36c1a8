// Facebook friends and a friend's house, from the start.
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Game;

/// <summary>
/// Tests in one xUnit collection never run in parallel, so the Facebook login and the shared data
/// folder set up by these tests do not overlap with other tests in the "net" collection.
/// </summary>
[Collection("net")]
public class FriendsTests
{
    [Fact]
    public void LogInLoadsTheFriendsTheirTabsAndTheInvite()
    {
        using var play = Play.Home();
        // Every test that logs in logs out in finally, so a later test starts logged out. The
        // cancelled-login test below depends on that.
        try
        {
            // The player is id "100", named "Ann Lee", with two friends given as (id, name) pairs.
            // The friends list is expected in this same order.
            FB.TestLogIn("100", "Ann Lee", new[] { ("201", "Bo Ray"), ("202", "Cy Dow") });
            OpenFriends(play);
            play.Tap("FriendsConnectPanel.OnFacebookConnect");
            play.Tap("FacebookConnectPanel.LoginPressed");
            play.Wait(1);
            Assert.True(FacebookManager.Instance.IsLoggedIn);
            // The first name is the first word of the full name passed to TestLogIn.
            Assert.Equal("Ann", FacebookManager.Instance.FirstName);
            Assert.Equal(new[] { "Bo Ray", "Cy Dow" }, FacebookManager.Instance.FriendsList.Select(f => f.name));

            // The panel is opened again after the login, and only then expanded to show the
            // friends.
            OpenFriends(play);
            play.Tap("FriendsConnectPanel.OnExpand");
            var panel = Play.Find<FriendsPanel>();
            // There is one cell per friend, so two here.
            Assert.Equal(2, panel.GetComponentsInChildren<FacebookFriendCell>().Length);
            play.Tap("FriendsPanel.InvitePressed");
            play.Wait(1);
            // The invite's logged request lists both friend ids under "to", in the order they were
            // given.
            Assert.True(play.Logged("\"to\":[\"201\",\"202\"]"));
        }
        finally { FB.LogOut(); }
    }

    [Fact]
    public void LoggedOutTheLoginIsCancelledAndTheLoginShowsAgain()
    {
        using var play = Play.Home();
        // Nothing calls FB.TestLogIn here, so pressing login ends as a cancelled login.
        OpenFriends(play);
        play.Tap("FriendsConnectPanel.OnFacebookConnect");
        play.Tap("FacebookConnectPanel.LoginPressed");
        play.Wait(1);
        Assert.True(play.Logged("User cancelled login"));
        Assert.False(FacebookManager.Instance.IsLoggedIn);
        Assert.Empty(FacebookManager.Instance.FriendsList);
        var connect = PanelManager.Instance.GetPanel<FriendsConnectPanel>();
        // loginParent is a private field, so it is read by reflection. Its object still being
        // active means the connect panel still offers the login.
        Assert.True(((Transform)typeof(FriendsConnectPanel).GetField("loginParent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(connect)).gameObject.activeSelf);
    }

    [Fact]
    public void VisitAFriendsHouseAndComeBack()
    {
        using var play = Play.Home();
        try
        {
            Visit(play);
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(2, FriendHouseController.Instance.RoomsRenovated.Count);
            Assert.Equal(new[] { "00001a" }, FriendHouseController.Instance.GetRoom("R01").RoomFurniture.LoadedItems.Select(i => i.Data.ItemId));
            Assert.Equal(2, Object.FindObjectsOfType<KittyController>().Length);

            play.Tap("FriendsHousePanel.ReturnHomePressed");
            play.Wait(3);
            Assert.Equal("Home", SceneManager.GetActiveScene().name);
            // The instance is null once the friend's house is left, so nothing of that scene stays
            // reachable.
            Assert.Null(FriendHouseController.Instance);
        }
        finally { FB.LogOut(); }
    }

    // A visit and the way home throw nothing, and the player's own furniture counts are not taken from the friend's rooms.
    [Fact]
    public void AVisitLogsNoExceptionAndLeavesThePlayersFurnitureCounts()
    {
        using var play = Play.Home();
        try
        {
            // These are the player's saved furniture counts before the visit. An empty string is
            // the default when no value has been saved.
            string counts = TorvaRa.MKPlayerPrefs.GetString(ItemManager.prefsKey, "");
            Visit(play);
            play.Tap("FriendsHousePanel.ReturnHomePressed");
            play.Wait(3);
            // Logged matches anywhere in a line, so this also catches exception messages logged at
            // the Error level.
            Assert.False(play.Logged("Exception"));
            Assert.Equal(counts, TorvaRa.MKPlayerPrefs.GetString(ItemManager.prefsKey, ""));
        }
        finally { FB.LogOut(); }
    }

    // Logged in with one friend, Bo, whose house the friends panel visits.
    static void Visit(Play play)
    {
        // With a single friend there is only one friend cell, so the visit button that is tapped
        // is Bo's.
        FB.TestLogIn("100", "Ann Lee", new[] { ("201", "Bo Ray") });
        OpenFriends(play);
        play.Tap("FriendsConnectPanel.OnFacebookConnect");
        play.Tap("FacebookConnectPanel.LoginPressed");
        play.Wait(1);
        OpenFriends(play);
        play.Tap("FriendsConnectPanel.OnExpand");
        play.Tap("FacebookFriendCell.VisitButtonPressed");
        // Three seconds of frames give the friend's house scene time to load.
        play.Wait(3);
    }

    // The HUD's friends button returns at once, so the friends panel is opened as its button would.
    static void OpenFriends(Play play)
    {
        // The host's tap line names the method and its arguments, which here are the panel type
        // and true.
        play.Tap("PanelManager.ShowPanel FriendsConnectPanel true");
        play.Wait(0.1f);
    }
}
