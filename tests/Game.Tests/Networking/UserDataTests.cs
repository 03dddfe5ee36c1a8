// Jobs 7 and 8: tracked prefs (MKUserData, PrefsPorter); user data saved to and loaded from the server, conflicts resolved.
using System.Collections.Generic;
using TorvaRa.Networking.UserData;
using TorvaRa.Networking.UserIdentification;
using UnityEngine;
using Xunit;

namespace Game.Tests.Networking;

/// <summary>
/// The class shares the "net" collection with the realtime tests, so xUnit never runs the two in
/// parallel. Each test calls Net.Start first, because MKUserData's static state and Net.Server are
/// shared by every test.
/// </summary>
[Collection("net")]
public class UserDataTests
{
    [Fact]
    public void TrackedPrefsAreSetReadDeletedAndKeptOverARestart()
    {
        // Net.Start returns a folder, and passing it back below restarts over the same stored
        // prefs. That is how the test shows that Save kept the values.
        string folder = Net.Start();
        MKUserData.SetInt("coins", 5);
        MKUserData.SetFloat("volume", 0.5f);
        MKUserData.SetBool("music", true);
        MKUserData.SetString("name", "Tom");
        // The delete reaches PlayerPrefs as well as MKUserData, as the two HasKey checks below
        // show.
        MKUserData.DeleteKey("name");

        Assert.Equal((5, 0.5f, true), (MKUserData.GetInt("coins"), MKUserData.GetFloat("volume"), MKUserData.GetBool("music")));
        Assert.False(MKUserData.HasKey("name"));
        Assert.False(PlayerPrefs.HasKey("name"));
        Assert.Equal(4, MKUserData.PendingChangesCount);   // three values and one delete
        MKUserData.Save();

        Net.Start(folder);
        Assert.True(MKUserData.HasKey("coins"));
        Assert.Equal(6, MKUserData.PendingChangesCount);   // plus the app version and save date that Save stamps
        var local = MKUserData.HarvestLocalData();
        // The bool is harvested as an integer: music set to true comes back as 1 among the
        // integers.
        Assert.Equal((5, 1, 0.5f), (local.integers["coins"], local.integers["music"], local.floats["volume"]));
        Assert.Equal("1.0.0", local.strings[MKUserData.APP_VERSION_KEY]);

        PlayerPrefs.SetInt("legacy", 7);
        Assert.False(MKUserData.HasKey("legacy"));
        // The value stays 7 even though typeof(bool) is given, so a recovered int-backed key lands
        // among the integers without being narrowed to 0 or 1.
        PrefsPorter.RecoverPreferenceKey("legacy", typeof(bool));
        // A key missing from PlayerPrefs is not tracked after recovery.
        PrefsPorter.RecoverPreferenceKey("absent", typeof(string));
        Assert.Equal(7, MKUserData.HarvestLocalData().integers["legacy"]);
        Assert.False(MKUserData.HasKey("absent"));

        // DeleteAll removes every tracked key, both from MKUserData and from PlayerPrefs.
        MKUserData.DeleteAll();
        Assert.False(MKUserData.HasKey("coins") || MKUserData.HasKey("legacy"));
        Assert.False(PlayerPrefs.HasKey("coins"));
    }

    [Fact]
    public void OnlyChangesAreQueuedAndDeferredSavesWaitForSave()
    {
        Net.Start();
        MKUserData.SetInt("a", 1);
        // Setting the same value again queues nothing new, so the count stays at 1.
        MKUserData.SetInt("a", 1);
        Assert.Equal(1, MKUserData.PendingChangesCount);
        MKUserData.DeleteKey("a");
        MKUserData.SetInt("a", 2);   // takes the key off the delete queue
        // A delete followed by a set nets one pending change, not two.
        Assert.Equal(1, MKUserData.PendingChangesCount);

        // With deferPrefSaves on, GetInt already sees 3, but PlayerPrefs lacks the key until Save
        // writes it.
        Net.Setting("deferPrefSaves", true);
        MKUserData.SetInt("b", 3);
        Assert.False(PlayerPrefs.HasKey("b"));
        Assert.Equal(3, MKUserData.GetInt("b"));
        MKUserData.Save();
        Assert.Equal(3, PlayerPrefs.GetInt("b"));
    }

    // A conflict resolver that gives the answer and keeps the remote data it was shown.
    static MKUserData.ConflictResolverDelegate Answer(ConflictResolutionType answer, List<MKUserDataCollection> shown = null) =>
        (local, remote, callback) => { shown?.Add(remote); callback(answer); };

    // Sets the coins, saves to the server and gives the outcome.
    static bool SaveCoins(int coins)
    {
        // The handler is removed after the first outcome, so later saves in the same test don't
        // add to this list.
        var saves = new List<bool>();
        MKUserData.onServerSaveComplete += saves.Add;
        MKUserData.SetInt("coins", coins);
        MKUserData.SaveToServer();
        Net.Until(() => saves.Count > 0);
        MKUserData.onServerSaveComplete -= saves.Add;
        return saves[0];
    }

    static (int version, int coins) Stored(string userId)
    {
        // Reads under Net.Server.Gate. A result of -1 means the server holds no coins key.
        lock (Net.Server.Gate) return (Net.Server.Data[userId].Version, Net.Server.Data[userId].Integers.GetValueOrDefault("coins", -1));
    }

    [Fact]
    public void SaveSendsTheChangesOnceAndTheServerKeepsThem()
    {
        Net.Start();
        var user = Net.User(Answer(ConflictResolutionType.Local));
        var saves = new List<bool>();
        MKUserData.onServerSaveComplete += saves.Add;

        MKUserData.SetInt("coins", 5);
        MKUserData.SaveToServer();
        // SaveToServer takes the pending changes and enters Saving right away, before the server
        // answers.
        Assert.Equal(MKUserData.State.Saving, MKUserData.CurrentState);
        Assert.Equal(0, MKUserData.PendingChangesCount);
        Net.Until(() => saves.Count == 1);
        Assert.True(SaveCoins(6));

        Assert.Equal(new[] { true, true }, saves);
        // Each successful save raises the server version by one: two saves give version 2.
        Assert.Equal((2, 6), Stored(user.userId));

        // A key deleted, then all data reset: the server deletes both.
        MKUserData.SetInt("gems", 2);
        Assert.True(SaveCoins(7));
        MKUserData.DeleteKey("gems");
        MKUserData.DeleteAll();
        Assert.True(SaveCoins(1));
        // gems was deleted and then wiped by DeleteAll, and the next save still makes the server
        // drop it.
        lock (Net.Server.Gate) Assert.False(Net.Server.Data[user.userId].Integers.ContainsKey("gems"));
    }

    [Fact]
    public void ALoadThatMeetsOtherDataAsksTheResolverEachWay()
    {
        Net.Start();
        string id = Net.User(Answer(ConflictResolutionType.Local)).userId;
        // The first install saves coins 5 as version 1.
        SaveCoins(5);

        Net.Start();   // a new install that keeps its own data
        // Storing the same id under "MKNet_UserID" makes Net.User sign in as that user from a
        // fresh install.
        PlayerPrefs.SetString("MKNet_UserID", id);
        MKUserData.SetInt("gems", 3);
        var shown = new List<MKUserDataCollection>();
        var loads = new List<bool>();
        MKUserData.onServerLoadComplete += loads.Add;
        // The local gems meet the server's coins, so the resolver is shown the remote copy.
        // Answering Local uploads gems 3 as version 2, and coins drops to -1.
        Net.User(Answer(ConflictResolutionType.Local, shown));
        Assert.Equal(5, shown[0].integers["coins"]);
        Assert.Equal(new[] { true }, loads);
        Assert.Equal((2, -1), Stored(id));
        lock (Net.Server.Gate) Assert.Equal(3, Net.Server.Data[id].Integers["gems"]);

        Net.Start();   // a new install that takes the server's data, with deferred saves
        PlayerPrefs.SetString("MKNet_UserID", id);
        Net.Setting("deferPrefSaves", true);
        MKUserData.SetInt("coins", 1);
        // Answering Remote replaces local data: coins 1, set before sign-in, is gone, and gems 3
        // comes down from the server.
        Net.User(Answer(ConflictResolutionType.Remote));
        Assert.Equal(3, MKUserData.GetInt("gems"));
        Assert.False(MKUserData.HasKey("coins"));
    }

    [Fact]
    public void ASaveThatMeetsANewerCopyIsResolvedAndOneFromThisDeviceWithoutAsking()
    {
        Net.Start();
        var shown = new List<MKUserDataCollection>();
        string id = Net.User(Answer(ConflictResolutionType.Remote, shown)).userId;
        SaveCoins(5);

        lock (Net.Server.Gate)   // another device saved meanwhile
        {
            Net.Server.Data[id].Version++;
            Net.Server.Data[id].Integers["coins"] = 9;
            Net.Server.Data[id].Strings[MKUserData.LAST_SAVE_DEVICE_ID] = "another device";
        }
        MKUserData.SetInt("gems", 4);
        // The server is one version ahead and was last saved by another device, so the save
        // reports false. The resolver answers Remote, and the local coins become 9.
        Assert.False(SaveCoins(6));
        Assert.Equal(9, MKUserData.GetInt("coins"));
        MKUserData.SetInt("hats", 1);
        Assert.True(SaveCoins(9));   // the discarded coins and gems are not sent again
        // The version was 1 after the first save, 2 after the bump, and 3 after this save.
        Assert.Equal((3, 9), Stored(id));
        lock (Net.Server.Gate) Assert.Equal((false, 1), (Net.Server.Data[id].Integers.ContainsKey("gems"), Net.Server.Data[id].Integers["hats"]));

        lock (Net.Server.Gate)   // this device's own save, one version on
        {
            Net.Server.Data[id].Version++;
            Net.Server.Data[id].Strings[MKUserData.LAST_SAVE_DEVICE_ID] = SystemInfo.deviceUniqueIdentifier;
        }
        // The newer copy came from this device, so the resolver is not called again (shown stays
        // single). The save goes through: 3, plus the bump, plus one save, gives 5.
        Assert.True(SaveCoins(7));
        Assert.Single(shown);
        Assert.Equal((5, 7), Stored(id));
    }

    [Fact]
    public void WithoutAResolverOrUserOrServerChangesStayLocalAndPending()
    {
        Net.Start();
        Net.User();
        var loads = new List<bool>();
        MKUserData.onServerLoadComplete += loads.Add;
        // Net.User got no resolver, so the load reports false at once and the save below stays
        // Idle.
        MKUserData.LoadFromServer();
        Assert.Equal(new[] { false }, loads);
        MKUserData.SaveToServer();
        Assert.Equal(MKUserData.State.Idle, MKUserData.CurrentState);

        Net.Start();   // no user
        MKUserData.conflictResolver = Answer(ConflictResolutionType.Local);
        MKUserData.SetInt("coins", 1);
        // With no signed-in user, a save stays Idle even with a resolver set.
        MKUserData.SaveToServer();
        Assert.Equal(MKUserData.State.Idle, MKUserData.CurrentState);

        MKUser user = Net.User(Answer(ConflictResolutionType.Local));
        // With the server address pointed at Net.Nowhere, the save fails and its changes stay
        // pending. After pointing back at Net.Url, the retry succeeds as version 1.
        Net.PointAt(Net.Nowhere);
        Assert.False(SaveCoins(1));
        Assert.True(MKUserData.PendingChangesCount > 0);
        Net.PointAt(Net.Url);
        Assert.True(SaveCoins(1));
        Assert.Equal((1, 1), Stored(user.userId));
    }
}
