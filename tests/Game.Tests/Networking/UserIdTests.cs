// Jobs 5 and 6: create or recover the user (MKUserID.Initialize); third-party ids, user sync, id links.
using System;
using System.Collections.Generic;
using TorvaRa.Networking;
using TorvaRa.Networking.UserIdentification;
using UnityEngine;
using Xunit;

namespace Game.Tests.Networking;

/// <summary>
/// The tests share the "net" collection, so xunit does not run them in parallel with one another;
/// they all use the static MKUserID state and Net.Server.
/// </summary>
[Collection("net")]
public class UserIdTests
{
    /// <summary>
    /// PlayerPrefs key holding the saved user id, which the tests read and also plant by hand.
    /// </summary>
    const string SavedIdKey = "MKNet_UserID";
    const UserDataSyncServiceIdType Facebook = UserDataSyncServiceIdType.Facebook;

    /// <summary>
    /// Runs MKUserID.Initialize in the given mode and returns the success flag its callback
    /// reports, as collected by Net.Ok.
    /// </summary>
    static bool Initialize(MKUserID.InitMode mode) => Net.Ok(done => MKUserID.Initialize(mode, done));

    static string Holder(UserDataSyncServiceIdType type, string id)
    {
        // Looks up which user id the test server has on record for a (type, id) pair, or null if
        // none, under Net.Server.Gate like every server read here.
        lock (Net.Server.Gate) return Net.Server.Identifiers.GetValueOrDefault(((int)type, id));
    }

    [Fact]
    public void AUserIsCreatedThenRecoveredBySavedIdOrByDevice()
    {
        Net.Start();
        int calls = 0;
        MKUserID.Initialize(MKUserID.InitMode.RecoverOrCreateNew, ok => calls++);
        // This call is made while the first is still running, so it gets no callback and calls
        // ends at 1, not 11.
        MKUserID.Initialize(MKUserID.InitMode.RecoverOrCreateNew, ok => calls += 10);   // refused while running
        Net.Until(() => calls > 0);
        string id = MKUserID.CurrentUser.userId;
        Assert.Equal(1, calls);
        // Creating the user saves its id locally and records this device's identifier as an
        // OriginalDevice id held by that user.
        Assert.Equal(id, PlayerPrefs.GetString(SavedIdKey));
        Assert.Equal(id, Holder(UserDataSyncServiceIdType.OriginalDevice, MKUserID.DeviceIdentifier.id));

        Net.Start();   // another device that knows the saved id
        // A fresh device that has the saved id planted, so RecoverOnly finds the existing user by
        // that id.
        PlayerPrefs.SetString(SavedIdKey, id);
        Assert.True(Initialize(MKUserID.InitMode.RecoverOnly));
        Assert.Equal(id, MKUserID.CurrentUser.userId);

        Net.Start(deviceId: MKUserID.DeviceIdentifier.id);   // the same device with its data wiped
        // No saved id this time, so recovery has to go by the device identifier.
        Assert.True(Initialize(MKUserID.InitMode.RecoverOnly));
        Assert.Equal(id, MKUserID.CurrentUser.userId);
    }

    [Fact]
    public void RecoverOnlyAndANetworkErrorCreateNoUser()
    {
        Net.Start();
        // The server knows no user with this id, so RecoverOnly must fail and leave CurrentUser
        // null.
        PlayerPrefs.SetString(SavedIdKey, "no-such-user");
        int users;
        // The user count is kept to prove below that failed calls create no user.
        lock (Net.Server.Gate) users = Net.Server.Users.Count;

        Assert.False(Initialize(MKUserID.InitMode.RecoverOnly));
        Assert.Null(MKUserID.CurrentUser);

        // With the server unreachable, even RecoverOrCreateNew fails.
        Net.PointAt(Net.Nowhere);
        Assert.False(Initialize(MKUserID.InitMode.RecoverOrCreateNew));
        lock (Net.Server.Gate) Assert.Equal(users, Net.Server.Users.Count);
    }

    [Fact]
    public void AThirdPartyIdLinksSyncsAndDisconnects()
    {
        Net.Start();
        var user = Net.User();
        string fb = "fb-" + Guid.NewGuid();

        Assert.True(Net.Ok(cb => MKUserID.AuthenticatedWithThirdParty(Facebook, fb, cb)));
        Assert.Equal(user.userId, Holder(Facebook, fb));
        // Repeating the call succeeds because the id is already linked to this user.
        Assert.True(Net.Ok(cb => MKUserID.AuthenticatedWithThirdParty(Facebook, fb, cb)));   // already this user's

        var ids = new List<MKIdentifier> { new MKIdentifier { type = Facebook, id = fb }, new MKIdentifier { type = Facebook, id = "unknown" } };
        var links = Net.Wait<List<MKIdentifier>>(done => MKUserID.LinkIdentifiers(ids, l => done(l)));
        // Answers come per id, in order: the linked id maps to the user, the unknown one to null.
        Assert.Equal(new[] { user.userId, null }, links.ConvertAll(l => l.userId));

        user.name = "Tom";
        // SaveUserChanges takes no callback, so the test polls the server until the new name
        // arrives.
        MKUserID.SaveUserChanges();
        Net.Until(() => { lock (Net.Server.Gate) return Net.Server.Users[user.userId].Name == "Tom"; });

        Assert.True(Net.Ok(cb => MKUserID.DisconnectThirdParty(Facebook, fb, cb)));
        Assert.Null(Holder(Facebook, fb));
        // A second disconnect fails because the id is no longer linked.
        Assert.False(Net.Ok(cb => MKUserID.DisconnectThirdParty(Facebook, fb, cb)));
    }

    [Fact]
    public void AnIdHeldByAnotherUserMovesThisDeviceToThatUser()
    {
        Net.Start();
        var first = Net.User();
        string fb = "fb-" + Guid.NewGuid();
        Assert.True(Net.Ok(cb => MKUserID.AuthenticatedWithThirdParty(Facebook, fb, cb)));

        Net.Start();
        var second = Net.User();
        Assert.NotEqual(first.userId, second.userId);
        // The id is held by the first user, so this device switches to that user and its
        // OriginalDevice id moves with it.
        Assert.True(Net.Ok(cb => MKUserID.AuthenticatedWithThirdParty(Facebook, fb, cb)));

        Assert.Equal(first.userId, MKUserID.CurrentUser.userId);
        Assert.Equal(first.userId, Holder(UserDataSyncServiceIdType.OriginalDevice, SystemInfo.deviceUniqueIdentifier));

        // The library's own ids and a blank id are refused before any request.
        Assert.False(Net.Ok(cb => MKUserID.AuthenticatedWithThirdParty(UserDataSyncServiceIdType.OriginalDevice, "x", cb)));
        Assert.False(Net.Ok(cb => MKUserID.AuthenticatedWithThirdParty(Facebook, "", cb)));
    }
}
