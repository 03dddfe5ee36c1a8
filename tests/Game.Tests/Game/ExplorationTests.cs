// Exploration, the map and the special events, from the start.
using System;
using Game.Tests.Networking;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class ExplorationTests
{
    [Fact]
    public void TheCurrentEventComesFromTheServersDatesWithItsTheme()
    {
        var config = (JObject)Net.Server.ConfigFile["config"];
        var saved = (JObject)config.DeepClone();
        try
        {
            config["Halloween_EventStartDate"] = DateTime.UtcNow.AddDays(-1).ToString("o");
            config["Halloween_EventEndDate"] = DateTime.UtcNow.AddDays(1).ToString("o");
            using var play = Play.Home();
            SpecialEvent current = SpecialEventManager.Instance.GetCurrentEvent();
            Assert.Equal("Halloween", current?.name);
            Assert.Equal("Halloween", SpecialEventManager.GetTheme(current).name);
        }
        finally
        {
            Net.Server.ConfigFile["config"] = saved;
        }
    }
}
