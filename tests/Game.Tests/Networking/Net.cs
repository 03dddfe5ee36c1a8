// Shared ground for the networking tests: the backend stand-in started once, a fresh start of the
// library as a new process on a data folder, frames run until a condition holds, and a probe server.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using GameServer;
using TorvaRa.Networking;
using TorvaRa.Networking.ContentCodes;
using TorvaRa.Networking.UserData;
using TorvaRa.Networking.UserIdentification;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests.Networking;

/// <summary>
/// xUnit creates one ServerFixture for all classes in the "net" collection and disposes it after
/// the last of them. With parallelization disabled for the assembly, these tests run one at a time
/// over the shared static state.
/// </summary>
[CollectionDefinition("net")]
public class NetCollection : ICollectionFixture<ServerFixture> { }

public sealed class ServerFixture : IDisposable
{
    /// <summary>
    /// Port 5180 matches Net.Url.
    /// </summary>
    public ServerFixture() { Net.Server = Server.Start(5180, 5181, null, 0); }

    public void Dispose()
    {
        Net.Server.Stop();
        // Every folder made by Start lies under Folders, so this removes all test data at once.
        if (Directory.Exists(Net.Folders)) Directory.Delete(Net.Folders, true);
    }
}

public static class Net
{
    /// <summary>
    /// No listener is started on Nowhere in this code.
    /// </summary>
    public const string Url = "http://127.0.0.1:5180", Nowhere = "http://127.0.0.1:5189";
    /// <summary>
    /// The Guid makes the root unique to each test run.
    /// </summary>
    public static readonly string Folders = Path.Combine(Path.GetTempPath(), "net-tests-" + Guid.NewGuid().ToString("N"));
    public static Server Server;

    /// <summary>
    /// Get and Set use these flags to reach public, private, static and instance members alike.
    /// </summary>
    const BindingFlags Any = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // What a process start gives the library's static state: nothing kept but what the data folder holds.
    static readonly (Type type, string member, object value)[] startState =
    {
        (typeof(MKNetSettings), "instance", null),
        (typeof(MKConnect), "connected", false), (typeof(MKConnect), "firstValueSet", true), (typeof(MKConnect), "onConnectedStateChanged", null),
        (typeof(MKNetTime), "offsetFromServerMilliseconds", 0L), (typeof(MKNetTime), "needsCacheLoad", true), (typeof(MKNetTime), "trustworthyWindowMs", 0L),
        (typeof(MKConfig), "Config", null), (typeof(MKConfig), "onConfigRequestComplete", null),
        (typeof(MKAssetBundles), "currentState", MKAssetBundles.State.Uninitialized), (typeof(MKAssetBundles), "loadedBundles", null),
        (typeof(MKUserID), "CurrentUser", null), (typeof(MKUserID), "CurrentUserIdentifier", null), (typeof(MKUserID), "initializing", false),
        (typeof(MKUserID), "initialized", false), (typeof(MKUserID), "onInitComplete", null), (typeof(MKUserID), "onUserSet", null),
        (typeof(MKUserData), "initialized", false), (typeof(MKUserData), "initializedServerBits", false), (typeof(MKUserData), "firstSave", true),
        (typeof(MKUserData), "pendingChanges", null), (typeof(MKUserData), "saveInProgress", null), (typeof(MKUserData), "CurrentState", MKUserData.State.Idle),
        (typeof(MKUserData), "conflictResolver", null), (typeof(MKUserData), "onServerLoadComplete", null), (typeof(MKUserData), "onServerSaveComplete", null),
        (typeof(MKContentCodes), "redeemedIds", null),
    };

    /// <summary>Starts the program on a data folder (a new one, a new device, unless given), as the host does, and returns the folder.</summary>
    public static string Start(string folder = null, string deviceId = null, Action settings = null)
    {
        // Without a folder, each start gets a new one, so it looks like a new install.
        folder ??= Path.Combine(Folders, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // The device id file is written only when an id is given, letting two folders share a
        // device.
        if (deviceId != null) File.WriteAllText(Path.Combine(folder, "DeviceId.txt"), deviceId);
        // Everything the library saves or loads now goes to this folder.
        Application.persistentDataPath = folder;
        EngineLoop.Reset();
        foreach (var (type, member, value) in startState) Set(type, null, member, value);
        // The cached config and manifest objects are kept, but their Data is cleared so no content
        // loaded by an earlier start survives.
        foreach (var cachable in new[] { Get(typeof(MKConfig), null, "config"), Get(typeof(MKAssetBundles), null, "manifest") })
            Set(cachable.GetType(), cachable, "Data", null);
        // settings runs after the reset, so it is not wiped, and before the scene loads, so its
        // values are in place for the start.
        settings?.Invoke();
        SceneManager.RegisterScene(0, "Test", () => { });
        SceneManager.LoadScene(0);
        // One 0.02 s frame runs the loaded scene's first update.
        EngineLoop.Tick(0.02f);
        return folder;
    }

    /// <summary>Runs frames until done holds; fails after 10 s of wall clock.</summary>
    public static void Until(Func<bool> done, float dt = 1 / 60f, [CallerArgumentExpression("done")] string what = null)
    {
        // The timeout uses wall clock, not frame time. Thread.Sleep(1) lets background work such
        // as the Probe's Serve loop progress between frames.
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            // Assert.Fail throws, which ends the loop. CallerArgumentExpression puts the
            // condition's source text in the message.
            if (clock.Elapsed > TimeSpan.FromSeconds(10)) Assert.Fail("Timed out waiting for " + what);
            EngineLoop.Tick(dt);
            Thread.Sleep(1);
        }
    }

    /// <summary>Makes the call and runs frames until its callback gives the result.</summary>
    public static T Wait<T>(Action<Action<T>> call)
    {
        // got tells a real default result from no result. If the callback runs inside call, Until
        // returns at once.
        bool got = false;
        T result = default;
        call(r => { result = r; got = true; });
        Until(() => got);
        return result;
    }

    public static bool Ok(Action<SuccessFailDelegate> call) => Wait<bool>(done => call(ok => done(ok)));

    /// <summary>Finds or creates this device's user through MKUserID and waits for the load that follows.</summary>
    public static MKUser User(MKUserData.ConflictResolverDelegate resolver = null)
    {
        // The resolver is set before Initialize, and a null one clears any resolver left by an
        // earlier test.
        MKUserData.conflictResolver = resolver;
        Assert.True(Ok(done => MKUserID.Initialize(MKUserID.InitMode.RecoverOrCreateNew, done)));
        // Initialize's callback comes before the user data load ends, so this waits for the state
        // to return to Idle.
        Until(() => MKUserData.CurrentState == MKUserData.State.Idle);
        return MKUserID.CurrentUser;
    }

    /// <summary>Points the library's server address elsewhere (until the next Start).</summary>
    public static void PointAt(string url)
    {
        // The definition is read, changed and written back. That write is needed if it is a
        // struct, since Get returns a boxed copy. Start resets MKNetSettings' instance, which
        // undoes this.
        object definition = Get(typeof(MKNetSettings), MKNetSettings.Instance, "server");
        Set(definition.GetType(), definition, "production", url);
        Set(typeof(MKNetSettings), MKNetSettings.Instance, "server", definition);
    }

    public static void Setting(string field, object value) => Set(typeof(MKNetSettings), MKNetSettings.Instance, field, value);

    public static object Get(Type type, object target, string member) => type.GetField(member, Any).GetValue(target);

    public static void Set(Type type, object target, string member, object value)
    {
        // A field with the name is preferred; otherwise a property of that name is set.
        if (type.GetField(member, Any) is FieldInfo field) field.SetValue(target, value);
        else type.GetProperty(member, Any).SetValue(target, value);
    }
}

/// <summary>A loopback HTTP server that records each request and answers from a queue; with the queue empty it never answers.</summary>
public sealed class Probe : IDisposable
{
    public const string Url = "http://127.0.0.1:5182";
    /// <summary>
    /// Serve adds to Requests under a lock on the list itself, as Count does. Other readers should
    /// lock it too.
    /// </summary>
    public readonly List<(WebHeaderCollection headers, byte[] body)> Requests = new List<(WebHeaderCollection, byte[])>();
    readonly Queue<(int status, byte[] body)> replies;
    readonly HttpListener listener = new HttpListener();

    public Probe(params (int status, byte[] body)[] replies)
    {
        this.replies = new Queue<(int, byte[])>(replies);
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        // Serve runs on the thread pool, and the library is then pointed at this server until the
        // next Start.
        Task.Run(Serve);
        Net.PointAt(Url);
    }

    public int Count { get { lock (Requests) return Requests.Count; } }

    async Task Serve()
    {
        try
        {
            while (true)
            {
                HttpListenerContext ctx = await listener.GetContextAsync();
                var body = new MemoryStream();
                await ctx.Request.InputStream.CopyToAsync(body);
                (int status, byte[] body) reply;
                lock (Requests)
                {
                    Requests.Add(((WebHeaderCollection)ctx.Request.Headers, body.ToArray()));
                    // The request is recorded before a reply is chosen. With no reply queued, its
                    // context is never closed, so the client's request stays open.
                    if (replies.Count == 0) continue;
                    reply = replies.Dequeue();
                }
                ctx.Response.StatusCode = reply.status;
                await ctx.Response.OutputStream.WriteAsync(reply.body);
                ctx.Response.Close();
            }
        }
        catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { }
    }

    /// <summary>
    /// Closing the listener makes the awaiting GetContextAsync throw one of the two exceptions
    /// Serve catches, which ends the loop quietly.
    /// </summary>
    public void Dispose() => listener.Close();
}
