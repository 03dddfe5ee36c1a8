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
        var saved = (JObject)Net.Server.ConfigFile.DeepClone();
        try
        {
            ServerDates(2, -1, 1);
            using var play = Play.Home();
            SpecialEvent current = SpecialEventManager.Instance.GetCurrentEvent();
            Assert.Equal("Halloween", current?.name);
            Assert.Equal("Halloween", SpecialEventManager.GetTheme(current).name);
        }
        finally
        {
            Net.Server.ConfigFile = saved;
        }
    }

    [Fact]
    public void AnEventIsIntroducedThenOnceOverConcludedByGo()
    {
        var saved = (JObject)Net.Server.ConfigFile.DeepClone();
        string folder;
        try
        {
            ServerDates(2, -1, 1);
            using (var play = Play.Home())
            {
                folder = play.Folder;
                EventCheck(play);
                Assert.True(Halloween.IsStarted());
                Assert.Null(Play.Find<EventEndedPanel>());
            }

            ServerDates(3, -3, -2);
            using var again = new Play(folder);
            again.Wait(2);
            again.Tap("SplashScreenLoader.PlayButtonPressed");
            again.Wait(3);
            EventCheck(again);
            Assert.NotNull(Play.Find<EventEndedPanel>());
            again.Tap("EventEndedPanel.OnGo");
            again.Wait(1);
            again.Tap("EventEndedPanel.OnGo");
            again.Wait(4);
            Assert.Null(Play.Find<EventEndedPanel>());
            Assert.True(Halloween.IsComplete());
        }
        finally
        {
            Net.Server.ConfigFile = saved;
        }
    }

    [Fact]
    public void ClosingTheEndedPanelEarlyStillCompletesTheEventWhichIsNotConcludedAgain()
    {
        using var play = Play.Home();
        TorvaRa.MKPlayerPrefs.SetBool("Completed_Moments_Candy", true);
        EventCheck(play);
        play.Tap("EventEndedPanel.OnClose");
        Assert.Null(Play.Find<EventEndedPanel>());
        Assert.True(Halloween.IsComplete());

        EventCheck(play);
        Assert.Null(Play.Find<EventEndedPanel>());
    }

    // The server's config moves the event's dates (days from now); a newer version replaces the one that the game keeps.
    static void ServerDates(int version, int startDays, int endDays)
    {
        Net.Server.ConfigFile["version"] = version;
        Net.Server.ConfigFile["config"]["Halloween_EventStartDate"] = DateTime.UtcNow.AddDays(startDays).ToString("o");
        Net.Server.ConfigFile["config"]["Halloween_EventEndDate"] = DateTime.UtcNow.AddDays(endDays).ToString("o");
    }

    static SpecialEvent Halloween => SpecialEventManager.Instance.GetSpecialEvent("Halloween");

    // The game loop's turn at the events.
    static void EventCheck(Play play)
    {
        HouseController.Instance.StateMachine.ChangeState(new SpecialEventState());
        play.Wait(1);
    }
}
