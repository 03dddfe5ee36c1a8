// Jobs 9-13: content codes, support tickets, user notifications, email registration, receipt validation.
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaRa.Networking;
using TorvaRa.Networking.ContentCodes;
using TorvaRa.Networking.EmailRegistration;
using TorvaRa.Networking.UserIdentification;
using TorvaRa.Networking.UserNotifications;
using UnityEngine;
using Xunit;

namespace Game.Tests.Networking;

[Collection("net")]
public class ServiceTests
{
    /// <summary>
    /// Redeem returns the error and content passed to RequestContent's callback together, as one
    /// tuple.
    /// </summary>
    static (string error, MKContentCode content) Redeem(string code) =>
        Net.Wait<(string, MKContentCode)>(done => MKContentCodes.RequestContent(code, (e, c) => done((e, c))));

    [Fact]
    public void ACodeRedeemsOnceForItsContent()
    {
        string folder = Net.Start();
        Net.User();

        // The code matches regardless of case: "welcome", "WELCOME" and "Welcome" hit the same
        // code, and the later attempts are refused.
        Assert.Contains("\"amount\":50", Redeem("welcome").content.json);
        Assert.Equal("This code has already been redeemed.", Redeem("WELCOME").error);

        // The refusal outlasts a restart on the same folder, so the record of the redemption is
        // kept with it.
        Net.Start(folder);
        Assert.Equal("This code has already been redeemed.", Redeem("Welcome").error);
    }

    [Fact]
    public void TheServerRefusesUnknownSpentAndRepeatedCodes()
    {
        // A fresh code name for each run means a single-use code on the shared server cannot have
        // been spent by an earlier run.
        string code = "ONCE" + Guid.NewGuid().ToString("N").ToUpperInvariant();
        // Uses = 1 allows exactly one redemption, and the entry is added under Gate.
        lock (Net.Server.Gate) Net.Server.Codes[code] = new GameServer.ContentCode { Json = "{}", Uses = 1 };
        Net.Start();
        string id = Net.User().userId;

        Assert.Equal("Unable to locate matching code on server.", Redeem("nosuch").error);
        Assert.Equal("Unable to locate matching code on server.", Redeem("nosuch").error);   // a failure is not recorded
        Assert.Equal("This code has no more uses remaining.", Redeem("usedup").error);
        // A null error means the code was redeemed.
        Assert.Null(Redeem(code).error);

        Net.Start();   // the same user on a new install, which has no record of the code
        // The same user id on an install without the record gets the server's eligibility refusal
        // instead of the already-redeemed message.
        PlayerPrefs.SetString("MKNet_UserID", id);
        Net.User();
        Assert.Equal("UserID not eligible to redeem this code.", Redeem(code).error);
    }

    /// <summary>
    /// Support returns the success flag and error from SendSupportRequest's callback as a tuple.
    /// </summary>
    static (bool ok, MKSupport.Error error) Support(string email, string message) =>
        Net.Wait<(bool, MKSupport.Error)>(done => MKSupport.SendSupportRequest(email, message, (ok, e) => done((ok, e))));

    [Fact]
    public void ASupportTicketReachesTheServer()
    {
        Net.Start();
        string id = Net.User().userId;

        Assert.Equal((true, MKSupport.Error.None), Support("cat@example.com", "The cat is stuck."));
        // The server's ticket list is read under Gate.
        lock (Net.Server.Gate)
            Assert.Contains(Net.Server.Tickets, t => t.UserId == id && t.Email == "cat@example.com" && t.Message == "The cat is stuck.");
    }

    [Fact]
    public void SupportChecksUserEmailAndMessageThenTheServersLimit()
    {
        Net.Start();
        // The user check comes first: without a user, NoUser is returned even for a well-formed
        // email.
        Assert.Equal((false, MKSupport.Error.NoUser), Support("cat@example.com", "hi"));
        Net.User();
        // The bad email is reported before the empty message.
        Assert.Equal((false, MKSupport.Error.BadEmail), Support("cat@example", ""));
        // A 1001-character message is refused, while the loop below accepts 1000 characters.
        Assert.Equal((false, MKSupport.Error.BadMessage), Support("cat@example.com", new string('a', 1001)));

        // The server's TicketLimit is filled with accepted tickets, and the next one is refused
        // with MaxTicketLimit.
        for (int i = 0; i < Net.Server.TicketLimit; i++)
            Assert.True(Support("cat@example.com", new string('a', 1000)).ok);
        Assert.Equal((false, MKSupport.Error.MaxTicketLimit), Support("cat@example.com", "again"));

        Net.PointAt(Net.Nowhere);
        // An unreachable server gives RequestFailed rather than a validation error.
        Assert.Equal((false, MKSupport.Error.RequestFailed), Support("cat@example.com", "again"));
    }

    /// <summary>
    /// Get returns the list from GetNotifications; deleteOnGet asks for the returned notifications
    /// to be removed.
    /// </summary>
    static List<MKUserNotification> Get(bool deleteOnGet) =>
        Net.Wait<List<MKUserNotification>>(done => MKUserNotifications.GetNotifications(deleteOnGet, l => done(l)));

    [Fact]
    public void ANotificationIsPostedReadAndDeleted()
    {
        Net.Start();
        var me = Net.User();
        var note = new MKRequestPostNotification.Notification { json = "{\"gift\":1}", targetUser = me.CreateIdentifier(UserDataSyncServiceIdType.MKNet, me.userId) };

        // Posting the same notification twice stores two separate entries, each with its own id.
        Assert.True(Net.Ok(cb => MKUserNotifications.PostNotifications(new[] { note, note }, cb)));
        var got = Get(false);
        Assert.Equal(new[] { "{\"gift\":1}", "{\"gift\":1}" }, got.Select(n => n.json));

        Assert.True(Net.Ok(cb => MKUserNotifications.DeleteNotification(got[0].id, cb)));
        // After one deletion, Get(true) returns the remaining entry and removes it, so the next
        // Get is empty.
        Assert.Single(Get(true));
        Assert.Empty(Get(false));
    }

    [Fact]
    public void NotificationsWithoutContentTargetOrIdsAreRefused()
    {
        Net.Start();
        Net.User();
        var stranger = new MKIdentifier { type = UserDataSyncServiceIdType.MKNet, id = "nobody" };

        // An empty batch, empty json, a missing target, a target that is not a known user and an
        // empty id list are each refused.
        Assert.False(Net.Ok(cb => MKUserNotifications.PostNotifications(new MKRequestPostNotification.Notification[0], cb)));
        Assert.False(Net.Ok(cb => MKUserNotifications.PostNotification(new MKRequestPostNotification.Notification { json = "", targetUser = stranger }, cb)));
        Assert.False(Net.Ok(cb => MKUserNotifications.PostNotification(new MKRequestPostNotification.Notification { json = "{}" }, cb)));
        Assert.False(Net.Ok(cb => MKUserNotifications.PostNotification(new MKRequestPostNotification.Notification { json = "{}", targetUser = stranger }, cb)));
        Assert.False(Net.Ok(cb => MKUserNotifications.DeleteNotifications(new int[0], cb)));
    }

    /// <summary>
    /// Status returns the EmailStatus from CheckEmailStatus's callback.
    /// </summary>
    static EmailStatus Status(string email) =>
        Net.Wait<EmailStatus>(done => MKEmailRegistration.CheckEmailStatus(email, s => done(s)));

    [Fact]
    public void AnEmailIsRegisteredThenVerifiedWithItsCode()
    {
        Net.Start();
        string email = Guid.NewGuid().ToString("N") + "@example.com";
        Assert.Equal(EmailStatus.NotRegistered, Status(email));

        Assert.True(Net.Ok(cb => MKEmailRegistration.RegisterEmail(email, "Ann", "Lee", true, cb)));
        Assert.Equal(EmailStatus.Unverified, Status(email));
        Assert.False(Net.Ok(cb => MKEmailRegistration.VerifyEmail(email, "wrong", cb)));
        string code;
        // The verification code is read from the server's own record, under Gate.
        lock (Net.Server.Gate) code = Net.Server.Emails[email].Code;
        Assert.True(Net.Ok(cb => MKEmailRegistration.VerifyEmail(email, code, cb)));
        Assert.Equal(EmailStatus.Verified, Status(email));

        // A malformed address is refused at registration.
        Assert.False(Net.Ok(cb => MKEmailRegistration.RegisterEmail("not an email", "Ann", "Lee", true, cb)));
    }

    /// <summary>
    /// Verify returns the bool passed to VerifyReceipt's callback.
    /// </summary>
    static bool Verify(string receipt) => Net.Wait<bool>(done => MKReceiptValidation.VerifyReceipt(receipt, ok => done(ok)));

    [Fact]
    public void AReceiptIsValidOnlyWhenTheServerSaysSo()
    {
        Net.Start();
        // With the server's ReceiptsValid left false, a receipt is rejected.
        Assert.False(Verify("receipt-1"));
        // A null callback throws at once, before any request.
        Assert.Throws<ArgumentNullException>(() => MKReceiptValidation.VerifyReceipt("receipt-1", null));
        // The finally block resets ReceiptsValid so later tests see receipts rejected again.
        try
        {
            Net.Server.ReceiptsValid = true;
            Assert.True(Verify("receipt-1"));
            // An empty receipt is rejected even while the server accepts receipts, and an
            // unreachable server also gives false.
            Assert.False(Verify(""));
            Net.PointAt(Net.Nowhere);
            Assert.False(Verify("receipt-1"));
        }
        finally { Net.Server.ReceiptsValid = false; }
    }
}
