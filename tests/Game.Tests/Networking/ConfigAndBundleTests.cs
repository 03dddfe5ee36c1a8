// Jobs 4 and 14: remote config (MKConfig) and asset bundles (MKAssetBundles).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TorvaRa.Networking;
using Xunit;

namespace Game.Tests.Networking;

[Collection("net")]
public class ConfigAndBundleTests
{
    /// <summary>
    /// GetConfig hands MKConfig.GetConfig a callback and, through Net.Wait, returns the ConfigData
    /// passed to it.
    /// </summary>
    static MKConfig.ConfigData GetConfig() => Net.Wait<MKConfig.ConfigData>(done => MKConfig.GetConfig(c => done(c)));

    /// <summary>
    /// Halloween falls back to "none" when the key is absent; the last offline case relies on this
    /// to show that no config was served.
    /// </summary>
    static string Halloween(MKConfig.ConfigData config) => config.TryGetValue("Halloween_EventStartDate", "none");

    [Fact]
    public void ConfigComesFromTheServerAndSetsTheTrustWindow()
    {
        Net.Start();

        var config = GetConfig();

        Assert.Equal("2025-10-15T00:00:00Z", Halloween(config));
        // After a fetch from the server, the server clock counts as trustworthy.
        Assert.True(MKNetTime.IsServerTimeTrustworthy());
    }

    [Fact]
    public void ConfigIsKeptByVersionAndServedFromTheCacheOffline()
    {
        string folder = Net.Start();
        GetConfig();
        JObject original = Net.Server.ConfigFile;
        try
        {
            // The server's config is swapped under Net.Server.Gate. A changed value under version
            // 1 is not picked up, while the same change under version 2 is, so the client replaces
            // its copy only on a new version.
            lock (Net.Server.Gate) Net.Server.ConfigFile = JObject.Parse("{\"version\":1,\"config\":{\"Halloween_EventStartDate\":\"changed\"}}");
            Assert.Equal("2025-10-15T00:00:00Z", Halloween(GetConfig()));

            lock (Net.Server.Gate) Net.Server.ConfigFile = JObject.Parse("{\"version\":2,\"config\":{\"Halloween_EventStartDate\":\"changed\"}}");
            Assert.Equal("changed", Halloween(GetConfig()));
            Assert.False(MKNetTime.IsServerTimeTrustworthy());   // no trustworthyWindowMs: -1, never trusted
        }
        finally { lock (Net.Server.Gate) Net.Server.ConfigFile = original; }

        // A restart on the same folder with the server unreachable still serves the version 2
        // value from the cache.
        Net.Start(folder);
        Net.PointAt(Net.Nowhere);
        var calls = new List<MKConfig.ConfigData>();
        MKConfig.GetConfig(c => calls.Add(c));
        MKConfig.GetConfig(c => calls.Add(c));   // only the latest caller is told
        // The wait ends when exactly one of the two callbacks has been told.
        Net.Until(() => calls.Count == 1);
        Assert.Equal("changed", Halloween(calls[0]));

        // A fresh folder with no server has no cache, so the default "none" comes back.
        Net.Start();
        Net.PointAt(Net.Nowhere);
        Assert.Equal("none", Halloween(GetConfig()));
    }

    /// <summary>
    /// Initialize reports the success flag passed to MKAssetBundles.Initialize's callback, obtained
    /// through Net.Ok.
    /// </summary>
    static bool Initialize() => Net.Ok(done => MKAssetBundles.Initialize(done));

    [Fact]
    public void ABundleDownloadsFromTheManifestAndIsThenCached()
    {
        Net.Start();
        Assert.True(Initialize());
        Assert.Equal(MKAssetBundles.State.Ready, MKAssetBundles.CurrentState);
        Assert.False(MKAssetBundles.HasLatestVersionCached("extras"));
        // Before any download, "extras" is the only bundle listed for update.
        Assert.Equal(new[] { "extras" }, MKAssetBundles.GetAllBundlesToUpdate());

        var ticket = MKAssetBundles.CreateBundleTicket("extras");
        bool done = false;
        // Returning KeepLoaded keeps the bundle in memory, which the IsBundleLoaded check and the
        // second ticket below depend on.
        ticket.onComplete = () => { done = true; return MKAssetBundles.PostLoadAction.KeepLoaded; };
        ticket.Load();
        Net.Until(() => done);

        Assert.NotNull(ticket.Bundle);
        Assert.True(MKAssetBundles.IsBundleLoaded("extras"));
        Assert.True(MKAssetBundles.HasLatestVersionCached("extras"));
        Assert.Empty(MKAssetBundles.GetAllBundlesToUpdate());
        var again = MKAssetBundles.CreateBundleTicket("extras");
        // A second ticket for a loaded bundle shares the same Bundle object, and finalizing it
        // with Unload unloads the bundle.
        Assert.Same(ticket.Bundle, again.Bundle);
        again.Finalize(MKAssetBundles.PostLoadAction.Unload);
        Assert.False(MKAssetBundles.IsBundleLoaded("extras"));
    }

    [Fact]
    public void BundlesNeedAManifestFromTheServerOrTheCache()
    {
        string folder = Net.Start();
        // Without an initialized manifest no ticket is made, and null is returned.
        Assert.Null(MKAssetBundles.CreateBundleTicket("extras"));   // before Initialize
        Assert.True(Initialize());
        Assert.Null(MKAssetBundles.CreateBundleTicket("nosuch"));
        MKAssetBundles.Initialize(_ => { });   // ignored once Ready
        Assert.Equal(MKAssetBundles.State.Ready, MKAssetBundles.CurrentState);

        Net.Start(folder);
        Net.PointAt(Net.Nowhere);
        Assert.True(Initialize());   // the cached manifest alone

        Net.Start();
        Net.PointAt(Net.Nowhere);
        // A fresh folder with no server has no manifest from either source, so Initialize fails
        // and the state stays Uninitialized.
        Assert.False(Initialize());
        Assert.Equal(MKAssetBundles.State.Uninitialized, MKAssetBundles.CurrentState);
    }
}
