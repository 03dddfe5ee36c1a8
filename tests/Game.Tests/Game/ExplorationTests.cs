// Exploration, the map and the special events, from the start.
using System;
using System.Linq;
using Xunit;

namespace Game.Tests.Game;

/// <summary>
/// Tests in one xUnit collection run one after another, and these all share the game's singletons,
/// such as SpecialEventManager.Instance, PlayerCurrency.Instance and CandyManager.Instance, so a
/// parallel run could mix up their state.
/// </summary>
[Collection("net")]
public class ExplorationTests
{
    [Fact]
    public void TheCurrentEventComesFromTheServersDatesWithItsTheme()
    {
        // The game starts inside the Play.AtEvent body. Both the event object and the theme that
        // GetTheme derives from it must name Halloween, so a wrong event or a missing theme fails
        // here.
        Play.AtEvent("Halloween", () =>
        {
            using var play = Play.Home();
            SpecialEvent current = SpecialEventManager.Instance.GetCurrentEvent();
            Assert.Equal("Halloween", current?.name);
            Assert.Equal("Halloween", SpecialEventManager.GetTheme(current).name);
        });
    }

    [Fact]
    public void AnEventIsIntroducedThenOnceOverConcludedByGo()
    {
        Play.AtEvent("Halloween", () =>
        {
            // The folder is declared outside the first using so that it outlives that session;
            // Resume later loads the same save into a new session.
            string folder;
            using (var play = Play.Home())
            {
                folder = play.Folder;
                // The first pass through the event state introduces the event. Closing the
                // dialogue is what marks Halloween as started, and no ended panel appears while
                // the event is still running.
                EventCheck(play);
                Assert.Equal("Halloween/Introduction", Play.Line());
                play.Tap("DialoguePanel.CloseDialogue");
                Assert.True(Halloween.IsStarted());
                Assert.Null(Play.Find<EventEndedPanel>());
            }

            // The event's dates are replaced before resuming, so the next event check sees
            // Halloween as ended and shows EventEndedPanel.
            Play.EventDates("Halloween", 3, -3, -2);
            using var again = Play.Resume(folder);
            EventCheck(again);
            Assert.NotNull(Play.Find<EventEndedPanel>());
            // Setting a known candy amount makes the conversion checkable: with a rate of 5, coins
            // must rise by 30 * 5 = 150.
            CandyManager.Instance.CandyAmount.Value = 30;
            int coins = PlayerCurrency.Instance.Coins.Value;
            // OnGo is tapped twice, with waits for the animation in between. Only after the second
            // tap must the coins be credited, the panel gone and the event complete.
            again.Tap("EventEndedPanel.OnGo");
            again.Wait(1);
            again.Tap("EventEndedPanel.OnGo");
            again.Wait(4);
            // The candy turned into coins on the conversion animation's events.
            Assert.Equal(coins + 30 * PlayerDataManager.Instance.Candy.CoinConversionRate, PlayerCurrency.Instance.Coins.Value);
            Assert.Null(Play.Find<EventEndedPanel>());
            Assert.True(Halloween.IsComplete());
            Assert.Equal(0, CandyManager.Instance.CandyAmount.Value);
            // A third session from the same folder shows that the zeroed candy was saved, not only
            // held in memory.
            using var restarted = Play.Resume(folder);
            Assert.Equal(0, CandyManager.Instance.CandyAmount.Value);
        });
    }

    [Fact]
    public void ClosingTheEndedPanelEarlyStillCompletesTheEventWhichIsNotConcludedAgain()
    {
        using var play = Play.Home();
        // Both events are marked complete in the prefs without Play.AtEvent. This lets the event
        // checks below treat Halloween and then Christmas as ended events that still need their
        // conclusion.
        TorvaRa.MKPlayerPrefs.SetBool("Completed_Moments_Halloween", true);
        TorvaRa.MKPlayerPrefs.SetBool("Completed_Moments_Christmas", true);
        EventCheck(play);
        // Closing with OnClose skips the Go conversion, but Halloween must still come out
        // complete.
        play.Tap("EventEndedPanel.OnClose");
        Assert.Null(Play.Find<EventEndedPanel>());
        Assert.True(Halloween.IsComplete());

        // Christmas, ended too, comes next in the same panel, with its own rewards alone.
        EventCheck(play);
        SpecialEvent christmas = SpecialEventManager.Instance.GetSpecialEvent("Christmas");
        // The panel's rewards sit in a non-public field, so reflection reads them while the panel
        // is still open.
        var rewards = (System.Collections.Generic.List<IReward<PlayerReward>>)typeof(EventEndedPanel).GetField("rewards", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Play.Find<EventEndedPanel>());
        // The expected list is built in the order Cat, Furniture, Hat by SelectMany over Christmas
        // alone. This checks both the order and that no Halloween reward is carried over.
        Assert.Equal(new[] { PlayerReward.Reward.Cat, PlayerReward.Reward.Furniture, PlayerReward.Reward.Hat }.SelectMany(t => christmas.GetRewardsOfType(t)).Select(r => ((SpecialEventReward)r).RewardItem), rewards.Select(r => ((SpecialEventReward)r).RewardItem));
        play.Tap("EventEndedPanel.OnClose");
        Assert.True(christmas.IsComplete());

        // With both events now complete, a third event check must show no ended panel.
        EventCheck(play);
        Assert.Null(Play.Find<EventEndedPanel>());
    }

    [Fact]
    public void ACatSentFromItsMenuToTheParkLeavesTheHouseAndItsTripIsSaved()
    {
        string folder;
        using (var play = House())
        {
            folder = play.Folder;
            // The 100 coins make the lure price measurable: after one salmon lure 90 remain, so in
            // this setup one salmon costs 10 coins.
            play.Tap("PlayerCurrency.AddCoins 100 Soft Store Pile");
            // The cat's menu is opened straight from its KittyController, without a tap in the
            // house. Here the cat, not the location, is picked first.
            HouseController.Instance.FindCatInRooms("R0004").GetComponent<KittyController>().ShowCatMenu();
            play.Wait(1);
            play.Tap("CatMenu.OnMapSelected");
            play.Wait(1);
            Zoom(play, "Park");
            play.Tap("MapZoomedView.VisitButtonPressed");
            play.Tap("LuresCell.OnPlus");
            play.Tap("LuresPanel.OnGo");
            Assert.Equal(90, PlayerCurrency.Instance.Coins.Value);
            Assert.Equal(1, PlayerLures.Instance.GetLure("Park").salmon);
            // The cat must be gone from every room and shown instead as an icon on the zoomed park
            // view.
            Assert.Null(HouseController.Instance.FindCatInRooms("R0004"));
            Assert.NotNull(MapManager.Instance.ZoomedLocation.GetFirstIcon());
        }
        using var again = Play.Resume(folder);
        // After a restart the trip is read back from the save, with the cat's exploring flag still
        // set.
        Assert.Equal("Park", Assert.Single(ExplorationManager.Instance.ExploringCats).location);
        Assert.True(PlayerKitties.Instance.GetKitty("R0004").exploring);
    }

    [Fact]
    public void OnTheMapTheCatIsPickedFromThoseAtHomeAndLuresTooDearAreRefused()
    {
        using var play = House();
        play.Tap("HUDPanel.ShowMapPanel");
        Zoom(play, "Park");
        play.Tap("MapZoomedView.VisitButtonPressed");
        // Exactly one cell must be offered, because R0004 is the only cat at home after House().
        var cell = Assert.Single(Play.Find<CatSelectionPanel>().GetComponentsInChildren<CatSelectCell>());
        Assert.Equal("R0004", cell.Kitty.catId);
        play.Tap("CatSelectCell.OnSelectPressed");
        play.Tap("CatSelectionPanel.OnSelectPressed");

        // With one lure added and no coins given, Go must refuse to start the trip. Removing the
        // lure again lets the same cat leave.
        play.Tap("LuresCell.OnPlus");
        play.Tap("LuresPanel.OnGo");
        Assert.Empty(ExplorationManager.Instance.ExploringCats);
        play.Tap("LuresCell.OnMinus");
        play.Tap("LuresPanel.OnGo");
        Assert.Equal("R0004", Assert.Single(ExplorationManager.Instance.ExploringCats).catId);
    }

    [Fact]
    public void WhenItsTimeIsUpTheCatComesHomeAndDoneGrantsItsRewardsWithTheEventsCandy()
    {
        Play.AtEvent("Halloween", () =>
        {
            using var play = Exploring();
            play.Tap("MapPanel.CloseMap");
            play.Wait(1);
            // Closing the map resumes the game loop. Under Halloween this loop shows the event's
            // dialogue and lucky spin first, and each must be dismissed before the return is
            // checked.
            play.Tap("DialoguePanel.CloseDialogue");   // the event's introduction, as the loop goes on
            play.Wait(1);
            play.Tap("LuckySpinPanel.Hide");           // then the lucky spin that it offers
            // Moving the return time one second into the past ends the trip, so the next check
            // brings the cat home and opens ExplorationPanel.
            PlayerKitties.Instance.GetKitty("R0004").explorationReturn = DateTime.Now.AddSeconds(-1);
            play.Wait(2);
            Assert.NotNull(Play.Find<ExplorationPanel>());
            Assert.Empty(ExplorationManager.Instance.ExploringCats);
            Assert.NotNull(HouseController.Instance.FindCatInRooms("R0004"));
            // The rewards are read through reflection before Done, because after Done the panel is
            // gone.
            var rewards = (System.Collections.Generic.List<IReward<PlayerReward>>)typeof(ExplorationPanel).GetField("rewards", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Play.Find<ExplorationPanel>());
            play.Tap("ExplorationPanel.OnDone");
            play.Wait(1);
            Assert.Null(Play.Find<ExplorationPanel>());
            // These equalities assume that XP, coins and candy were zero before Done, so each
            // total must come from this panel's rewards alone. Exactly one candy reward is
            // expected while the event runs.
            Assert.Equal(rewards.OfType<XPReward>().Sum(r => r.GetReward().amount), PlayerLevel.Instance.XP.Value);
            Assert.Equal(rewards.OfType<CoinReward>().Sum(r => r.GetReward().amount), PlayerCurrency.Instance.Coins.Value);
            Assert.Equal(Assert.Single(rewards.OfType<CandyReward>()).GetReward().amount, CandyManager.Instance.CandyAmount.Value);
        });
    }

    // A cookie given in the cat's camera runs out during the trip: the trip's rolls no longer double.
    [Fact]
    public void ATreatThatRunsOutDuringTheTripNoLongerMultipliesItsRewards()
    {
        // The atHome callback runs before the map opens: the camera enters R0004's view, and the
        // first treat in the treats panel is given to it.
        using var play = Exploring(home =>
        {
            MasterCamera.Instance.EnterKittyCam(HouseController.Instance.FindCatInRooms("R0004").GetComponent<KittyController>());
            home.Tap("HUDPanel.ShowTreatsPanel");
            home.Tap("InventoryTreatsCell.OnCellSelected");
            home.Wait(1);
        });
        CustomKittyAttributes herbert = PlayerKitties.Instance.GetKitty("R0004");
        // The treat doubles the coin multiplier while it lasts, shown as 2f here.
        Assert.Equal(2f, herbert.coinMultiplier);
        // The treat start is moved back by the cookie's full Duration in hours, so the treat has
        // run out by the time the trip returns.
        herbert.treatStart = DateTime.Now.AddHours(-TreatsManager.Instance.GetTreatWithName("Cookie").Duration);
        herbert.explorationReturn = DateTime.Now.AddSeconds(-1);
        play.Tap("MapPanel.CloseMap");
        play.Wait(2);
        Assert.NotNull(Play.Find<ExplorationPanel>());
        // Besides the coin multiplier dropping back to 1f, the log must show that the XP
        // multiplier used for the rolls was 1.
        Assert.True(play.Logged("kitty.xpMultiplier: 1"));
        Assert.Equal(1f, herbert.coinMultiplier);
    }

    // The trip's roll forced to a hammer and a common cat (as ExplorationManager.ForceNextRewards does): the hammer
    // is added, then the cat's reveal panel places it for coins (a room without space charges nothing), and without
    // them sends the player to the coin shop.
    [Fact]
    public void AHammerAndACommonCatFoundExploringTheCatIsPlacedFromItsRevealPanelOnlyForTheCoins()
    {
        using var play = Exploring();
        MaterialItem hammer = HardwareManager.Instance.GetHardwareItem("Hammer");
        var hardware = new HardwareReward(new PlayerReward(PlayerReward.Reward.Hardware, 1, "Exploration"), hammer, LocationManager.Instance.GetLocationWithName("Park"));
        // A count of 0 with IsCommon set asks for a common cat. Its parent is the panel root, so
        // its reveal panel can be shown.
        var cat = new CatReward(new PlayerReward(PlayerReward.Reward.Cat, 0, "Exploration")) { Parent = PanelManager.Instance.ScalarParent, IsCommon = true };
        // Forced rewards replace the random roll for the next return, so the hammer and the cat
        // are certain.
        ExplorationManager.Instance.ForceNextRewards(new System.Collections.Generic.List<IReward<PlayerReward>> { hardware, cat });
        PlayerKitties.Instance.GetKitty("R0004").explorationReturn = DateTime.Now.AddSeconds(-1);
        play.Tap("MapPanel.CloseMap");
        play.Wait(2);
        play.Tap("ExplorationPanel.OnDone");
        play.Wait(1);
        Assert.Equal(1, HardwareManager.Instance.GetHardwareCount(hammer));
        // The number of placed cats is taken before the attempt so that a refused placement can be
        // shown to change nothing.
        int placed = PlayerKitties.Instance.CatCollection.Count(k => k.placed);
        play.Tap("UnlockSpecialPanel.OnAddToHouse");
        play.Wait(1);
        // Find returns a Unity object, whose bool conversion is true only while it exists. Without
        // coins, a message appears instead of the room picker.
        Assert.True(Play.Find<MessagePanel>());
        Assert.False(Play.Find<RoomSelectorPanel>());
        Assert.Equal(placed, PlayerKitties.Instance.CatCollection.Count(k => k.placed));
        play.Tap("MessagePanel.OnCancel");

        // The coins given equal the placement cost exactly, so a correct charge leaves 0 and any
        // charge at R02 would show up as less than cost.
        int cost = Utils.Currency.AddCatToHouseCost();
        play.Tap($"PlayerCurrency.AddCoins {cost} Soft Store Pile");
        play.Tap("UnlockSpecialPanel.OnAddToHouse");
        // The unrenovated room has no space: nothing is charged, and the message's OK opens the room pick again.
        play.PickRoom("R02");
        Assert.Equal(cost, PlayerCurrency.Instance.Coins.Value);
        play.Tap("MessagePanel.OnConfirm");
        play.PickRoom("R01");
        Assert.Equal(0, PlayerCurrency.Instance.Coins.Value);
        // The newest entry in the collection is taken to be the cat just found, now owned and
        // placed in R01.
        CustomKittyAttributes found = PlayerKitties.Instance.CatCollection.Last();
        Assert.True(found.owned && found.placed && found.roomNumber == "R01");
        Assert.NotNull(HouseController.Instance.FindCatInRooms(found.catId));
    }

    [Fact]
    public void ARushWithoutGemsIsRefusedAndWithGemsTheCatComesBackAtOnceWithTheGemsItFound()
    {
        using var play = Exploring();
        MapKittyIcon icon = MapManager.Instance.ZoomedLocation.GetFirstIcon();
        // With no gems the rush is refused: the cat stays exploring and a message explains why.
        icon.OnRush();
        play.Wait(1);
        Assert.Single(ExplorationManager.Instance.ExploringCats);
        Assert.NotNull(Play.Find<MessagePanel>());

        play.Tap("PlayerCurrency.AddGems 10 Premium Store Pile");
        // A roll that finds gems on the trip, and neither a cat nor furniture to cut them from the rewards.
        UnityEngine.Random.InitState(20);
        icon.OnRush();
        play.Wait(1);
        Assert.Empty(ExplorationManager.Instance.ExploringCats);
        // The rush price is taken off first: with a requirement of 4, 6 gems remain before the
        // rewards.
        Assert.Equal(10 - icon.RushGemRequirement, PlayerCurrency.Instance.Gems.Value);
        Assert.NotNull(Play.Find<ExplorationPanel>());
        play.Tap("ExplorationPanel.OnDone");
        play.Wait(1);
        // A balance above the post-rush amount after Done shows that the rewards added gems.
        Assert.True(PlayerCurrency.Instance.Gems.Value > 10 - icon.RushGemRequirement);
    }

    // On a first start the living room is not renovated yet: the cat sent from it leaves the house all the same,
    // and a rush brings it back there with the panel of its rewards.
    [Fact]
    public void ACatSentFromTheUnrenovatedLivingRoomLeavesTheHouseAndARushBringsItBackWithItsRewards()
    {
        // Home is used without SetRenovatedRoom, so R01 stays unrenovated, unlike in the House
        // helper.
        using var play = Play.Home();
        play.HideOpenPanels();
        play.Tap("HUDPanel.ShowMapPanel");
        Zoom(play, "Park");
        Send(play);
        Assert.False(HouseController.Instance.GetRoom("R01").RoomKitties.ContainsCat("R0004"));

        play.Tap("PlayerCurrency.AddGems 10 Premium Store Pile");
        MapManager.Instance.ZoomedLocation.GetFirstIcon().OnRush();
        play.Wait(1);
        Assert.NotNull(Play.Find<ExplorationPanel>());
        Assert.True(HouseController.Instance.GetRoom("R01").RoomKitties.ContainsCat("R0004"));
    }

    [Fact]
    public void AWatchedAdBringsTheCatBackHalfAnHourSoonerAndNoAdChangesNothing()
    {
        using var play = Exploring();
        MapKittyIcon icon = MapManager.Instance.ZoomedLocation.GetFirstIcon();
        // The return time is kept so that a watch attempt with no ad loaded can be shown to leave
        // it unchanged.
        DateTime back = PlayerKitties.Instance.GetKitty("R0004").explorationReturn;
        icon.OnWatch();
        play.Wait(1);
        Assert.Equal(back, (DateTime)PlayerKitties.Instance.GetKitty("R0004").explorationReturn);

        // An ad is made available for the default placement. Watching it must then cut the trip
        // short enough for the cat to return at once.
        Ads.AdService.TestProvideAd(Utils.AdPlacementIds.Default);
        icon.OnWatch();
        play.Wait(1);
        Assert.Empty(ExplorationManager.Instance.ExploringCats);
        Assert.NotNull(Play.Find<ExplorationPanel>());
    }

    [Fact]
    public void TheMapsLocationsOpenByLevelAndAnIslandOnlyOnceItsChestSlotIsBoughtWhereACatFindsAChest()
    {
        using var play = House();
        play.Tap("HUDPanel.ShowMapPanel");
        Assert.Contains("Park", LocationInventory.Instance.GetItems());
        Assert.DoesNotContain("Beach", LocationInventory.Instance.GetItems());
        Zoom(play, "Beach");
        // The visit button is a non-public field of the zoomed view. It is inactive because the
        // Beach is still locked at the starting level.
        Assert.False(((KittyButton)typeof(MapZoomedView).GetField("visitButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(MapManager.Instance.ZoomedLocation)).gameObject.activeSelf);
        play.Tap("MapZoomedView.ClosePanel");
        play.Wait(1);

        // Level 2 opens the Beach, whose character introduces it as the map opens.
        play.Tap("MapPanel.CloseMap");
        // Closing the map before LevelUp lets the dialogue trigger when the map opens again, not
        // while it is already open.
        play.LevelUp(100);
        play.Tap("HUDPanel.ShowMapPanel");
        Assert.Contains("Beach", LocationInventory.Instance.GetItems());
        Assert.Equal("Characters/Lifeguard/Introduction", Play.Line());
        play.Tap("DialoguePanel.CloseDialogue");

        Island(play, "Treasure Trail");
        // Without a bought chest slot, tapping the island opens no zoomed view, only the chest
        // rewards popup.
        Assert.False(MapManager.Instance.ZoomedLocation.gameObject.activeSelf);
        // The popup's cells are reached through two non-public fields: the map panel's popup, and
        // that popup's cell list.
        var cells = (System.Collections.Generic.List<ChestCell>)typeof(ChestRewardsPopup).GetField("cells", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(typeof(MapPanel).GetField("chestRewardsPopup", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Play.Find<MapPanel>()));
        // The selection runs inside Play.Paid so that buying the slot goes through; afterwards the
        // island tap opens its zoomed view.
        Play.Paid(() =>
        {
            cells[3].OnSelect();
            play.Wait(2);
        });
        Island(play, "Treasure Trail");
        Assert.Equal("Treasure Trail", MapManager.Instance.ZoomedLocation.CurrentLocation.LocationItem.Id);
        // Opening this island leaves other locations, here Mount Meow, locked.
        Assert.True(LocationManager.Instance.IsLocationLocked(LocationManager.Instance.GetLocationWithName("Mount Meow")));

        // A cat sent there and hurried back with gems finds a chest.
        Send(play);
        play.Tap("PlayerCurrency.AddGems 10 Premium Store Pile");
        MapManager.Instance.ZoomedLocation.GetFirstIcon().OnRush();
        play.Wait(1);
        Assert.NotNull(Play.Find<ExplorationPanel>());
        // At least one chest must reach the Found state from this island trip.
        Assert.Contains(KittyChestsManager.Instance.FoundChests, c => c.foundState == KittyChestsManager.ChestFoundStates.Found);
        play.Tap("ExplorationPanel.OnDone");
        play.Wait(1);
    }

    [Fact]
    public void TheEventsFindablesAreListedOverTheMapAndOneLeadsToTheLocationWhereItIsFound()
    {
        Play.AtEvent("Halloween", () =>
        {
            using var play = House();
            play.Tap("HUDPanel.ShowMapPanel");
            play.Wait(1);
            // The map sets its event panel's button each frame without a throw.
            Assert.False(play.Logged("Exception"));
            FindableItemsPanel findables = Play.Find<MapPanel>().FindableItemsPanel;
            // The findables panel is activated by hand, and selecting a cell must hide it again.
            findables.gameObject.SetActive(true);
            // The park's sofa, then the lamp that candy buys.
            var cells = findables.FurnitureContainer.GetComponentsInChildren<MapFindableCell>();
            // Two furniture findables are expected, in order, and no rare cats. The first cell
            // must lead to the Park.
            Assert.Equal(2, cells.Length);
            var cell = cells[0];
            Assert.Empty(findables.RareCatsContainer.GetComponentsInChildren<MapFindableCell>());
            cell.OnSelect();
            play.Wait(1);
            Assert.Equal("Park", MapManager.Instance.ZoomedLocation.CurrentLocation.LocationItem.Id);
            Assert.False(findables.gameObject.activeSelf);
        });
    }

    // Nothing in the first commit applies an event reward itself (exploration converts them
    // first): the test applies the running event's own rewards.
    [Fact]
    public void AnEventsExplorationRewardRevealsItsFurnitureAsOwnedAndAPurchaseRewardShowsNothing()
    {
        Play.AtEvent("Halloween", () =>
        {
            using var play = House();
            var rewards = SpecialEventManager.Instance.GetCurrentEvent().GetRewardsOfType(PlayerReward.Reward.Furniture).OfType<SpecialEventReward>().ToList();
            // Single throws unless exactly one furniture reward costs 50 candy, and the sofa is
            // then whichever reward is not the lamp.
            SpecialEventReward lamp = rewards.Single(r => r.CandyAmount == 50), sofa = rewards.Single(r => r != lamp);
            lamp.ApplyReward();
            play.Wait(1);
            // The lamp, bought with candy, shows no reveal and is not owned. The sofa, found by
            // exploring, is revealed and owned.
            Assert.Null(Play.Find<UnlockSpecialPanel>());
            Assert.False(ItemManager.Instance.GetItemOwned((ShopItem)lamp.RewardItem));

            sofa.ApplyReward();
            play.Wait(1);
            Assert.NotNull(Play.Find<UnlockSpecialPanel>());
            Assert.True(ItemManager.Instance.GetItemOwned((ShopItem)sofa.RewardItem));
        });
    }

    [Fact]
    public void AnEventItemIsBoughtWithCandy()
    {
        Play.AtEvent("Halloween", () =>
        {
            using var play = House();
            // With 60 candy and the lamp costing 50, a purchase must leave 60 - 50 = 10 and count
            // one item bought.
            ShopItem lamp = CandyStore(play, 60);
            play.Tap("CandyStorePanel.MainButtonPressed");
            play.Wait(1);
            Assert.Equal(10, CandyManager.Instance.CandyAmount.Value);
            Assert.True(ItemManager.Instance.GetItemOwned(lamp));
            Assert.Equal(1, CandyManager.Instance.ItemsBoughtCount);
        });
    }

    [Fact]
    public void AnEventItemDearerThanTheCandyHeldIsRefused()
    {
        Play.AtEvent("Halloween", () =>
        {
            using var play = House();
            // The store opens on its first item, the sofa that the park gives (100 candy; the lamp is 50).
            CandyManager.Instance.CandyAmount.Value = 60;
            play.Tap("HUDPanel.ShowCandyStorePanel");
            play.Wait(1);
            // The store opens on the sofa. At 100 candy against the 60 held, its main button is
            // not interactable and no candy is taken.
            Assert.False(PanelManager.Instance.GetPanel<CandyStorePanel>().MainButton.Interactable);
            Assert.Equal(60, CandyManager.Instance.CandyAmount.Value);
        });
    }

    // Christmas, in its own theme, is introduced by its own moment (the candy store's opening starts no
    // other event); its three items bought with candy fill the small box, which the store shows on opening, and Done grants it.
    [Fact]
    public void AtChristmasTheGiftBoxFillsWithTheItemsBoughtAndDoneGrantsItsRewards()
    {
        Play.AtEvent("Christmas", () =>
        {
            using var play = House();
            SpecialEvent christmas = SpecialEventManager.Instance.GetCurrentEvent();
            Assert.Equal("Christmas", christmas.name);
            Assert.Equal("Christmas", SpecialEventManager.GetTheme(christmas).name);
            EventCheck(play);
            Assert.Equal("Christmas/Introduction", Play.Line());
            play.Tap("DialoguePanel.CloseDialogue");
            // The 180 candy must be spent down to exactly 0 by the three purchases.
            CandyManager.Instance.CandyAmount.Value = 180;
            for (int i = 0; i < 3; i++)
            {
                play.Tap("HUDPanel.ShowCandyStorePanel");
                play.Wait(1);
                // The store is reopened on each pass, and the i-th item cell is selected, so each
                // of the three items is bought once.
                Play.Find<CandyStorePanel>().GetComponentsInChildren<CandyStoreItemCell>()[i].OnCellSelected();
                play.Tap("CandyStorePanel.MainButtonPressed");
                play.Wait(1);
            }
            Assert.Equal(0, CandyManager.Instance.CandyAmount.Value);
            // Buying from the candy store during Christmas must not start Halloween.
            Assert.False(Halloween.IsStarted());
            play.Tap("HUDPanel.ShowCandyStorePanel");
            // Opening the store after the box is full shows the box's rewards. Done must then
            // leave the coins at 100, which assumes they were 0 before.
            play.Wait(2);
            Assert.NotNull(Play.Find<GiftBoxRewardsPanel>());
            play.Tap("GiftBoxRewardsPanel.OnDone");
            play.Wait(1);
            Assert.Equal(100, PlayerCurrency.Instance.Coins.Value);
        });
    }

    // At Christmas the map, from the events' minimum level, shows the event's panel, whose tap opens the candy store.
    [Fact]
    public void AtChristmasTheMapShowsTheEventsPanelWhoseTapOpensTheCandyStore()
    {
        Play.AtEvent("Christmas", () =>
        {
            using var play = House();
            // Four level-ups take the player to the events' minimum level, where the map shows the
            // events panel.
            play.LevelUp(100, 200, 300, 400);
            play.Tap("HUDPanel.ShowMapPanel");
            play.Wait(1);
            play.Tap("EventsPanel.OnSelect");
            play.Wait(1);
            Assert.NotNull(Play.Find<CandyStorePanel>());
        });
    }

    // The candy store opened on the event's lamp (50 candy) with the candy given.
    static ShopItem CandyStore(Play play, int candy)
    {
        CandyManager.Instance.CandyAmount.Value = candy;
        // Single throws unless exactly one furniture reward of the running event costs 50 candy,
        // so the helper needs such an event.
        var lamp = (ShopItem)SpecialEventManager.Instance.GetCurrentEvent().GetRewardsOfType(PlayerReward.Reward.Furniture).OfType<SpecialEventReward>().Single(r => r.CandyAmount == 50).RewardItem;
        // The store is opened on the lamp directly, with no HUD tap, so the main button acts on
        // it.
        PanelManager.Instance.GetPanel<CandyStorePanel>().ShowWithSelectedItem(lamp);
        play.Wait(1);
        return lamp;
    }

    // A tap on an island of the map.
    static void Island(Play play, string island)
    {
        // Islands respond to IslandTapped, while Zoom uses IconTapped for ordinary locations.
        MapManager.Instance.GetMapLocationFromLocationItem(LocationManager.Instance.GetLocationWithName(island)).IslandTapped();
        play.Wait(1);
    }

    // Home as the tutorial leaves it: the greeting panels closed and the first room renovated, the cats in it.
    static Play House()
    {
        var play = Play.Home();
        play.HideOpenPanels();
        // R01 is renovated here, so cats can be placed in it, and HouseController finds R0004 in a
        // room.
        HouseController.Instance.SetRenovatedRoom("R01");
        return play;
    }

    // A tap on a location of the map opens its zoomed view.
    static void Zoom(Play play, string location)
    {
        MapManager.Instance.GetMapLocationFromLocationItem(LocationManager.Instance.GetLocationWithName(location)).IconTapped();
        play.Wait(1);
    }

    // Sir Herbert Sherbet sent to the park without lures (after the given taps at home), the park's zoomed view open.
    static Play Exploring(Action<Play> atHome = null)
    {
        var play = House();
        // The null-conditional call skips the home step when no callback is given.
        atHome?.Invoke(play);
        play.Tap("HUDPanel.ShowMapPanel");
        Zoom(play, "Park");
        Send(play);
        // The helper checks that the trip started, so a test that uses it can rely on exactly one
        // exploring cat.
        Assert.Single(ExplorationManager.Instance.ExploringCats);
        return play;
    }

    // From the zoomed view: the visit, the one cat at home picked, and off without lures.
    static void Send(Play play)
    {
        play.Tap("MapZoomedView.VisitButtonPressed");
        // The first cat cell is selected and confirmed. This works because House() leaves only
        // R0004 at home.
        play.Tap("CatSelectCell.OnSelectPressed");
        play.Tap("CatSelectionPanel.OnSelectPressed");
        play.Tap("LuresPanel.OnGo");
    }

    /// <summary>
    /// The event is looked up on each access, so every read sees the manager's current object.
    /// </summary>
    static SpecialEvent Halloween => SpecialEventManager.Instance.GetSpecialEvent("Halloween");

    // The game loop's turn at the events.
    static void EventCheck(Play play)
    {
        // Changing the house state machine to a new SpecialEventState triggers the event check
        // right away, and the one-frame wait lets its panels open.
        HouseController.Instance.StateMachine.ChangeState(new SpecialEventState());
        play.Wait(1);
    }
}
