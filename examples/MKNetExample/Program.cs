// An example of the backend library as its users call it, against the running backend stand-in: the user,
// an id linked to it, a notification, an email's registration and status, the bundle manifest, a realtime room.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TorvaRa.Networking;
using TorvaRa.Networking.EmailRegistration;
using TorvaRa.Networking.Realtime;
using TorvaRa.Networking.UserIdentification;
using TorvaRa.Networking.UserNotifications;
using UnityEngine;

namespace MKNetExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The data folder is the first argument, or else MKNetExample under the temp path;
            // CreateDirectory does nothing if the folder already exists.
            Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "MKNetExample");
            Directory.CreateDirectory(Application.persistentDataPath);

            // Each library call is made synchronous by Wait, which hands it a done callback and
            // returns whatever done receives.
            bool ok = Wait<bool>(done => MKUserID.Initialize(MKUserID.InitMode.RecoverOrCreateNew, r => done(r)));
            MKUser me = MKUserID.CurrentUser;
            Console.WriteLine($"user: {ok}, {me?.userId}");
            if (me == null) return;   // no backend at the settings' address

            // Building the id from userId gives each new user a distinct Facebook id to link.
            string facebookId = "example-" + me.userId;
            ok = Wait<bool>(done => MKUserID.AuthenticatedWithThirdParty(UserDataSyncServiceIdType.Facebook, facebookId, r => done(r)));
            var link = new List<MKIdentifier> { new MKIdentifier { type = UserDataSyncServiceIdType.Facebook, id = facebookId } };
            List<MKIdentifier> held = Wait<List<MKIdentifier>>(done => MKUserID.LinkIdentifiers(link, r => done(r)));
            Console.WriteLine($"link: {ok}, {facebookId} is held by {held[0].userId}");

            // The notification's target is the current user itself, under an MKNet-type identifier
            // made by CreateIdentifier.
            var note = new MKRequestPostNotification.Notification { json = "{\"gift\":1}", targetUser = me.CreateIdentifier(UserDataSyncServiceIdType.MKNet, me.userId) };
            ok = Wait<bool>(done => MKUserNotifications.PostNotification(note, r => done(r)));
            List<MKUserNotification> notes = Wait<List<MKUserNotification>>(done => MKUserNotifications.GetNotifications(true, r => done(r)));
            Console.WriteLine($"notification: {ok}, read {notes.Count}: {notes[0].json}");

            ok = Wait<bool>(done => MKEmailRegistration.RegisterEmail("cat@example.com", "Ann", "Lee", true, r => done(r)));
            EmailStatus status = Wait<EmailStatus>(done => MKEmailRegistration.CheckEmailStatus("cat@example.com", r => done(r)));
            Console.WriteLine($"email: {ok}, {status} (the code is on the stand-in's console)");

            ok = Wait<bool>(done => MKAssetBundles.Initialize(r => done(r)));
            Console.WriteLine($"bundle manifest: {ok}, to update: {string.Join(", ", MKAssetBundles.GetAllBundlesToUpdate())}");

            // Because of using var, the client is disposed when Main ends, even if a later step
            // throws.
            using var client = new MKNetTcpClient("127.0.0.1", 5181);
            EngineLoop.Ticked += _ => client.Update();   // as a behaviour's Update would, each frame
            // The Ticked handler must be hooked first: Wait ticks the loop, each tick runs
            // client.Update, and only that lets onConnectionReady fire.
            Wait<bool>(done => client.onConnectionReady += () => done(true));
            client.JoinRoom("example room", "visit");
            Console.WriteLine($"realtime: ready {client.Ready}, joining example_room visit");
            client.Close();
        }

        // Runs frames until the call's callback gives its result, as the game's frames would.
        static T Wait<T>(Action<Action<T>> call)
        {
            bool got = false;
            T result = default;
            // The callback may fire inside call itself, before the loop starts; then got is
            // already true and no frame is ticked.
            call(r => { result = r; got = true; });
            while (!got)
            {
                Thread.Sleep(10);
                // Each pass sleeps 10 ms and ticks the engine loop by the same 0.01 s, so Ticked
                // handlers such as the client's Update get to run.
                EngineLoop.Tick(0.01f);
            }
            return result;
        }
    }
}
