// The store: currency packs, special offers, restore and ads, as the player reaches them from Home.
using System;
using System.Linq;
using System.Reflection;
using Game.Tests.Networking;
using TorvaRa;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests.Game;

/// <summary>
/// Being in the "net" collection gives this class the shared ServerFixture. Net.Server is therefore
/// the one backend started for all such tests. Any change to it, such as ReceiptsValid, stays in
/// effect for later tests unless it is set back.
/// </summary>
[Collection("net")]
public class StoreTests
{
    [Fact]
    public void ACoinPackIsRefusedUnpaidAndWithABadReceiptAndGrantedWhenPaid()
    {
        // This is the local Home below, not Play.Home. MKIAPManager's static store is cleared
        // first, so no purchase from an earlier test counts as owned.
        using var play = Home();
        int coins = PlayerCurrency.Instance.Coins;
        // These taps run outside Play.Paid, so the pile of coins is refused and the balance
        // checked below stays at the starting count.
        play.Tap("HUDPanel.ShowShopPanelCurrency 0");
        play.Tap("ShopCurrencyPanel.GivePileOfCoins");
        play.Wait(1);
        Assert.Equal(coins, (int)PlayerCurrency.Instance.Coins);

        Play.Paid(() =>
        {
            // The backend now rejects every receipt. The gem trunk's refusal shows only in the log
            // line. The flag is set back to true before the next purchase, because the server is
            // shared with every later test.
            Net.Server.ReceiptsValid = false;
            play.Tap("ShopCurrencyPanel.GiveTrunkOfGems");
            play.Wait(1);
            Assert.True(play.Logged("receipt not valid: trunkofgems"));
            Net.Server.ReceiptsValid = true;
            int gems = PlayerCurrency.Instance.Gems;
            play.Tap("ShopCurrencyPanel.GivePileOfCoins");
            play.Wait(1);
            // Only the last, paid purchase counts: for example, starting at 500 coins with a pile
            // of 1000 gives 1500. The unchanged gems show that the rejected trunk granted nothing.
            Assert.Equal(coins + PlayerDataManager.Instance.IAP.PileOfCoins, (int)PlayerCurrency.Instance.Coins);
            Assert.Equal(gems, (int)PlayerCurrency.Instance.Gems);
            Assert.False(Play.Find<LoadingPurchasePanel>());
        });
    }

    [Fact]
    public void TheStoreOpensOnFurnitureAndItsTabsShowHatsTreatsAndTheChests()
    {
        using var play = Home();
        play.Tap("HUDPanel.ShowStorePanel");
        var store = Play.Find<StorePanel>();
        Assert.IsType<StorePanelFurnitureContainer>(store.CurrentInventoryCategoryContainer);
        // Each category tap replaces CurrentInventoryCategoryContainer. Indexes 1, 2 and 3 are
        // checked against hats, treats and chests, and the treats object is active only while the
        // treats tab is shown.
        play.Tap("StorePanel.CategoryButtonPressed 1");
        Assert.IsType<StorePanelHatsContainer>(store.CurrentInventoryCategoryContainer);
        play.Tap("StorePanel.CategoryButtonPressed 2");
        Assert.IsType<StorePanelTreatsContainer>(store.CurrentInventoryCategoryContainer);
        Assert.True(store.Treats.gameObject.activeSelf);
        play.Tap("StorePanel.CategoryButtonPressed 3");
        Assert.False(store.Treats.gameObject.activeSelf);
        Assert.IsType<StorePanelChestsContainer>(store.CurrentInventoryCategoryContainer);
    }

    // The lamp giveaway quest asks for a lamp the player lacks: its find button opens the store on the lamp.
    [Fact]
    public void AQuestsFindButtonOpensTheStoreWithItsFurnitureSelected()
    {
        using var play = Home();
        play.Wait(6);
        // FTU progress for GiveCatTreat is driven directly, then quest 0's action is taken. After
        // the wait, slot 2 must hold the furniture giveaway quest, which the assert checks before
        // its cell is used.
        play.Tap("KittyQuestManager.TriggerFTUProgresS GiveCatTreat");
        Play.Find<QuestPopupPanel>().GetQuestCell(0).OnSelect();
        play.Wait(0.5f);
        play.Tap("QuestDetailsPopup.OnActionButton");
        play.Wait(6);
        Assert.IsType<FurnitureGiveawayQuestFactory.FurnitureGiveawayQuest>(KittyQuestManager.Instance.Quests.GetQuest(2));
        Play.Find<QuestPopupPanel>().GetQuestCell(2).OnSelect();
        play.Wait(0.5f);
        play.Tap("QuestDetailsPopup.OnFindFurniture");
        play.Wait(1);
        Assert.True(Play.Find<StorePanel>().isActiveAndEnabled);
        // The buy runs with the camera inside room R01 and 150 coins added by a tap. The asserted
        // id shows that MainButtonPressed bought the item the find button had preselected and
        // handed it to ItemPlacement.
        MasterCamera.Instance.EnterRoomCam(HouseController.Instance.GetRoom("R01"));
        play.Tap("PlayerCurrency.AddCoins 150 Soft Store Pile");
        play.Tap("StorePanel.MainButtonPressed");
        play.Wait(1);
        Assert.Equal("00002a", ItemPlacement.Instance.CurrentlySelectedFurniture.Item.Data.ItemId);
    }

    [Fact]
    public void NoAdIsServedFromTheStartAServedOnePaysFreeCurrencyATreatOrHurriesAVisit()
    {
        using var play = Home();
        int coins = PlayerCurrency.Instance.Coins, gems = PlayerCurrency.Instance.Gems;
        // No ad has been provided yet, so OnPlay fails with the logged message and neither
        // currency moves.
        play.Tap("WatchVideoCamera.OnPlay");
        play.Wait(1);
        Assert.True(play.Logged("OnPlay() failed"));
        Assert.Equal((coins, gems), ((int)PlayerCurrency.Instance.Coins, (int)PlayerCurrency.Instance.Gems));

        // An ad is provided before each play below. The Default placement's reward is either coins
        // or gems, so the assert accepts exactly those two outcomes and nothing else.
        Ads.AdService.TestProvideAd(Utils.AdPlacementIds.Default);
        play.Tap("WatchVideoCamera.OnPlay");
        play.Wait(1);
        var ads = PlayerDataManager.Instance.Ads;
        Assert.Contains(((int)PlayerCurrency.Instance.Coins, (int)PlayerCurrency.Instance.Gems), new[] { (coins + ads.CoinsReward, gems), (coins, gems + ads.GemsReward) });

        // The inventory's treats tab: an ad for treats.
        play.Tap("HUDPanel.ShowTreatsPanel");
        // Treats are summed over every kind, since the reward's amount is checked only as a total.
        int treats = PlayerTreats.Instance.TreatsCollection.Sum(t => t.amount);
        Ads.AdService.TestProvideAd(Utils.AdPlacementIds.Default);
        Play.Find<InventoryPanel>().WatchAdButton.OnPlay();
        play.Wait(1);
        Assert.Equal(treats + ads.TreatRewardAmount, PlayerTreats.Instance.TreatsCollection.Sum(t => t.amount));
        play.Tap("InventoryPanel.Hide");

        Ads.AdService.TestProvideAd(Utils.AdPlacementIds.Default);
        play.Tap("SlidingDrawer.OnWatch");
        play.Wait(1);
        // Hurrying a visit is checked only through its side effect: lastWatchAdHudDate must have
        // been set within the last minute of wall clock.
        Assert.True(DateTime.Now - DataController.Instance.lastWatchAdHudDate.Value < TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void TheTippleOfferIsRefusedUnpaidAndWhenPaidGivesItsPackAndTheCatOnce()
    {
        using var play = Home();
        // Home opens with the Tipple offer's SpecialCatPanel already shown.
        Assert.True(Play.Find<SpecialCatPanel>());
        int coins = PlayerCurrency.Instance.Coins, gems = PlayerCurrency.Instance.Gems;
        play.Tap("SpecialCatPanel.OnBuy");
        play.Wait(1);
        Assert.False(PlayerKitties.Instance.ContainsKittyId("R0011"));

        Play.Paid(() =>
        {
            play.Tap("SpecialCatPanel.OnBuy");
            play.Wait(1);
            // A paid cat opens a RoomSelectorPanel. It is cancelled here, and the cat is still
            // owned.
            play.Tap("RoomSelectorPanel.OnCancel");
            var iap = PlayerDataManager.Instance.IAP;
            Assert.True(PlayerKitties.Instance.ContainsKittyId("R0011"));
            // The offer's pack is one BagOfCoins and one StackOfGems, added to the counts taken
            // before any tap.
            Assert.Equal((coins + iap.BagOfCoins, gems + iap.StackOfGems), ((int)PlayerCurrency.Instance.Coins, (int)PlayerCurrency.Instance.Gems));

            play.Tap("HUDPanel.ShowSettingsPanel");
            play.Tap("SettingsPanel.OnRestorePurchases");
            play.Wait(1);
            // The restore does not grant the pack again: coins stay at the start plus one bag.
            Assert.Equal(coins + iap.BagOfCoins, (int)PlayerCurrency.Instance.Coins);
        });
    }

    // Nothing in the first commit opens SpecialDealPanel: the test shows it as a scene's button would.
    [Fact]
    public void TheCoinsAndGemsDealIsRefusedUnpaidAndWhenPaidIsOwnedAndRetiresTheOfferBanner()
    {
        using var play = Home();
        // The pack's id is read before any purchase, so both ownership checks use the same key.
        string pack = PurchaseManager.Instance.coinsGemsSpecialPack1.friendlyID;
        // The Tipple offer's panel open at start is hidden first, then the deal panel is shown
        // through PanelManager.
        play.Tap("SpecialCatPanel.Hide");
        play.Tap("PanelManager.ShowPanel SpecialDealPanel false");
        play.Tap("SpecialDealPanel.OnBuy");
        play.Wait(1);
        Assert.False(MKIAPManager.HasPurchasedItem(pack));
        Assert.True(Play.Find<SpecialDealBanner>());

        Play.Paid(() =>
        {
            play.Tap("SpecialDealPanel.OnBuy");
            play.Wait(1);
        });
        // Ownership and the banner's removal are checked after Play.Paid returns, so they outlast
        // the paid scope.
        Assert.True(MKIAPManager.HasPurchasedItem(pack));
        Assert.False(Play.Find<SpecialDealBanner>());
    }

    // Kola is offered from level 3 once the Tipple offer is over, at the next start: the banner opens its panel.
    [Fact]
    public void AfterTippleTheKolaBannerAtLevelThreeOpensItsOfferWhichGivesKolaWhenPaid()
    {
        // The folder is kept so the second run resumes this run's data.
        string folder;
        using (var play = Home())
        {
            folder = play.Folder;
            Play.Paid(() =>
            {
                play.Tap("SpecialCatPanel.OnBuy");
                play.Wait(1);
            });
            play.Tap("RoomSelectorPanel.OnCancel");
            // With these amounts the player reaches level 3, as asserted, which is the level the
            // Kola banner needs.
            play.LevelUp(100, 200);
            Assert.Equal(3, PlayerLevel.Instance.Level.Value);
        }
        // The run resumes without the local Home, so MKIAPManager's store is not cleared and the
        // Tipple purchase stays owned.
        using var again = Play.Resume(folder);
        again.Tap("SpecialDealBanner.OnSelect");
        again.Wait(1);
        // The banner opens SpecialCatPanel with the Kola offer, whose cat is LE005.
        BoughtOnlyWhenPaid(again, "SpecialCatPanel.OnBuy", "LE005");
        Assert.False(Play.Find<SpecialDealBanner>());
    }

    // Tipple, not yet in the collection, is bought from the album's rare tab: while its offer runs, the offer's pack.
    [Fact]
    public void TippleIsBoughtFromTheAlbumAsItsOfferWhenPaid()
    {
        using var play = Home();
        int coins = PlayerCurrency.Instance.Coins;
        play.Tap("SpecialCatPanel.Hide");
        play.Tap("HUDPanel.ShowCatCollectionPanel");
        play.Tap("MyStuffPanel.OnAlbumSelected");
        play.Wait(0.5f);
        var album = Play.Find<CollectionPanel>();
        // The rare tab is selected first so that a cell for R0011 exists among the CollectionCell
        // objects found.
        album.TabButtonSelected(UnityEngine.Object.FindObjectsOfType<CollectionTabButton>().First(tab => tab.Rarity == KittyController.Rarity.Rare));
        UnityEngine.Object.FindObjectsOfType<CollectionCell>().First(cell => cell.Attributes.catId == "R0011").OnSelection();
        BoughtOnlyWhenPaid(play, "CollectionPanel.OnAction", "R0011");
        // The album's purchase pays out the running offer's pack, so coins grow by one BagOfCoins,
        // as with the panel's buy.
        Assert.Equal(coins + PlayerDataManager.Instance.IAP.BagOfCoins, (int)PlayerCurrency.Instance.Coins);
    }

    [Fact]
    public void ARestoreOnANewInstallGivesBackWhatTheStoreAccountOwns()
    {
        using (var play = Home())
        {
            // Only the buy tap runs paid; the wait happens after the paid scope has closed.
            Play.Paid(() => play.Tap("SpecialCatPanel.OnBuy"));
            play.Wait(1);
        }
        // Play.Home is called directly, so the store keeps the first run's purchase while the new
        // install's data starts without R0011.
        using var again = Play.Home();
        Assert.False(PlayerKitties.Instance.ContainsKittyId("R0011"));
        Play.Paid(() =>
        {
            again.Tap("HUDPanel.ShowSettingsPanel");
            again.Tap("SettingsPanel.OnRestorePurchases");
            again.Wait(1);
        });
        Assert.True(PlayerKitties.Instance.ContainsKittyId("R0011"));
        // After the restore, the balance equals exactly one BagOfCoins.
        Assert.Equal(PlayerDataManager.Instance.IAP.BagOfCoins, (int)PlayerCurrency.Instance.Coins);
    }

    // During Halloween, once its story has begun, the next start shows the event's banner: it opens the event pack, which gives Nosfurratu, the coffin's notice and the pack's coins and gems once.
    [Fact]
    public void TheEventBannerOpensTheEventPackGrantedOnceWhenPaid()
    {
        Play.AtEvent("Halloween", () =>
        {
            string folder = EventBegun();
            using var again = Play.Resume(folder);
            // The private timeLeft field is read by reflection because the banner exposes no
            // countdown.
            var timeLeft = (TMPro.TextMeshProUGUI)typeof(EventDealBanner).GetField("timeLeft", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Play.Find<EventDealBanner>());
            Assert.Matches(@"^\d\d:\d\d:\d\d$", timeLeft.text);   // the event's countdown
            // Both panels that open on the resumed start are hidden so that the banner's tap opens
            // EventCatPanel alone.
            again.Tap("EventCatPanel.Hide");
            again.Tap("SpecialCatPanel.Hide");
            again.Tap("EventDealBanner.OnSelect");
            again.Wait(1);
            Assert.True(Play.Find<EventCatPanel>().isActiveAndEnabled);
            int coins = PlayerCurrency.Instance.Coins, gems = PlayerCurrency.Instance.Gems;
            again.Tap("EventCatPanel.OnBuy");
            again.Wait(1);
            Assert.False(PlayerKitties.Instance.ContainsKittyId("P0001"));
            Play.Paid(() =>
            {
                again.Tap("EventCatPanel.OnBuy");
                again.Wait(1);
                Assert.True(PlayerKitties.Instance.ContainsKittyId("P0001"));
                Assert.False(Play.Find<EventDealBanner>());
                // The restore runs while still paid. The totals checked afterwards show that the
                // pack's coins and gems were granted once, not twice.
                again.Tap("HUDPanel.ShowSettingsPanel");
                again.Tap("SettingsPanel.OnRestorePurchases");
                again.Wait(1);
            });
            Assert.Equal(coins + PlayerDataManager.Instance.IAP.StackOfCoins, (int)PlayerCurrency.Instance.Coins);
            Assert.Equal(gems + PlayerDataManager.Instance.IAP.PileOfGems, (int)PlayerCurrency.Instance.Gems);
        });
    }

    // Once the event pack is bought, the next start during the event offers it no more.
    [Fact]
    public void ABoughtEventPackIsNotOfferedAgain()
    {
        Play.AtEvent("Halloween", () =>
        {
            // The buy happens in one resumed run, and the checks happen in a further resume of the
            // same folder.
            string folder = EventBegun();
            using (var play = Play.Resume(folder))
            {
                play.Tap("EventDealBanner.OnSelect");
                Play.Paid(() =>
                {
                    play.Tap("EventCatPanel.OnBuy");
                    play.Wait(1);
                });
            }
            using var again = Play.Resume(folder);
            Assert.True(PlayerKitties.Instance.ContainsKittyId("P0001"));
            Assert.False(Play.Find<EventDealBanner>());
            Assert.False(Play.Find<EventCatPanel>());
        });
    }

    // At Christmas a later start passes the special offer state and offers the Christmas pack: refused unpaid, paid it gives Santa Paws and Rudolph.
    [Fact]
    public void AtChristmasALaterStartOffersTheChristmasPackWhichGivesSantaPawsWhenPaid()
    {
        Play.AtEvent("Christmas", () =>
        {
            using var again = Play.Resume(EventBegun());
            // The resume must not log a NullReferenceException while passing the special offer
            // state.
            Assert.False(again.Logged("NullReferenceException"));
            Assert.True(Play.Find<EventCatPanel>().isActiveAndEnabled);
            BoughtOnlyWhenPaid(again, "EventCatPanel.OnBuy", "P0003");
            // The paid Christmas pack gives a second cat, P0002, alongside P0003.
            Assert.True(PlayerKitties.Instance.ContainsKittyId("P0002"));
        });
    }

    // The event pack paid, its item's notice adds it to the house: the candy store opens on it and the event's own character introduces it (at Christmas after the purchase's line still queued).
    [Theory]
    [InlineData("Halloween", 0, "IAP/PurchasedCoffinBed/Description")]
    [InlineData("Christmas", 1, "IAP/PurchasedSantaSleigh/Description")]
    public void ThePaidEventPacksItemIsIntroducedByTheEventsCharacter(string eventName, int queued, string line)
    {
        Play.AtEvent(eventName, () =>
        {
            using var again = Play.Resume(EventBegun());
            Play.Paid(() =>
            {
                again.Tap("EventCatPanel.OnBuy");
                again.Wait(1);
            });
            // The first close dismisses the purchase's line. queued further closes skip lines
            // still waiting: none at Halloween, one at Christmas. Only then is the shown line
            // compared.
            again.Tap("DialoguePanel.CloseDialogue");
            again.Tap("UnlockSpecialPanel.OnAddShopItem");
            for (int i = 0; i < queued; i++) again.Tap("DialoguePanel.CloseDialogue");
            again.Wait(1);
            Assert.Equal(line, Play.Line());
            Assert.True(Play.Find<CandyStorePanel>().isActiveAndEnabled);
        });
    }

    // At Christmas the hat that the candy store sells is the event's own: bought with candy, it is unlocked.
    [Fact]
    public void AtChristmasTheCandyStoresHatBoughtWithCandyIsUnlocked()
    {
        Play.AtEvent("Christmas", () =>
        {
            using var again = Play.Resume(EventBegun());
            again.HideOpenPanels();
            // The third cell's hat costs all 30 candy, so 30 - 30 leaves 0, as asserted.
            CandyManager.Instance.CandyAmount.Value = 30;
            again.Tap("HUDPanel.ShowCandyStorePanel");
            again.Wait(1);
            Play.Find<CandyStorePanel>().GetComponentsInChildren<CandyStoreItemCell>()[2].OnCellSelected();
            again.Tap("CandyStorePanel.MainButtonPressed");
            again.Wait(1);
            // The event has exactly one hat reward. Single fails otherwise.
            var hat = (ShopHatItem)((SpecialEventReward)SpecialEventManager.Instance.GetCurrentEvent().GetRewardsOfType(PlayerReward.Reward.Hat).Single()).RewardItem;
            Assert.Equal(0, CandyManager.Instance.CandyAmount.Value);
            Assert.True(HatManager.Instance.IsHatUnlocked(hat));
        });
    }

    // The current event's story begun on a first run; gives that run's folder.
    static string EventBegun()
    {
        using var play = Home();
        // The house state machine is moved straight into SpecialEventState, which starts the
        // event's story. Its opening line is then closed.
        HouseController.Instance.StateMachine.ChangeState(new SpecialEventState());
        play.Wait(1);
        play.Tap("DialoguePanel.CloseDialogue");
        // The Play is disposed on return, but its folder stays for Play.Resume.
        return play.Folder;
    }

    // The buy tap is refused unpaid; paid, the cat joins the collection (its room's choice cancelled).
    static void BoughtOnlyWhenPaid(Play play, string buy, string catId)
    {
        // The first tap runs unpaid and must leave the cat missing. The second runs inside
        // Play.Paid and ends by cancelling the room choice.
        play.Tap(buy);
        play.Wait(1);
        Assert.False(PlayerKitties.Instance.ContainsKittyId(catId));
        Play.Paid(() =>
        {
            play.Tap(buy);
            play.Wait(1);
            play.Tap("RoomSelectorPanel.OnCancel");
        });
        Assert.True(PlayerKitties.Instance.ContainsKittyId(catId));
    }

    // A new install against a new store account: the store stand-in forgets what was bought.
    static Play Home()
    {
        // store is a static private field, so the target passed is null. Tests that must keep a
        // purchase across runs call Play.Home or Play.Resume instead of this method.
        typeof(MKIAPManager).GetField("store", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        return Play.Home();
    }
}
