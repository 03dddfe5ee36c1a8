// Job 16: realtime rooms (MKNetTcpClient) and its rate limiters.
using System.Collections.Generic;
using System.Linq;
using TorvaRa.Networking.Realtime;
using UnityEngine;
using Xunit;

namespace Game.Tests.Networking;

[Collection("net")]
public class RealtimeTests
{
    static string[] Members(string room) => Net.Server.Realtime.Members(room);

    [Fact]
    public void AClientShakesHandsJoinsAnswersPingsAndCloses()
    {
        Net.Start();
        string id = Net.User().userId;
        using var client = new MKNetTcpClient("127.0.0.1", 5181);
        int ready = 0;
        client.onConnectionReady += () => ready++;

        Net.Until(() => { client.Update(); return client.Ready; });
        client.JoinRoom("cat house", "visit");
        Net.Until(() => Members("cat_house visit").Contains(id));
        Assert.True(Net.Server.Realtime.SendPing(id));
        Net.Until(() => { client.Update(); return Net.Server.Realtime.Pongs.GetValueOrDefault(id) == 1; });

        client.Close();
        Assert.False(client.Connected);
        Net.Until(() => Members("cat_house visit").Length == 0);
        Assert.Equal(1, ready);
    }

    // A read loop that goes on reading the closed socket overflows the stack, and the test run aborts: no way to fail it more gently.
    [Fact]
    public void AClientReadsALineWhoseCharacterTwoReadsCutAndClosesWhenTheServerClosesItsSocket()
    {
        Net.Start();
        Net.User();
        using var client = new MKNetTcpClient("127.0.0.1", 5181);
        Net.Until(() => { client.Update(); return client.Ready; });

        // The server echoes a new id: 11 bytes, then two-byte characters, so the 1024-byte read ends inside one.
        string line = "{\"userId\":\"" + new string('é', 600) + "\"}";
        var received = new List<string>();
        client.onRawMessageRecieved += received.Add;
        client.SendRawMessage(line);
        Net.Until(() => { client.Update(); return received.Count > 0; });
        Assert.Equal(line, received[0]);

        client.SendRawMessage("{\"command\":\"DISCONNECT\"}");   // the server closes the socket on this line
        Net.Until(() => !client.Connected);
    }

    [Fact]
    public void AMessageHeldByTheRateLimiterGoesOutOnceTokensReturn()
    {
        Net.Start();
        string id = Net.User().userId;
        using var client = new MKNetTcpClient("127.0.0.1", 5181, new RateLimiter(1, 5f));
        Net.Until(() => { client.Update(); return client.Ready; });   // the greeting took the only token

        client.JoinRoom("lobby", "cats");
        EngineLoop.Tick(1f);
        client.Update();
        Assert.Empty(Members("lobby cats"));

        EngineLoop.Tick(5f);
        Net.Until(() => { client.Update(); return Members("lobby cats").Contains(id); });
    }

    [Fact]
    public void TokensComeBackByWholeIntervalsUpToTheStartCount()
    {
        Net.Start();
        var limiter = new RateLimiter(2, 0.5f);
        limiter.ConsumeTokens(3);
        Assert.False(limiter.HasTokens());   // one below zero

        EngineLoop.Tick(0.8f);   // one token, 0.3 s carried over
        Assert.False(limiter.HasTokens());
        EngineLoop.Tick(0.3f);
        Assert.True(limiter.HasTokens());

        EngineLoop.Tick(60f);
        Assert.True(limiter.HasTokens());
        limiter.ConsumeTokens(2);
        Assert.False(limiter.HasTokens());

        var unlimited = new UnlimitedRate();
        unlimited.ConsumeTokens(100);
        Assert.True(unlimited.HasTokens());
    }
}
