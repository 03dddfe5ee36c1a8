// The program as a player runs it: the host's own start on a fresh (or given) data folder, taps, frames and the log.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Tests.Networking;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Game;

public sealed class Play : IDisposable
{
    public readonly string Folder;
    public readonly GameHost Host;
    public readonly List<string> Log = new List<string>();

    public Play(string folder = null)
    {
        Folder = Net.Start(folder);
        Application.logMessageReceived += Record;
        Host = new GameHost(Folder);
        Host.Start();
    }

    /// <summary>A first run through the splash into Home: consent given or declined, then Play; Home opens on the tutorial's line.</summary>
    public static Play First(bool consent = true)
    {
        var play = new Play();
        play.Wait(2);
        play.Tap(consent ? "GDPRPanel.Accept" : "GDPRPanel.Decline");
        play.Wait(2);
        play.Tap("SplashScreenLoader.PlayButtonPressed");
        play.Wait(3);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.Equal("LuckySpin/Introduction", Line());
        return play;
    }

    /// <summary>A first run whose tutorial line is read (the loop then offers the lucky spin), and the next start, which brings
    /// what the unfinished tutorial held back at the first: Sir Herbert Sherbet, the backend user, the yard's trees, the special cat offer.</summary>
    public static Play Home(bool consent = true)
    {
        string folder;
        using (var play = First(consent))
        {
            play.Tap("DialoguePanel.CloseDialogue");
            play.Wait(3);
            folder = play.Folder;
        }
        return Resume(folder);
    }

    /// <summary>The next start on a folder: the splash (consent already stored), then Play, then the given seconds of frames.</summary>
    public static Play Resume(string folder, float seconds = 3)
    {
        var play = new Play(folder);
        play.Wait(2);
        play.Tap("SplashScreenLoader.PlayButtonPressed");
        play.Wait(seconds);
        return play;
    }

    public void Tap(string line) => Host.Tap(line);

    /// <summary>The open panels closed in turn, as the greeting ones are after a start (five at the most).</summary>
    public void HideOpenPanels()
    {
        for (int i = 0; i < 5 && PanelManager.Instance.GetActivePanel() != null; i++)
        {
            Tap(PanelManager.Instance.GetActivePanel().GetType().Name + ".Hide");
            Wait(1);
        }
    }

    /// <summary>The player's tap on a room (the living room by default), then on its renovation.</summary>
    public void Renovate(string room = "R01")
    {
        HouseController.Instance.GetRoom(room).LockedRoomTapped();
        Wait(1);
        Tap("RenovatePanel.RenovateButtomPressed");
        Wait(1);
    }

    /// <summary>In the living room (a tap on a room, which the stand-in's physics cannot hit, enters it), the store's first furniture (the sofa) bought and its placement done.</summary>
    public void BuySofa()
    {
        MasterCamera.Instance.EnterRoomCam(HouseController.Instance.GetRoom("R01"));
        Tap("HUDPanel.ShowStorePanel");
        Tap("StorePanel.MainButtonPressed");
        Wait(1);
        Tap("FurniturePurchasePopup.OnConfirmPurchase");
        Tap("HUDPanel.ConfirmFurniturePressed");
        Wait(1);
    }

    /// <summary>The levels that these XP rewards bring, each level-up panel closed as it shows.</summary>
    public void LevelUp(params int[] xps)
    {
        foreach (int xp in xps)
        {
            Tap($"PlayerLevel.AddXP {xp} QuestReward false");
            Wait(1);
            Tap("LevelUpPanel.Hide");
            Wait(1);
        }
    }

    /// <summary>The room that the player taps while the room selector is open (the stand-in's physics hit nothing), then its confirm.</summary>
    public void PickRoom(string room)
    {
        Wait(1);
        Find<RoomSelectorPanel>().SelectedRoom = HouseController.Instance.GetRoom(room);
        Tap("RoomSelectorPanel.OnConfirm");
        Wait(1);
    }

    /// <summary>A visit hurried with gems and gone to.</summary>
    public void HurryAVisit()
    {
        Tap("PlayerCurrency.AddGems 100 Premium Store Pile");
        Tap("SlidingDrawer.OnHurry");
        Wait(1);
        Tap("VisitingPanel.OnGo");
        Wait(1);
    }

    /// <summary>A tap on the cat opens its menu (as DragKitty does on release); its info button opens the profile.</summary>
    public void Profile(CustomKittyAttributes cat)
    {
        var kitty = HouseController.Instance.FindCatInRooms(cat.catId).GetComponent<KittyController>();
        MasterCamera.Instance.EnterKittyCam(kitty);
        kitty.ShowCatMenu();
        Wait(0.1f);
        Tap("CatMenu.OnInfoSelected");
        Wait(0.5f);
        Assert.True(Find<ProfilePanel>().isActiveAndEnabled);
    }

    public void Wait(float seconds) => Host.Wait(seconds);

    /// <summary>Runs the action with the store stand-in paying and the backend taking the receipts; only a test's own call does this.</summary>
    public static void Paid(Action action)
    {
        UnityEngine.Purchasing.StandardPurchasingModule.TestStorePays = true;
        Net.Server.ReceiptsValid = true;
        try { action(); }
        finally
        {
            UnityEngine.Purchasing.StandardPurchasingModule.TestStorePays = false;
            Net.Server.ReceiptsValid = false;
        }
    }

    /// <summary>Runs the action with the event named current by the server's dates (yesterday to tomorrow); the server's config is restored after.</summary>
    public static void AtEvent(string eventName, Action action)
    {
        var saved = (JObject)Net.Server.ConfigFile.DeepClone();
        EventDates(eventName, 2, -1, 1);
        try { action(); }
        finally { Net.Server.ConfigFile = saved; }
    }

    /// <summary>The server's config moves the event's dates (days from now); a newer version replaces the config that the game keeps.</summary>
    public static void EventDates(string eventName, int version, int startDays, int endDays)
    {
        Net.Server.ConfigFile["version"] = version;
        Net.Server.ConfigFile["config"][eventName + "_EventStartDate"] = DateTime.UtcNow.AddDays(startDays).ToString("o");
        Net.Server.ConfigFile["config"][eventName + "_EventEndDate"] = DateTime.UtcNow.AddDays(endDays).ToString("o");
    }

    /// <summary>The line that the open dialogue shows.</summary>
    public static string Line()
    {
        var text = (TMPro.TextMeshProUGUI)typeof(DialoguePanel).GetField("dialogueText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Find<DialoguePanel>());
        return text.text;
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();

    public bool Logged(string text) => Log.Any(line => line.Contains(text));

    void Record(string condition, string stackTrace, LogType type) => Log.Add(type + ": " + condition);

    public void Dispose() => Application.logMessageReceived -= Record;
}
