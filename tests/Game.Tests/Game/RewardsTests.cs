// Rewards from the start: the lucky spin, the daily reward, passive coins, chests and cards, the yard trees, keepsakes, each reward kind.
using System;
using System.Linq;
using Game.Tests.Networking;
using System.Reflection;
using TorvaRa;
using Xunit;

namespace Game.Tests.Game;

/// <summary>
/// The lucky spin is opened from the drawer and its panel's handlers are tapped directly. Wait
/// gives each spin five seconds and each collect two before the counts and balances are read.
/// </summary>
[Collection("net")]
public class RewardsTests
{
    [Fact]
    public void TheFirstSpinIsFreeItsPrizeIsGrantedTheNextCostsGemsAndWithoutThemItIsRefused()
    {
        using var play = Play.Home();
        play.Tap("SlidingDrawer.OnLuckySpin");
        var currency = PlayerCurrency.Instance;
        // Both balances are taken together because a prize may come in either currency. The check
        // after the first spin only asks that one of them grew.
        int coins = currency.Coins, gems = currency.Gems;

        play.Tap("LuckySpinPanel.OnSpin");
        play.Wait(5);
        play.Tap("LuckySpinPanel.OnCollectRewards");
        play.Wait(2);
        // The count is read after the prize is collected, so a first spin that is free and granted
        // leaves it at exactly 1.
        Assert.Equal(1, (int)LuckySpinManager.Instance.SpinCount);
        Assert.True(currency.Coins > coins || currency.Gems > gems);

        // This sets the gems to exactly 5, whatever they were: with 12 gems it adds -7. The test
        // then expects the second spin to spend all of them.
        currency.AddGems(5 - currency.Gems, PlayerCurrency.CurrencyTypes.Soft, "test");
        play.Tap("LuckySpinPanel.OnSpin");
        play.Wait(5);
        Assert.Equal(0, (int)currency.Gems);
        Assert.Equal(2, (int)LuckySpinManager.Instance.SpinCount);
        play.Tap("LuckySpinPanel.OnCollectRewards");
        play.Wait(2);

        // Adding the negated balance zeroes the gems. A spin tapped now must be refused, which
        // shows as the count staying at 2.
        currency.AddGems(-currency.Gems, PlayerCurrency.CurrencyTypes.Soft, "test");
        play.Tap("LuckySpinPanel.OnSpin");
        play.Wait(5);
        Assert.Equal(2, (int)LuckySpinManager.Instance.SpinCount);
    }

    [Fact]
    public void AnAdWatchedAfterTheFirstSpinMakesTheNextFreeAndADayLaterTheCountResets()
    {
        string folder;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            play.Tap("SlidingDrawer.OnLuckySpin");
            play.Tap("LuckySpinPanel.OnSpin");
            play.Wait(5);
            play.Tap("LuckySpinPanel.OnCollectRewards");
            play.Wait(2);

            // An ad is provided for the default placement first, so that playing the panel's
            // private watch-video camera has an ad to show.
            Ads.AdService.TestProvideAd(Utils.AdPlacementIds.Default);
            Field<WatchVideoCamera>(Play.Find<LuckySpinPanel>(), "watchVideoCamera").OnPlay();
            play.Wait(1);
            // Gems are zeroed so the spin that follows can only succeed because the ad made it
            // free.
            PlayerCurrency.Instance.AddGems(-PlayerCurrency.Instance.Gems, PlayerCurrency.CurrencyTypes.Soft, "test");
            play.Tap("LuckySpinPanel.OnSpin");
            play.Wait(5);
            Assert.Equal(2, (int)LuckySpinManager.Instance.SpinCount);
            // The last spin is moved 25 hours back while the first session is still open. The
            // session resumed from the same folder is then expected to find more than a day gone
            // and a spin count back at 0.
            LuckySpinManager.Instance.LastSpinDate.Value = DateTime.Now.AddHours(-25);
        }

        using (var again = Play.Resume(folder))
        {
            again.Tap("SlidingDrawer.OnLuckySpin");
            Assert.Equal(0, (int)LuckySpinManager.Instance.SpinCount);
        }
    }

    [Fact]
    public void ADayLaterTheDailyRewardIsShownTheLoopGoesOnItIsCollectedOnceAndTheNextDayComesUp()
    {
        // DayLater leaves day 0 saved with the last check 1.1 days back. Resuming with 5 seconds
        // lets the return be handled before the panel is looked for.
        string folder = DayLater(day: 0);
        using (var play = Play.Resume(folder, 5))
        {
            Assert.NotNull(Play.Find<DailyRewardsPanel>());
            Assert.False(HouseController.Instance.StateMachine.IsState(typeof(DailyRewardsState))); // the loop goes on
            int coins = PlayerCurrency.Instance.Coins;
            play.Tap("DailyRewardsPanel.OnCollect");
            play.Wait(2);
            // The day-0 reward is expected to be 100 coins, and collecting it moves the current
            // day from 0 to 1.
            Assert.Equal(coins + 100, (int)PlayerCurrency.Instance.Coins);
            Assert.Equal(1, (int)DataController.Instance.DailyRewardCurrentDay);
            Assert.Null(Play.Find<DailyRewardsPanel>());
        }
        // A second resume from the same folder must not offer the reward again, because the last
        // check was renewed by the collect.
        using (var again = Play.Resume(folder, 5))
        {
            Assert.Null(Play.Find<DailyRewardsPanel>());
        }
    }

    // Back a day later with the store still open: no daily reward over it, and the loop goes on to its visits; back again
    // once the store is closed, the daily reward is shown.
    [Fact]
    public void ADayLaterWithAPanelOpenTheLoopGoesOnAndTheDailyRewardComesAtTheNextReturn()
    {
        using var play = Play.Home();
        play.HideOpenPanels();
        play.Tap("HUDPanel.ShowStorePanel");
        // The check date is set back 1.1 days after the store is open, so the return below finds a
        // day gone while a panel is showing.
        DataController.Instance.DailyRewardLastCheckDate.Value = DateTime.Now.AddDays(-1.1);
        // Pausing and unpausing the engine loop stands in for leaving the app and coming back,
        // where the test expects the daily check to run.
        UnityEngine.EngineLoop.Pause(true);
        UnityEngine.EngineLoop.Pause(false);
        play.Wait(5);
        Assert.Null(Play.Find<DailyRewardsPanel>());
        Assert.True(HouseController.Instance.StateMachine.IsState(typeof(VisitingState)));

        // With the store hidden, a second pause and resume is needed for the daily reward to
        // appear. Hiding the store on its own is not expected to bring it up.
        play.Tap("StorePanel.Hide");
        UnityEngine.EngineLoop.Pause(true);
        UnityEngine.EngineLoop.Pause(false);
        play.Wait(2);
        Assert.NotNull(Play.Find<DailyRewardsPanel>());
    }

    [Fact]
    public void OnTheSeventhDayTheDailyRewardIsACatAndTheDayMovesOn()
    {
        // The saved day index is 6, the seventh day. Its reward is expected to add one cat and
        // open the special unlock panel.
        using var play = Play.Resume(DayLater(day: 6), 5);
        int cats = PlayerKitties.Instance.CatCollection.Count;
        play.Tap("DailyRewardsPanel.OnCollect");
        play.Wait(2);
        Assert.Equal(7, (int)DataController.Instance.DailyRewardCurrentDay);
        Assert.Null(Play.Find<DailyRewardsPanel>());
        Assert.NotNull(Play.Find<UnlockSpecialPanel>());
        Assert.Equal(cats + 1, PlayerKitties.Instance.CatCollection.Count);
    }

    [Fact]
    public void PastTheSetDaysTheWeekIsRandomisedAndKept()
    {
        // Day 42 lies past the set days. The reward is expected to come from a randomised week of
        // seven entries, stored under its own prefs key.
        using var play = Play.Resume(DayLater(day: 42), 5);
        int coins = PlayerCurrency.Instance.Coins;
        play.Tap("DailyRewardsPanel.OnCollect");
        play.Wait(2);
        // The range 100 to 1000 allows for any coin prize the randomised week may pick.
        Assert.InRange(PlayerCurrency.Instance.Coins - coins, 100, 1000);
        Assert.Equal(7, DailyRewardsManager.Instance.LoadDailyRewards().Length);
        Assert.True(MKPlayerPrefs.HasKey("DailyRewards_RandomisedRewards"));
    }

    [Fact]
    public void ATapOnATreeThatOffersARewardGrantsItOnceAndStartsTheCooldownHardwareToo()
    {
        UnityEngine.Random.InitState(1);   // the yard's rolls: two trees or more pulse
        using var play = Play.Home();
        // Array.Find takes the first pulsing tree, which yields null if none pulses. The seed set
        // above is there so that at least two do.
        var tree = Array.Find(UnityEngine.Object.FindObjectsOfType<TreeReward>(), t => t.IsAnimating);
        int coins = PlayerCurrency.Instance.Coins, gems = PlayerCurrency.Instance.Gems;

        // Reseeding just before the tap makes the prize roll repeatable, apart from the rolls made
        // while loading the yard.
        UnityEngine.Random.InitState(1);
        MouseUp(tree);
        play.Wait(1);
        Assert.True(PlayerCurrency.Instance.Coins > coins || PlayerCurrency.Instance.Gems > gems);
        // After one granted tree the manager is expected to refuse further tree rewards while its
        // cooldown runs.
        Assert.False(TreeRewardsManager.Instance.CanPresentTreeRewards());

        coins = PlayerCurrency.Instance.Coins; gems = PlayerCurrency.Instance.Gems;
        MouseUp(tree);
        // A second tap on the same tree must leave both balances unchanged, as the tuple
        // comparison shows.
        Assert.Equal((coins, gems), ((int)PlayerCurrency.Instance.Coins, (int)PlayerCurrency.Instance.Gems));

        // Another pulsing tree whose prize is hardware: its hammer flies to the counter and the tree stops pulsing.
        var hardware = Array.Find(UnityEngine.Object.FindObjectsOfType<TreeReward>(), t => t.IsAnimating && !t.HasAddedReward);
        // The roll for the second tree is fixed by this seed, and the test expects it to produce a
        // Hammer.
        UnityEngine.Random.InitState(14);
        MouseUp(hardware);
        play.Wait(1);
        Assert.Equal(1, HardwareManager.Instance.GetHardwareCount(HardwareManager.Instance.GetHardwareItem("Hammer")));
        // A cleared completion delegate is how the test sees that the tree has stopped pulsing.
        Assert.Null(hardware.completionDelegate);
    }

    // The yard's show chance (30 of 100) is each attempt's chance to place a reward: ten starts on fixed rolls pulse about
    // 15 of their 50 trees, not the 35 or so that a chance to skip would.
    [Fact]
    public void EachOfTheYardsAttemptsPlacesARewardWithItsShowChance()
    {
        string folder;
        // One first run is made only to get a saved folder. Each seeded resume below loads that
        // same yard with different rolls.
        using (var play = Play.Home()) folder = play.Folder;
        int attempts = 0, pulsing = 0;
        for (int seed = 1; seed <= 10; seed++)
        {
            UnityEngine.Random.InitState(seed);
            using var again = Play.Resume(folder);
            // TotalYardRewards is the number of placement attempts in this load, and the pulsing
            // trees found are those that succeeded.
            attempts += PlayerDataManager.Instance.YardRewards.TotalYardRewards;
            pulsing += UnityEngine.Object.FindObjectsOfType<TreeReward>().Count(t => t.IsAnimating);
        }
        // With 50 attempts the range is 5 to 25. About 15 pulsing trees at a 30 percent chance
        // lies inside it, while about 35 from a skip chance would fall outside.
        Assert.InRange(pulsing, attempts / 10, attempts / 2);
    }

    [Fact]
    public void AnOpenedChestAddsItsCardsAndTheCardsPanelListsThem()
    {
        using var play = Play.Home();
        play.Tap("HUDPanel.ShowCardRevealPanel");
        // Revealing a chest closes its panel and is expected to leave three owned cards.
        play.Tap("CardRevealPanel.OnReveal");
        Assert.Null(Play.Find<CardRevealPanel>());
        Assert.Equal(3, KittyCardManager.Instance.GetCardList(KittyCardManager.KittyCardSort.None, KittyCard.Owned).Count);

        play.Tap("HUDPanel.ShowCardsPanel");
        // The cards panel's private cells list is read through reflection. Its count must match
        // the three owned cards.
        Assert.Equal(3, Field<System.Collections.Generic.List<KittyCardCell>>(Play.Find<KittyCardsPanel>(), "cells").Count);
    }

    [Fact]
    public void HoursAwayEarnCoinsForTheCatsInTheHouseOnReturn()
    {
        string folder;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            play.Wait(2);
            MKPlayerPrefs.SetString("PassiveRewardsManager_CollectionDate", DateTime.Now.AddHours(-3).ToBinary().ToString());
            MKPlayerPrefs.Save();
        }
        using var again = Play.Resume(folder, 1);
        int coins = PlayerCurrency.Instance.Coins;
        again.Wait(6);
        Assert.True(PlayerCurrency.Instance.Coins > coins);
    }

    [Fact]
    public void ABonusChestSlotTappedOnTheMapIsRefusedUnpaidAndOpensOncePaid()
    {
        using var play = Play.Home();
        play.Tap("HUDPanel.ShowMapPanel");
        // Two reflection reads reach the chest cells. The first is the map panel's private popup,
        // and the second is that popup's cells.
        var cells = Field<System.Collections.Generic.List<ChestCell>>(Field<ChestRewardsPopup>(Play.Find<MapPanel>(), "chestRewardsPopup"), "cells");
        var chests = KittyChestsManager.Instance;

        // Cell index 3 is the fourth slot, the one the test treats as the first bonus slot.
        // Unpaid, it stays Locked.
        cells[3].OnSelect();
        play.Wait(2);
        Assert.Equal(KittyChestsManager.ChestFoundStates.Locked, chests.FoundChests[3].foundState);

        // The same tap is repeated inside Play.Paid, where the purchase is expected to go through.
        // Only the first bonus slot then reads as bought.
        Play.Paid(() =>
        {
            cells[3].OnSelect();
            play.Wait(2);
        });
        Assert.Equal(KittyChestsManager.ChestFoundStates.Locate, chests.FoundChests[3].foundState);
        Assert.True(chests.HasPurchasedBonusChestSlot1);
        Assert.False(chests.HasPurchasedBonusChestSlot2);
    }

    // A chest's cards (two to four copies of each): a card of no cat's trait lists no cat; the card of Sir Herbert Sherbet's trait
    // lists him, and Assign spends one copy for one XP as the card's animation ends. Chosen after it, a card that lists no cat
    // spends nothing though the panel still holds him, as does Assign all on the panel with no card, whose next card leaves it
    // with none; Assign all spends every card of his trait left, card after card, for an XP each, passes the cards that do not
    // fit him, then shows its button again; the counts and the XP are kept after a restart.
    [Fact]
    public void ACardListsOnlyTheCatsWithItsTraitAssignSpendsItForOneXPAndAssignAllSpendsEveryCardThatFitsAndBothAreKept()
    {
        string folder;
        int owned, copies;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            play.Tap("HUDPanel.ShowCardRevealPanel");
            play.Tap("CardRevealPanel.OnReveal");
            var cards = KittyCardManager.Instance.GetCardList(KittyCardManager.KittyCardSort.None, null);
            // Owned is the total copies across all cards after the reveal, and copies counts the
            // Playful copies alone. The later checks are sums and differences of these two.
            owned = cards.Sum(KittyCard.OwnedCount);
            KittyCard playful = cards.Single(c => c.name == "Playful");
            copies = KittyCard.OwnedCount(playful);
            var assign = PanelManager.Instance.GetPanel<InventoryCatCollectionPanel>();
            // Tuna fits no cat's trait, so the panel selects the card but no cat.
            ChooseCard(play, "Tuna");
            Assert.Equal("Tuna", assign.SelectedKittyCard?.name);
            Assert.Null(assign.SelectedKitty);

            play.Tap("InventoryCatCollectionPanel.OnBackPressed");
            ChooseCard(play, "Playful");
            CustomKittyAttributes sherbet = assign.SelectedKitty;
            Assert.Equal("R0004", sherbet.catId);
            // The wait of three seconds covers the card's animation, at whose end one copy is
            // spent and one XP given.
            play.Tap("InventoryCatCollectionPanel.OnAssign");
            play.Wait(3);
            Assert.Equal(copies - 1, KittyCard.OwnedCount(playful));
            Assert.Equal(1, sherbet.levelXP);
            Assert.True(assign.AssignAllButton.gameObject.activeSelf);

            play.Tap("InventoryCatCollectionPanel.OnBackPressed");
            ChooseCard(play, "Tuna");
            Assert.Same(sherbet, assign.SelectedKitty);
            // Assign with the Tuna card spends nothing. This shows below as the total being still
            // only one copy down and the XP still 1.
            play.Tap("InventoryCatCollectionPanel.OnAssign");
            play.Wait(3);
            play.Tap("InventoryCatCollectionPanel.OnBackPressed");
            play.Tap("HUDPanel.ShowInventoryCatCollectionAssignCardPanel");
            // Opening the panel from the HUD and tapping Assign card leaves no card selected.
            // Assign all then has nothing to spend.
            play.Tap("InventoryCatCollectionPanel.OnAssignCard");
            Assert.Null(assign.SelectedKittyCard);
            play.Tap("InventoryCatCollectionPanel.OnAssignAll");
            play.Wait(3);
            Assert.Equal((owned - 1, 1), (cards.Sum(KittyCard.OwnedCount), sherbet.levelXP));
            Assert.False(assign.AssigningAll);
            Assert.True(assign.AssignAllButton.gameObject.activeSelf);
            // The log is checked because Assign all with no card must end quietly rather than
            // through a thrown exception.
            Assert.False(play.Logged("Exception"));

            play.Tap("InventoryCatCollectionPanel.OnBackPressed");
            ChooseCard(play, "Playful");
            play.Tap("InventoryCatCollectionPanel.OnAssignAll");
            // Two seconds per owned card gives the card-after-card loop time to finish, whatever
            // the chest held.
            play.Wait(2 * owned);
            Assert.Equal(0, KittyCard.OwnedCount(playful));
            // Every Playful copy is now spent, one XP each, so the total drops by copies and the
            // XP equals copies. The earlier single assign is part of that count.
            Assert.Equal((owned - copies, copies), (cards.Sum(KittyCard.OwnedCount), sherbet.levelXP));
            Assert.Equal(1, sherbet.level);
            Assert.False(assign.AssigningAll);
            Assert.True(assign.AssignAllButton.gameObject.activeSelf);
        }
        using var again = Play.Resume(folder);
        // The resumed session must read the same total and XP, which shows they were saved.
        Assert.Equal(owned - copies, KittyCardManager.Instance.GetCardList(KittyCardManager.KittyCardSort.None, null).Sum(KittyCard.OwnedCount));
        Assert.Equal(copies, PlayerKitties.Instance.GetKitty("R0004").levelXP);
    }

    // The inventory opened from the HUD on its cards, and a tap on the card of that trait.
    static void ChooseCard(Play play, string trait)
    {
        play.Tap("HUDPanel.ShowInventoryPanel");
        // This picks the cell whose private card has the given name. If no cell matches,
        // Array.Find returns null and the call throws, failing the test.
        Array.Find(UnityEngine.Object.FindObjectsOfType<InventoryCardCell>(), c => Field<KittyCard>(c, "kittyCard").name == trait).OnCellSelected();
        // A tenth of a second lets the selection reach the collection panel before the caller
        // reads it.
        play.Wait(0.1f);
    }

    [Fact]
    public void TheRenovatedLivingRoomsSuitcaseOpensItsKeepsakeIsKeptListedAndNotOfferedAgain()
    {
        using var play = Play.Home();
        Assert.Null(Play.Find<Suitcase>());
        // The tap command passes R01 as an argument, marking that room renovated, and the suitcase
        // is expected to appear with it.
        play.Tap("HouseController.SetRenovatedRoom R01");
        play.Tap("Suitcase.SuitcaseTapped");
        // Tapped from outside the room's camera, the suitcase stays shut.
        Assert.False(Play.Find<Suitcase>().IsOpen);

        MasterCamera.Instance.EnterRoomCam(HouseController.Instance.GetRoom("R01"));
        // Inside the room the first tap opens the suitcase. A second tap collects it, removing it
        // and adding the keepsake KR01.
        play.Tap("Suitcase.SuitcaseTapped");
        Assert.True(Play.Find<Suitcase>().IsOpen);
        play.Tap("Suitcase.SuitcaseTapped");
        Assert.Null(Play.Find<Suitcase>());
        Assert.Contains("KR01", PlayerInventory.Instance.Keepsakes);
        Assert.NotNull(Play.Find<CollectableInfoPanel>());

        play.Tap("CollectableInfoPanel.OnBackPressed");
        play.Tap("HUDPanel.ShowCatCollectionPanel");
        play.Tap("MyStuffPanel.OnKeepsakesSelected");
        // The keepsake tab is expected to list four cells, the new keepsake among them.
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<CollectableCell>().Length);
        Assert.Null(Play.Find<CollectableInfoPanel>());
        play.Tap("CollectableCell.OnSelection");
        Assert.NotNull(Play.Find<CollectableInfoPanel>());

        // After a resume the room is still renovated and the suitcase does not return, so the
        // keepsake is not offered twice.
        using var again = Play.Resume(play.Folder, 5);
        Assert.True(HouseController.Instance.IsRoomRenovated("R01"));
        Assert.Null(Play.Find<Suitcase>());
    }

    [Fact]
    public void EachRewardKindGrantsWhatItSays()
    {
        using var play = Play.Home();
        // Every counter is read before any reward, so each check below is a difference from these
        // starting values.
        int coins = PlayerCurrency.Instance.Coins, gems = PlayerCurrency.Instance.Gems, xp = PlayerLevel.Instance.XP;
        int candy = CandyManager.Instance.CandyAmount, ribbons = KittyAdventuresManager.Instance.RibbonAmount;
        var hammer = HardwareManager.Instance.Hardware[0];
        var hat = HatManager.Instance.HatItems[0];
        var sofa = ItemManager.Instance.ShopItems[0];
        var panels = PanelManager.Instance.transform;

        new CoinReward(Kind(PlayerReward.Reward.Coins, 30)).ApplyReward();
        new GemReward(Kind(PlayerReward.Reward.Gems, 4)).ApplyReward();
        new XPReward(Kind(PlayerReward.Reward.XP, 5)).ApplyReward();
        // Candy and ribbon amounts are passed to the constructor, not through Kind, whose amount
        // stays 0 here.
        new CandyReward(Kind(PlayerReward.Reward.Candy), 6).ApplyReward();
        new RibbonReward(Kind(PlayerReward.Reward.Ribbon), 2).ApplyReward();
        // A fresh location item gives the hardware a place. The next test passes null instead and
        // expects nothing granted.
        new HardwareReward(Kind(PlayerReward.Reward.Hardware, 3), hammer, UnityEngine.ScriptableObject.CreateInstance<LocationItem>()).ApplyReward();
        // The hat and furniture rewards get the panel manager's transform as Parent. Both pass
        // true, unlike the next test.
        new HatReward(Kind(PlayerReward.Reward.Hat), hat, true) { Parent = panels }.ApplyReward();
        new FurnitureReward(Kind(PlayerReward.Reward.Furniture), sofa, true) { Parent = panels }.ApplyReward();
        new CatReward(Kind(PlayerReward.Reward.Cat), KittyManager.Instance.GetKittyItem("R0011"), panels).ApplyReward();
        new ChestReward(Kind(PlayerReward.Reward.Chest), KittyChestsManager.KittyChestType.Large, true).ApplyReward();
        // One second lets rewards that open panels, such as the chest's card reveal, finish before
        // the checks.
        play.Wait(1);

        Assert.Equal((coins + 30, gems + 4, xp + 5), ((int)PlayerCurrency.Instance.Coins, (int)PlayerCurrency.Instance.Gems, (int)PlayerLevel.Instance.XP));
        Assert.Equal((candy + 6, ribbons + 2), ((int)CandyManager.Instance.CandyAmount, (int)KittyAdventuresManager.Instance.RibbonAmount));
        Assert.Equal(3, HardwareManager.Instance.GetHardwareCount(hammer));
        Assert.Equal(1, HatManager.Instance.GetHatOwnedCount(hat));
        Assert.True(ItemManager.Instance.GetItemOwned(sofa));
        Assert.True(PlayerKitties.Instance.ContainsKittyId("R0011"));
        Assert.NotNull(Play.Find<CardRevealPanel>());
    }

    [Fact]
    public void RewardsNotFoundExploringOrWithoutAPlaceOrAlreadyHeldGrantNothing()
    {
        using var play = Play.Home();
        var hammer = HardwareManager.Instance.Hardware[0];
        var sofa = ItemManager.Instance.ShopItems[0];
        int cats = PlayerKitties.Instance.CatCollection.Count;

        // These calls mirror the previous test without the location item and without the trailing
        // true arguments. The cat is R0004, which the card test finds already in the collection.
        new HardwareReward(Kind(PlayerReward.Reward.Hardware, 3), hammer, null).ApplyReward();
        new HatReward(Kind(PlayerReward.Reward.Hat), HatManager.Instance.HatItems[0]).ApplyReward();
        new FurnitureReward(Kind(PlayerReward.Reward.Furniture), sofa).ApplyReward();
        new CatReward(Kind(PlayerReward.Reward.Cat), KittyManager.Instance.GetKittyItem("R0004"), PanelManager.Instance.transform).ApplyReward();
        new ChestReward(Kind(PlayerReward.Reward.Chest), KittyChestsManager.KittyChestType.Large).ApplyReward();
        play.Wait(1);

        Assert.Equal(0, HardwareManager.Instance.GetHardwareCount(hammer));
        Assert.Equal(0, HatManager.Instance.GetHatOwnedCount(HatManager.Instance.HatItems[0]));
        Assert.False(ItemManager.Instance.GetItemOwned(sofa));
        Assert.Equal(cats, PlayerKitties.Instance.CatCollection.Count);
        Assert.Null(Play.Find<UnlockSpecialPanel>());
        Assert.Null(Play.Find<CardRevealPanel>());
    }

    /// <summary>
    /// The source string is always "Test", and the amount defaults to 0 for kinds that take their
    /// amount elsewhere.
    /// </summary>
    static PlayerReward Kind(PlayerReward.Reward type, int amount = 0) => new PlayerReward(type, amount, "Test");

    // The engine's message when a tap ends on the object's collider.
    static void MouseUp(UnityEngine.Component target)
    {
        // OnMouseUp is private, so it is found by reflection on the component's runtime type and
        // called with no arguments.
        target.GetType().GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
    }

    // A first run, then the daily reward's clock set back a day.
    static string DayLater(int day)
    {
        using var play = Play.Home();
        DataController.Instance.DailyRewardCurrentDay.Value = day;
        // Setting the check 1.1 days back, which is 26.4 hours, puts it past one day but short of
        // two.
        DataController.Instance.DailyRewardLastCheckDate.Value = DateTime.Now.AddDays(-1.1);
        return play.Folder;
    }

    static T Field<T>(object target, string name)
    {
        // This reads a private instance field by name. A missing field makes GetField return null
        // and the call throw, and a wrong T throws on the cast.
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }
}
