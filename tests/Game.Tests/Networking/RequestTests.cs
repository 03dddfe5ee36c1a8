// Jobs 1-3: a request to the backend (MKNet), reachability (MKConnect), the server clock (MKNetTime).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json.Linq;
using TorvaRa.Networking;
using UnityEngine;
using Xunit;

namespace Game.Tests.Networking;

[Collection("net")]
public class RequestTests
{
    /// <summary>
    /// Envelope builds the reply wrapper the client parses: a serverTimestamp (0 unless given) and
    /// responseData text, as UTF-8 JSON bytes.
    /// </summary>
    static byte[] Envelope(string responseData, long serverTimestamp = 0) =>
        Encoding.UTF8.GetBytes(new JObject { ["serverTimestamp"] = serverTimestamp, ["responseData"] = responseData }.ToString());

    /// <summary>
    /// Post sends an empty MKRequestBody to the endpoint with optional extra headers and returns
    /// the Response handed to its callback.
    /// </summary>
    static MKNet.Response Post(string endpoint, Dictionary<string, string> headers = null) =>
        Net.Wait<MKNet.Response>(done => MKNet.SendPostRequest(endpoint, headers, new MKRequestBody(), r => done(r)));

    [Fact]
    public void PostCarriesTheHeadersAndGzipsBothWaysWhenCompressionIsOn()
    {
        Net.Start();
        Net.Setting("compression", MKNetSettings.CompressionMode.CompressAll);
        var zipped = new MemoryStream();
        // Disposing the GZipStream before ToArray writes the end of the gzip data; without that
        // the client would get a truncated body.
        using (var gz = new GZipStream(zipped, CompressionMode.Compress)) gz.Write(Envelope("\"hello\""));
        // Probe answers with its queued (status, body) pairs in order and records the headers and
        // body of each request.
        using var probe = new Probe((200, zipped.ToArray()));

        var response = Post("echo", new Dictionary<string, string> { ["Extra"] = "1" });

        Assert.False(response.IsError);
        Assert.Equal("\"hello\"", response.json);
        var (headers, body) = probe.Requests[0];
        // The fixed headers come from the client settings, and the caller's Extra header is sent
        // alongside them.
        Assert.Equal(("1.0.0", "1000000", "LinuxPlayer", "Game", "1"), (headers["appVersion"], headers["packedVersion"], headers["platform"], headers["project"], headers["Extra"]));
        Assert.Equal(("gzip", "gzip"), (headers["Content-encoding"], headers["Accept-Encoding"]));
        string json = new StreamReader(new GZipStream(new MemoryStream(body), CompressionMode.Decompress)).ReadToEnd();
        // The request body is gzipped JSON whose $type names MKNetMessage.
        Assert.Contains("MKNetMessage", (string)JObject.Parse(json)["$type"]);
    }

    [Fact]
    public void ErrorsAreRetriedAndTheLastOneReportsTheBodyMessage()
    {
        Net.Start();
        // With two attempts: "a" gets 500 then 200 and returns "1" after 2 requests; "b" gets 400
        // twice and reports the body's Message; "c" gets 404 twice and the error names the status;
        // "d" gets 200 with an empty body, which fails to parse.
        Net.Setting("sendAttempts", 2);
        var nope = Encoding.UTF8.GetBytes("{\"Message\":\"Nope.\"}");
        using var probe = new Probe((500, nope), (200, Envelope("1")), (400, nope), (400, nope), (404, new byte[0]), (404, new byte[0]), (200, new byte[0]));

        Assert.Equal("1", Post("a").json);
        Assert.Equal(2, probe.Count);
        Assert.Equal("Nope.", Post("b").error);
        Assert.Equal(4, probe.Count);
        Assert.Contains("404", Post("c").error);
        Assert.Equal("Failed to parse response as MKResponseData.", Post("d").error);
    }

    [Fact]
    public void AKilledRequestEndsAbortedAndReservedHeadersAreRefused()
    {
        Net.Start();
        using var probe = new Probe();
        MKNet.Response response = null;
        int id = MKNet.SendPostRequest("slow", null, new MKRequestBody(), r => response = r);
        // The wait ensures the request has reached the Probe, which has no reply queued, before it
        // is killed.
        Net.Until(() => probe.Count == 1);

        Assert.True(MKNet.KillRequest(id));
        Net.Until(() => response != null);
        Assert.True(response.IsError);
        // Once the request has ended, killing the same id again returns false.
        Assert.False(MKNet.KillRequest(id));

        int calls = 0;
        // "platform" is one of the headers the client sets itself, so the call returns -1, and the
        // tick shows the callback is never run.
        Assert.Equal(-1, MKNet.SendPostRequest("echo", new Dictionary<string, string> { ["platform"] = "x" }, new MKRequestBody(), r => calls++));
        EngineLoop.Tick(0.1f);
        Assert.Equal(0, calls);
    }

    [Fact]
    public void TheConnectionCheckReachesTheServerAndRaisesTheEvent()
    {
        Net.Start();
        var seen = new List<bool>();
        MKConnect.onConnectedStateChanged += seen.Add;

        // The connection check runs on its own as engine time advances in half-second ticks.
        Net.Until(() => seen.Count > 0, dt: 0.5f);

        Assert.Equal(new[] { true }, seen);
        Assert.True(MKConnect.Connected);
    }

    [Fact]
    public void AnUnreachableServerReadsDisconnectedAndResumeChecksAgain()
    {
        Net.Start();
        var seen = new List<bool>();
        MKConnect.onConnectedStateChanged += seen.Add;
        // With the server unreachable, the check raises false once.
        Net.PointAt(Net.Nowhere);
        Net.Until(() => seen.Count == 1, dt: 0.5f);

        Net.PointAt(Net.Url);
        // Unpausing the engine triggers a new check, which reaches the restored server and raises
        // true.
        EngineLoop.Pause(false);
        Net.Until(() => seen.Count == 2);
        Assert.Equal(new[] { false, true }, seen);

        // A frequency of 0 turns off both the poll and the check on resume.
        Net.Start(settings: () => Net.Setting("connectionTestFrequency", 0));
        MKConnect.onConnectedStateChanged += seen.Add;
        EngineLoop.Pause(false);
        // Forty half-second ticks (20 s) pass without a new event.
        for (int i = 0; i < 40; i++) EngineLoop.Tick(0.5f);
        Assert.Equal(2, seen.Count);
    }

    [Fact]
    public void TheServerClockOffsetComesFromAResponseAndIsKeptOverARestart()
    {
        // One hour in milliseconds.
        const long hour = 3_600_000;
        string folder = Net.Start();
        // With a 60,000 ms window, the clock is not trusted until a response has set the offset.
        MKNetTime.SetTrustworthyWindow(60_000);
        Assert.False(MKNetTime.IsServerTimeTrustworthy());
        // The reply claims a server time one hour ahead of local time, so the offset taken from it
        // should be about one hour; the 2000 ms slack covers the request's own time.
        using (new Probe((200, Envelope("1", MKNetTime.GetLocalUTCNowTimestamp() + hour))))
            Post("time");

        Assert.InRange(MKNetTime.OffsetFromServerMilliseconds, hour - 2000, hour + 2000);
        Assert.True(MKNetTime.IsServerTimeTrustworthy());
        // A moment two minutes past server now is outside the 60 s window, so it is not trusted.
        Assert.False(MKNetTime.IsServerTimeTrustworthy(MKNetTime.GetServerUTCNow().AddMinutes(2)));
        MKNetTime.SetTrustworthyWindow(-1);
        Assert.False(MKNetTime.IsServerTimeTrustworthy());

        // A restart on the same folder keeps the offset, so server time still runs about an hour
        // ahead.
        Net.Start(folder);
        Assert.InRange(MKNetTime.GetServerUTCNowTimestamp() - MKNetTime.GetLocalUTCNowTimestamp(), hour - 2000, hour + 2000);
    }
}
