// The quests, played from the start: the first FTU quest starts in the quick slot, completes on its trigger, is claimed and kept over a restart;
// then the factories fill the three slots (no more), hardware and furniture are donated, a story chain is run and claimed, and a quest is skipped with gems;
// the level-six story moment is read line by line (a failed purchase's line queued behind it) and stays done over a restart, the XP lock holds back a level;
// from level four a meet-cat quest completes when a visitor is kept, from level five a kept common cat is sent on the giveaway quest,
// and from level six a furniture quest completes when a cat plays on a piece the player places; once Mystery Island is done the hats
// are introduced, and a trip to the beach brings its hat.
using System.Linq;
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class QuestsTests
{
    [Fact]
    public void CompletedQuestIsClaimedForItsRewards()
    {
        using var play = Quests();
        int coins = PlayerCurrency.Instance.Coins.Value, gems = PlayerCurrency.Instance.Gems.Value;
        play.Tap("KittyQuestManager.TriggerFTUProgresS GiveCatTreat");
        Assert.True(KittyQuestManager.Instance.Quests.GetQuest(0).IsComplete);
        OpenDetails(play);
        play.Tap("QuestDetailsPopup.OnActionButton");
        play.Wait(1);
        Assert.Equal(coins + 50, PlayerCurrency.Instance.Coins.Value);
        Assert.Equal(gems + 2, PlayerCurrency.Instance.Gems.Value);
        Assert.Equal(1, KittyQuestManager.Instance.TotalQuestsCompleted.Value);
    }

    [Fact]
    public void QuestIsKeptOverARestart()
    {
        string folder;
        using (var play = Quests())
        {
            play.Tap("KittyQuestManager.TriggerFTUProgresS GiveCatTreat");
            folder = play.Folder;
        }
        using var again = Play.Resume(folder, 5);
        var quest = Assert.IsType<FtuTriggerQuestFactory.FtuTriggerQuest>(KittyQuestManager.Instance.Quests.GetQuest(0));
        Assert.True(quest.IsComplete);
        Assert.Equal(1, KittyQuestManager.Instance.Quests.CurrentActive);
    }

    [Fact]
    public void ClaimedFtuIsFollowedByAFactoryQuestForTheLevel()
    {
        using var play = Requested();
        var quest = Assert.IsType<HardwareRequestQuestFactory.HardwareRequestQuest>(KittyQuestManager.Instance.Quests.GetQuest(0));
        Assert.Equal("Hammer", quest.HardwareName);
        Assert.Equal("Rachel Goodall", quest.QuestGiver.identifier);
        Assert.IsType<FurnitureGiveawayQuestFactory.FurnitureGiveawayQuest>(KittyQuestManager.Instance.Quests.GetQuest(2));

        // Three slots full: a fourth quest is refused at the cap.
        Assert.Equal(-1, KittyQuestManager.Instance.Quests.StartQuest(quest, 3));
        Assert.True(play.Logged("maximum concurrent quests reached"));
        Assert.Equal(3, KittyQuestManager.Instance.Quests.CurrentActive);
    }

    [Fact]
    public void GoFromTheHardwareDetailsOpensTheStorage()
    {
        using var play = Requested();
        Assert.Equal(3, Play.Find<QuestPopupPanel>().QuestPopupCells.Count);
        OpenDetails(play);
        play.Tap("QuestDetailsPopup.OnFindFurniture");
        play.Wait(1);
        Assert.Null(Play.Find<QuestDetailsPopup>());
        Assert.NotNull(Play.Find<StorageInfoPanel>());
    }

    [Fact]
    public void HardwareIsDonatedAndRefusedWhenShort()
    {
        using var play = Requested();
        MaterialItem hammer = HardwareManager.Instance.GetHardwareItemWithName("Hammer");
        HardwareManager.Instance.AddHardware(hammer, 1);
        OpenDetails(play);
        play.Tap("QuestDetailsPopup.OnActionButton");
        play.Wait(1);
        Assert.Null(Play.Find<CharacterMessagePanel>());
        Assert.False(KittyQuestManager.Instance.Quests.GetQuest(0).IsComplete);
        play.Tap("MessagePanel.OnConfirm");
        play.Wait(1);

        HardwareManager.Instance.AddHardware(hammer, 2);
        OpenDetails(play);
        play.Tap("QuestDetailsPopup.OnActionButton");
        play.Wait(1);
        play.Tap("CharacterMessagePanel.OnConfirm");
        Assert.True(KittyQuestManager.Instance.Quests.GetQuest(0).IsComplete);
        Assert.Equal(1, HardwareManager.Instance.GetHardwareCount(hammer));
    }

    [Fact]
    public void FurnitureIsDonatedToTheDailyGiveawayAndRefusedWhenNoneIsOwned()
    {
        string folder;
        ShopItem lamp;
        using (var play = Requested())
        {
            lamp = ItemManager.Instance.ShopItems.First(x => x.ItemId == "00002a");
            Assert.Equal(0, ItemManager.Instance.GetItemOwnedCount(lamp));
            OpenDetails(play, 2);
            play.Tap("QuestDetailsPopup.OnActionButton");
            play.Wait(1);
            Assert.NotNull(Play.Find<MessagePanel>());
            play.Tap("MessagePanel.OnConfirm");
            play.Wait(1);
            Assert.False(KittyQuestManager.Instance.Quests.GetQuest(2).IsComplete);

            BuyWhatTheQuestAsks(play, 2);
            OpenDetails(play, 2);
            play.Tap("QuestDetailsPopup.OnActionButton");
            play.Wait(1);
            play.Tap("MessagePanel.OnConfirm");
            play.Wait(1);
            Assert.True(KittyQuestManager.Instance.Quests.GetQuest(2).IsComplete);
            folder = play.Folder;
        }
        // The placed lamp is given away for good: a restart finds it neither in the living room nor owned.
        using var again = Play.Resume(folder);
        Assert.DoesNotContain(HouseController.Instance.GetRoom("R01").RoomFurniture.LoadedItems, x => x.Data.ItemId == "00002a");
        Assert.Equal((0, 0), (ItemManager.Instance.GetItemOwnedCount(lamp), ItemManager.Instance.GetItemPlacedCount(lamp)));
    }

    [Fact]
    public void StoryChainStagesAreDoneInTurnAndTheChainIsClaimedForItsReward()
    {
        using var play = Requested();
        var quest = Assert.IsType<CurrencyRequestQuestFactory.CurrencyRequestQuest>(KittyQuestManager.Instance.Quests.GetQuest(1));
        Assert.Equal("StoryCoins", quest.QuestTitle);
        Assert.True(StoryChainController.Instance.StoryChainActive);
        int coins = PlayerCurrency.Instance.Coins.Value, gems = PlayerCurrency.Instance.Gems.Value;
        OpenDetails(play, 1);
        play.Tap("QuestDetailsPopup.OnActionButton");
        play.Wait(1);
        play.Tap("CharacterMessagePanel.OnConfirm");
        play.Wait(1);
        Assert.Equal(coins - 10, PlayerCurrency.Instance.Coins.Value);
        Assert.True(play.Logged("currency_spent currency_name=coins, amount_spent=10,"));

        OpenDetails(play, 1);
        play.Tap("QuestDetailsPopup.OnActionButton");
        play.Wait(5);
        var lamp = Assert.IsType<AcquireFurnitureQuestFactory.AcquireFurnitureQuest>(KittyQuestManager.Instance.Quests.GetQuest(1));
        Assert.Equal(1, StoryChainController.Instance.CurrentStage);
        Assert.False(lamp.IsComplete);

        BuyWhatTheQuestAsks(play, 1);
        Assert.True(lamp.IsComplete);
        OpenDetails(play, 1);
        play.Tap("QuestDetailsPopup.OnTitlePressed");
        play.Wait(1);
        play.Tap("StoryOverviewPanel.OnActionButtonPressed");
        play.Wait(3);
        Assert.False(StoryChainController.Instance.StoryChainActive);
        Assert.Equal(gems + 10, PlayerCurrency.Instance.Gems.Value);
        Assert.True(play.Logged("story_complete"));
    }

    [Fact]
    public void SkipTakesGemsAndIsRefusedWithoutThem()
    {
        using var play = Requested();
        PlayerCurrency.Instance.SpendGems(PlayerCurrency.Instance.Gems.Value - 4, "Test", "Test");
        OpenDetails(play);
        Skip(play);
        Assert.IsType<HardwareRequestQuestFactory.HardwareRequestQuest>(KittyQuestManager.Instance.Quests.GetQuest(0));
        Assert.Equal(4, PlayerCurrency.Instance.Gems.Value);
        play.Tap("MessagePanel.OnCancel");
        play.Wait(1);

        PlayerCurrency.Instance.AddGems(1, PlayerCurrency.CurrencyTypes.Soft, "Test");
        Skip(play);
        Assert.Equal(0, PlayerCurrency.Instance.Gems.Value);
        Assert.True(play.Logged("quest_skipped"));
    }

    [Fact]
    public void TheLevelSixMomentPlaysItsLinesInTurnOnceAndStaysDoneAfterARestart()
    {
        string folder;
        using (var play = Quests())
        {
            LevelUp(play, 100, 200, 300, 400, 500);
            Assert.Equal(6, PlayerLevel.Instance.Level.Value);
            Assert.True(play.Logged("Playing story moment Level6"));
            Assert.Equal("Level6/WellDone", Play.Line());

            // A pack tapped while the moment speaks fails unpaid: its line waits in the queue.
            play.Tap("HUDPanel.ShowShopPanelCurrency 0");
            play.Tap("ShopCurrencyPanel.GivePileOfCoins");
            play.Wait(1);
            Assert.Equal("Level6/WellDone", Play.Line());
            play.Tap("DialoguePanel.CloseDialogue");
            Assert.Equal("Level6/Explore", Play.Line());
            play.Tap("DialoguePanel.CloseDialogue");
            Assert.StartsWith("IAP/Common/Term/", Play.Line());
            play.Tap("DialoguePanel.CloseDialogue");
            play.Wait(1);
            Assert.Null(Play.Find<DialoguePanel>());
            folder = play.Folder;
        }
        // The next level-up after a restart, its panel shown and closed, plays no moment.
        using var again = Play.Resume(folder, 8);
        Assert.Equal(6, PlayerLevel.Instance.Level.Value);
        LevelUp(again, 600);
        Assert.Equal(7, PlayerLevel.Instance.Level.Value);
        Assert.False(again.Logged("Nothing answers"));
        Assert.Null(Play.Find<DialoguePanel>());
        Assert.False(again.Logged("Playing story moment"));
    }

    // Level 5 unlocks the yard FY02; renovated, the loop starts the Mystery Island group: its introduction, quit
    // there and played again at the next start, then the map locked but for the island, which a paw taps;
    // the island opened, the lure moment follows.
    [Fact]
    public void TheMysteryIslandGroupPlaysInTurnWithThePawOnTheIslandResumesAfterAQuitAndStaysDoneAfterARestart()
    {
        string folder;
        using (var play = Quests())
        {
            LevelUp(play, 100, 200, 300, 400);
            Assert.Equal(5, PlayerLevel.Instance.Level.Value);
            play.Renovate("FY02");
            play.Wait(1);
            Assert.Equal("MysteryIsland/Introduction", Play.Line());
            play.Tap("DialoguePanel.CloseDialogue");
            play.Wait(1);
            folder = play.Folder;
        }
        using (var play = Play.Resume(folder, 8))
        {
            Assert.Equal("MysteryIsland/Introduction", Play.Line());
            play.Tap("DialoguePanel.CloseDialogue");
            play.Wait(1);
            MapPanel map = Play.Find<MapPanel>();
            MapLocation park = MapManager.Instance.GetMapLocationFromLocationItem(LocationManager.Instance.GetLocationWithName("Park"));
            Assert.NotNull(Play.Find<TutorialHand>());
            Assert.True(map.MysteryIslandButton.Interactable);
            Assert.False(park.LocationButton.Interactable);
            play.Tap("MapPanel.OnMysteryIsland");
            play.Wait(1);
            Assert.Null(Play.Find<TutorialHand>());
            Assert.True(park.LocationButton.Interactable);
            Assert.False(StoryMomentManager.Instance.HasCompletedMysteryIsland);
            Assert.Equal("MysteryIsland/Lures", Play.Line());
            play.Tap("DialoguePanel.CloseDialogue");
            play.Wait(1);
            Assert.True(StoryMomentManager.Instance.HasCompletedMysteryIsland);
            Assert.DoesNotContain(play.Log, line => line.StartsWith("Exception"));
        }
        using var again = Play.Resume(folder, 8);
        Assert.False(again.Logged("Playing story moment MysteryIsland"));
    }

    // Mystery Island played through at level 5: the hats are introduced next, and once read their group is done.
    [Fact]
    public void OnceMysteryIslandIsDoneTheHatsIntroductionPlaysAndItsGroupCompletes()
    {
        using var play = Quests();
        LevelUp(play, 100, 200, 300, 400);
        play.Renovate("FY02");
        play.Wait(1);
        play.Tap("DialoguePanel.CloseDialogue");
        play.Wait(1);
        play.Tap("MapPanel.OnMysteryIsland");
        play.Wait(1);
        play.Tap("DialoguePanel.CloseDialogue");
        play.Wait(1);
        Assert.Equal("Hats/Introduction", Play.Line());
        play.Tap("DialoguePanel.CloseDialogue");
        play.Wait(1);
        Assert.True(TorvaRa.MKPlayerPrefs.HasKey("Completed_Moment_Groups_IntroduceHats"));
        Assert.Null(Play.Find<DialoguePanel>());
    }

    // At level 2 the beach opens, its lifeguard introduced as the map opens: a cat sent there from the renovated living room
    // comes back with its hat found.
    [Fact]
    public void ATripToTheBeachBringsItsHat()
    {
        using var play = Quests();
        LevelUp(play, 100);
        play.Renovate();
        ShopHatItem hat = HatManager.Instance.GetHatWithId("HAT0002");
        play.Tap("HUDPanel.ShowMapPanel");
        play.Tap("DialoguePanel.CloseDialogue");
        MapManager.Instance.GetMapLocationFromLocationItem(LocationManager.Instance.GetLocationWithName("Beach")).IconTapped();
        play.Wait(1);
        play.Tap("MapZoomedView.VisitButtonPressed");
        play.Tap("CatSelectCell.OnSelectPressed");
        play.Tap("CatSelectionPanel.OnSelectPressed");
        play.Tap("LuresPanel.OnGo");
        Assert.Single(ExplorationManager.Instance.ExploringCats).explorationReturn = System.DateTime.Now.AddSeconds(-1);
        Assert.False(HatManager.Instance.IsHatUnlocked(hat));
        play.Tap("MapPanel.CloseMap");
        play.Wait(2);
        Assert.NotNull(Play.Find<ExplorationPanel>());
        Assert.True(HatManager.Instance.IsHatUnlocked(hat));
    }

    [Fact]
    public void WhileXPIsLockedNoLevelIsGained()
    {
        using var play = Quests();
        LockdownManager.Instance.LockXP = true;
        play.Tap("PlayerLevel.AddXP 500 QuestReward false");
        play.Wait(1);
        Assert.Equal(1, PlayerLevel.Instance.Level.Value);
        Assert.Equal(99, PlayerLevel.Instance.XP.Value);

        LockdownManager.Instance.LockXP = false;
        play.Tap("PlayerLevel.AddXP 1 QuestReward false");
        Assert.Equal(2, PlayerLevel.Instance.Level.Value);
    }

    [Fact]
    public void AMeetCatQuestAtLevelFourCompletesWhenAVisitorIsKept()
    {
        using var play = Quests();
        play.Tap("KittyQuestManager.TriggerFTUProgresS GiveCatTreat");
        LevelUp(play, 100, 200, 300);
        var quest = Assert.IsType<MeetCatQuestFactory.MeetCatQuest>(ClaimTheFtuQuest(play));
        Assert.False(quest.IsComplete);

        KeepAVisitor(play);
        Assert.True(quest.IsComplete);
    }

    [Fact]
    public void ACatIsSentOnTheGiveawayQuestFromTheCatSelection()
    {
        using var play = Quests();
        play.Tap("KittyQuestManager.TriggerFTUProgresS GiveCatTreat");
        LevelUp(play, 100, 200, 300, 400);
        KeepAVisitor(play);
        var quest = Assert.IsType<KittyGiveawayQuestFactory.KittyGiveawayQuest>(ClaimTheFtuQuest(play));
        OpenDetails(play);
        play.Tap("QuestDetailsPopup.CatSelectForGiveaway");
        play.Wait(1);
        var cell = Assert.Single(Play.Find<CatSelectionPanel>().GetComponentsInChildren<CatSelectCell>());
        play.Tap("CatSelectCell.OnSelectPressed");
        play.Tap("CatSelectionPanel.OnSelectPressed");
        play.Wait(1);
        Assert.True(quest.IsComplete);
        Assert.Contains(cell.Kitty, PlayerKitties.Instance.KittiesOnVisitingQuests);
        Assert.DoesNotContain(cell.Kitty, PlayerKitties.Instance.CatCollection);
    }

    [Fact]
    public void AFurnitureQuestAtLevelSixCompletesWhenACatPlaysOnThePiecePlaced()
    {
        using var play = Quests();
        play.Tap("KittyQuestManager.TriggerFTUProgresS GiveCatTreat");
        LevelUp(play, 100, 200, 300, 400, 500);
        play.Tap("DialoguePanel.CloseDialogue");
        play.Tap("DialoguePanel.CloseDialogue");
        var quest = Assert.IsType<FurnitureInteractionQuestFactory.FurnitureInteractionQuest>(ClaimTheFtuQuest(play));
        Assert.False(quest.IsComplete);
        // Its find button goes to the cat that it names, once that cat's room is renovated.
        play.Renovate();
        OpenDetails(play);
        play.Tap("QuestDetailsPopup.OnFind");
        play.Wait(1);
        Assert.Equal("S0000", MasterCamera.Instance.CurrentKittyCamKitty?.Attributes.catId);

        play.Tap("HUDPanel.ShowStorePanel");
        BuyAndPlace(play, 100);
        Assert.True(quest.IsComplete);
    }

    [Fact]
    public void AnExplorationQuestAtLevelSevenGoesToItsParkAndCompletesWhenACatComesBackFromThere()
    {
        using var play = Quests();
        play.Tap("KittyQuestManager.TriggerFTUProgresS GiveCatTreat");
        LevelUp(play, 100, 200, 300, 400, 500, 600);
        play.Tap("DialoguePanel.CloseDialogue");
        play.Tap("DialoguePanel.CloseDialogue");
        // Level 7's panel waited behind the level 6 moment; closing it asks for a rating.
        play.Wait(1);
        play.Tap("LevelUpPanel.Hide");
        play.Tap("RateUsPanel.OnLaterPressed");
        var quest = Assert.IsType<ExplorationQuestFactory.ExplorationQuest>(ClaimTheFtuQuest(play));
        play.Renovate();

        OpenDetails(play);
        play.Tap("QuestDetailsPopup.OnFindFurniture");
        play.Wait(1);
        Assert.Equal("Park", MapManager.Instance.ZoomedLocation.CurrentLocation.LocationItem.Id);
        play.Tap("MapZoomedView.VisitButtonPressed");
        play.Tap("CatSelectCell.OnSelectPressed");
        play.Tap("CatSelectionPanel.OnSelectPressed");
        play.Tap("LuresPanel.OnGo");
        CustomKittyAttributes explorer = Assert.Single(ExplorationManager.Instance.ExploringCats);
        Assert.False(quest.IsComplete);
        explorer.explorationReturn = System.DateTime.Now.AddSeconds(-1);
        play.Tap("MapPanel.CloseMap");
        play.Wait(2);
        Assert.True(quest.IsComplete);
    }

    // The living room renovated, a visit hurried with gems, and the visitor kept in the collection from its profile.
    static void KeepAVisitor(Play play)
    {
        play.Renovate();
        play.HurryAVisit();
        play.Profile(HouseController.Instance.GetVisitingCats().Single());
        play.Tap("ProfilePanel.OnAddToCollection");
        play.Wait(1);
    }

    // The lamp that a quest asks for, bought in the store that its find button opens, and placed.
    static void BuyWhatTheQuestAsks(Play play, long slot)
    {
        OpenDetails(play, slot);
        play.Tap("QuestDetailsPopup.OnFindFurniture");
        play.Wait(1);
        BuyAndPlace(play, 150);
    }

    // The piece that the open store shows bought with the coins given, and placed in the living room.
    static void BuyAndPlace(Play play, int coins)
    {
        play.Tap($"PlayerCurrency.AddCoins {coins} Soft Store Pile");
        MasterCamera.Instance.EnterRoomCam(HouseController.Instance.GetRoom("R01"));
        play.Tap("StorePanel.MainButtonPressed");
        play.Wait(1);
        play.Tap("FurniturePurchasePopup.OnConfirmPurchase");
        play.Tap("HUDPanel.ConfirmFurniturePressed");
        play.Wait(1);
    }

    // Level-ups from the given XP, each panel closed; any panel open first is closed.
    static void LevelUp(Play play, params int[] xps)
    {
        play.HideOpenPanels();
        play.LevelUp(xps);
    }

    // Home, with the first quest started and its details auto-shown and hidden again.
    static Play Quests()
    {
        var play = Play.Home();
        play.Wait(6);
        Assert.IsType<FtuTriggerQuestFactory.FtuTriggerQuest>(KittyQuestManager.Instance.Quests.GetQuest(0));
        return play;
    }

    // The FTU quest claimed, and the quick slot refilled from the factories.
    static Play Requested()
    {
        var play = Quests();
        play.Tap("KittyQuestManager.TriggerFTUProgresS GiveCatTreat");
        ClaimTheFtuQuest(play);
        return play;
    }

    // The completed FTU quest claimed from its details; gives the quest that refills its slot.
    static TorvaRa.Quests.IQuest ClaimTheFtuQuest(Play play)
    {
        OpenDetails(play);
        play.Tap("QuestDetailsPopup.OnActionButton");
        play.Wait(6);
        return KittyQuestManager.Instance.Quests.GetQuest(0);
    }

    static void Skip(Play play)
    {
        play.Tap("QuestDetailsPopup.OnSkip");
        play.Wait(1);
        play.Tap("MessagePanel.OnConfirm");
        play.Wait(1);
    }

    static void OpenDetails(Play play, long slot = 0)
    {
        Play.Find<QuestPopupPanel>().GetQuestCell(slot).OnSelect();
        play.Wait(0.5f);
        Assert.NotNull(Play.Find<QuestDetailsPopup>());
    }
}
