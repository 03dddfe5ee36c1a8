// The economy, the house and its furniture: coins and gems, XP and levels, furniture bought, placed and edited, renovation and hardware.
using System.Globalization;
using System.Linq;
using TorvaRa;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests.Game;

/// <summary>
/// Tests in the one "net" collection run one after another, never side by side, which these tests
/// need because they read and change the same singletons, such as PlayerCurrency.Instance and
/// HouseController.Instance.
/// </summary>
[Collection("net")]
public class EconomyTests
{
    [Fact]
    public void CoinsAndGemsAreEarnedAndSpentABalanceTooSmallRefusesAndBothSurviveARestart()
    {
        string folder;
        using (var play = Home())
        {
            folder = play.Folder;
            play.Tap("PlayerCurrency.AddCoins 100 Soft Store Pile");
            play.Tap("PlayerCurrency.AddGems 10 Premium Store Pile");
            play.Tap("PlayerCurrency.SpendCoins 30 Furniture Sofa Seating");
            // Only 10 gems are held, so this spend of 11 is refused and takes nothing, as the gem
            // assert below shows.
            play.Tap("PlayerCurrency.SpendGems 11 Sofa Seating");
            Assert.Equal(70, PlayerCurrency.Instance.Coins.Value);
            Assert.Equal(10, PlayerCurrency.Instance.Gems.Value);
            // 100 − 30 leaves 70 coins, and 71 is one more than that, so CanSpendCoins refuses it.
            Assert.False(PlayerCurrency.Instance.CanSpendCoins(71));
        }
        // Play.Resume on the same folder starts again from what the first session left there, so
        // these asserts check the saved balances rather than the live ones.
        using (var again = Play.Resume(folder))
        {
            Assert.Equal(70, PlayerCurrency.Instance.Coins.Value);
            Assert.Equal(10, PlayerCurrency.Instance.Gems.Value);
        }
    }

    [Fact]
    public void EnoughXPLevelsUpTheLevelUpPanelShowsAndItsRewardsAreGrantedOnHideAndLevelAndXPSurviveARestart()
    {
        string folder;
        using (var play = Home())
        {
            folder = play.Folder;
            play.Tap("PlayerLevel.AddXP 130 QuestReward false");
            play.Wait(1);
            // 130 XP at level 1 gives level 2 with 30 XP left over, so this level-up takes 100 XP,
            // the same amount RenovationOfTheBedroom passes to LevelUp.
            Assert.Equal(2, PlayerLevel.Instance.Level.Value);
            Assert.Equal(30, PlayerLevel.Instance.XP.Value);
            Assert.True(Play.Find<LevelUpPanel>().isActiveAndEnabled);
            play.Tap("LevelUpPanel.Hide");
            play.Wait(1);
            // The coins and gems are checked only after the panel is hidden: 50 coins and 5 gems
            // are the level 2 rewards.
            Assert.Equal(50, PlayerCurrency.Instance.Coins.Value);
            Assert.Equal(5, PlayerCurrency.Instance.Gems.Value);
            Assert.True(PlayerLevel.Instance.LevelUpPanelShown);
            // R02, the bedroom, is the room that level 2 unlocks.
            Assert.False(HouseController.Instance.IsRoomLocked("R02"));
        }
        using (var again = Play.Resume(folder))
        {
            Assert.Equal(2, PlayerLevel.Instance.Level.Value);
            Assert.Equal(30, PlayerLevel.Instance.XP.Value);
        }
    }

    [Fact]
    public void MissingHardwareIsBoughtWithGemsOnlyWhenTheGemsAreThere()
    {
        using var play = RenovationOfTheBedroom();
        var hammer = HardwareManager.Instance.GetHardwareItem("Hammer");
        // The player has no hammers yet, so the renovate button starts disabled.
        Assert.False(Renovate().Interactable);

        // The level-up left 5 gems, and this buy is refused: no hammers come and no gems go, so
        // the price is more than 5 gems.
        play.Tap("HardwareCell.OnIncrementHardware");
        Assert.Equal(0, HardwareManager.Instance.GetHardwareCount(hammer));
        Assert.Equal(5, PlayerCurrency.Instance.Gems.Value);

        play.Tap("PlayerCurrency.AddGems 5 Premium Store Pile");
        // With 10 gems the buy gives 2 hammers and leaves 0 gems, so here one buy costs 10 gems,
        // and with the hammers the renovate button turns on.
        play.Tap("HardwareCell.OnIncrementHardware");
        Assert.Equal(2, HardwareManager.Instance.GetHardwareCount(hammer));
        Assert.Equal(0, PlayerCurrency.Instance.Gems.Value);
        Assert.True(Renovate().Interactable);
    }

    [Fact]
    public void HardwareIsSpentAllOrNothingAndRemovedNoFurtherThanZero()
    {
        using var play = Home();
        var hammer = HardwareManager.Instance.GetHardwareItem("Hammer");
        HardwareManager.Instance.AddHardware(hammer, 2);
        // Spending 3 of 2 is refused in full and leaves 2, while removing 5 of 2 stops at 0
        // instead of going below it.
        HardwareManager.Instance.SpendHardware(hammer, 3);
        Assert.Equal(2, HardwareManager.Instance.GetHardwareCount(hammer));
        HardwareManager.Instance.RemoveHardware(hammer, 5);
        Assert.Equal(0, HardwareManager.Instance.GetHardwareCount(hammer));
    }

    [Fact]
    public void ARenovationSpendsCoinsAndHardwareAndTheRoomIsRenovatedWhenItsTimeIsUpButTooFewCoinsRefuse()
    {
        using var play = RenovationOfTheBedroom();
        var hammer = HardwareManager.Instance.GetHardwareItem("Hammer");
        HardwareManager.Instance.AddHardware(hammer, 2);

        // With only the 50 coins from the level-up the renovation is refused: the panel stays open
        // and both hammers are kept.
        play.Tap("RenovatePanel.RenovateButtomPressed");
        Assert.True(Play.Find<RenovatePanel>().isActiveAndEnabled);
        Assert.Equal(2, HardwareManager.Instance.GetHardwareCount(hammer));

        play.Tap("PlayerCurrency.AddCoins 50 Soft Store Pile");
        // 50 + 50 makes 100 coins, and the renovation takes all 100 coins and both hammers. It
        // closes the panel, and by the asserts after the wait the room counts as renovated.
        play.Tap("RenovatePanel.RenovateButtomPressed");
        play.Wait(1);
        Assert.Null(Play.Find<RenovatePanel>());
        Assert.Equal(0, PlayerCurrency.Instance.Coins.Value);
        Assert.Equal(0, HardwareManager.Instance.GetHardwareCount(hammer));
        Assert.True(HouseController.Instance.IsRoomRenovated("R02"));
    }

    [Fact]
    public void ASofaBoughtInTheStoreIsPaidForPlacedInTheRoomNotSoldOutAndStillThereAfterARestartToBeSentToStorage()
    {
        string folder;
        using (var play = Home())
        {
            folder = play.Folder;
            play.Tap("PlayerCurrency.AddCoins 100 Soft Store Pile");
            play.BuySofa();
            // The sofa costs the full 100 coins. Counts gives (owned, placed), here one owned and
            // one placed, and no edit mode is left open.
            Assert.Equal(0, PlayerCurrency.Instance.Coins.Value);
            Assert.Equal((1, 1), Counts());
            Assert.Equal(ItemPlacement.EditModes.None, ItemPlacement.Instance.CurrentEditMode);
            // The store sells two sofas: after one its cell is not sold out.
            play.Tap("HUDPanel.ShowStorePanel");
            Assert.True(Object.FindObjectsOfType<StoreFurnitureCell>().Single(c => c.Item == ItemManager.Instance.ShopItems[0]).IsAvailable);
        }
        using (var again = Play.Resume(folder))
        {
            // After the restart R01 holds exactly one piece, the sofa with item id 00001a, and the
            // coins and counts are as the first session left them.
            FurnitureItem sofa = Assert.Single(HouseController.Instance.GetRoom("R01").RoomFurniture.LoadedItems);
            Assert.Equal("00001a", sofa.Data.ItemId);
            Assert.Equal(0, PlayerCurrency.Instance.Coins.Value);
            Assert.Equal((1, 1), Counts());

            Enter("R01");
            Hold(again, sofa);
            again.Tap("FurniturePlacementCanvas.ReturnToInventoryPressed");
            again.Wait(1);
            Assert.Equal(ItemPlacement.EditModes.None, ItemPlacement.Instance.CurrentEditMode);
            // Sending the sofa to storage keeps it owned but no longer placed: (1, 0).
            Assert.Equal((1, 0), Counts());
        }
    }

    [Fact]
    public void TooFewCoinsOfferCoinsAndPlaceNothingAndACancelledPurchaseSpendsNothing()
    {
        using var play = Home();
        Enter("R01");
        play.Tap("HUDPanel.ShowStorePanel");
        // Home adds no coins, so the buy is refused and a MessagePanel opens instead of a
        // placement.
        play.Tap("StorePanel.MainButtonPressed");
        play.Wait(1);
        Assert.True(Play.Find<MessagePanel>().isActiveAndEnabled);
        Assert.Equal(ItemPlacement.EditModes.None, ItemPlacement.Instance.CurrentEditMode);

        play.Tap("MessagePanel.Hide");
        play.Tap("PlayerCurrency.AddCoins 100 Soft Store Pile");
        // With 100 coins the buy starts one placement guide. Cancelling it before the confirm
        // means the confirm places nothing and no coins are spent.
        play.Tap("StorePanel.MainButtonPressed");
        play.Wait(1);
        Assert.Single(ItemPlacement.Instance.PlacementGuides);
        play.Tap("HUDPanel.CancelFurniturePressed");
        play.Tap("HUDPanel.ConfirmFurniturePressed");
        play.Wait(1);
        Assert.Equal(100, PlayerCurrency.Instance.Coins.Value);
        Assert.Empty(HouseController.Instance.GetRoom("R01").RoomFurniture.LoadedItems);
        Assert.Equal((0, 0), Counts());
    }

    [Fact]
    public void APlacedSofaIsTurnedMovedAndKeptWhereItWasLeftThenSentToStorage()
    {
        using var play = Home();
        play.Tap("PlayerCurrency.AddCoins 100 Soft Store Pile");
        play.BuySofa();
        FurnitureItem sofa = HouseController.Instance.GetRoom("R01").RoomFurniture.LoadedItems[0];
        // The target is one unit along x and one along z from where the sofa stands.
        Vector3 at = sofa.transform.position + new Vector3(1f, 0f, 1f);

        Hold(play, sofa);
        play.Tap("FurniturePlacementCanvas.RotatePressed");
        sofa.transform.position = at; // a drag, which the stand-in's input cannot make
        play.Tap("HUDPanel.ConfirmFurniturePressed");
        play.Wait(1);
        Assert.Equal(ItemPlacement.EditModes.None, ItemPlacement.Instance.CurrentEditMode);
        // The room's furniture is saved as JSON text under this MKPlayerPrefs key. The turn shows
        // as a y of 90.0, and x is written with one decimal in the invariant culture so the text
        // matches on any locale.
        Assert.Contains("\"y\":90.0", MKPlayerPrefs.GetString("RoomFurniture_Items_R01", ""));
        Assert.Contains("\"x\":" + at.x.ToString("0.0", CultureInfo.InvariantCulture), MKPlayerPrefs.GetString("RoomFurniture_Items_R01", ""));

        Hold(play, sofa);
        play.Tap("FurniturePlacementCanvas.ReturnToInventoryPressed");
        play.Wait(1);
        Assert.Equal(ItemPlacement.EditModes.None, ItemPlacement.Instance.CurrentEditMode);
        Assert.Empty(HouseController.Instance.GetRoom("R01").RoomFurniture.LoadedItems);
        Assert.Equal((1, 0), Counts());
    }

    [Fact]
    public void ASofaInStorageIsPlacedFromTheInventoryInTheRoomPickedForFree()
    {
        using var play = Home();
        // The 200 coins pay 100 for the sofa and leave 100, which placing it from storage must not
        // touch.
        play.Tap("PlayerCurrency.AddCoins 200 Soft Store Pile");
        play.BuySofa();
        Hold(play, HouseController.Instance.GetRoom("R01").RoomFurniture.LoadedItems[0]);
        play.Tap("FurniturePlacementCanvas.ReturnToInventoryPressed");
        play.Wait(1);
        MasterCamera.Instance.ReturnToPan(); // a pinch out of the room

        play.Tap("HUDPanel.ShowInventoryPanel");
        play.Tap("InventoryPanel.MainButtonPressed");
        // R01 is picked in the popup, and the popup's confirm and then the HUD confirm put the
        // stored sofa back there.
        play.PickRoom("R01");
        play.Tap("FurniturePurchasePopup.OnConfirmPurchase");
        play.Tap("HUDPanel.ConfirmFurniturePressed");
        play.Wait(1);
        Assert.Single(HouseController.Instance.GetRoom("R01").RoomFurniture.LoadedItems);
        Assert.Equal((1, 1), Counts());
        Assert.Equal(100, PlayerCurrency.Instance.Coins.Value);
    }

    [Fact]
    public void APlacedSofaSwapsToTheRoomPicked()
    {
        using var play = RenovationOfTheBedroom();
        HardwareManager.Instance.AddHardware(HardwareManager.Instance.GetHardwareItem("Hammer"), 2);
        // The level-up gives 50 coins, and 250 more make 300. The renovation takes 100 and the
        // sofa 100, which leaves the 100 that the swap must not touch.
        play.Tap("PlayerCurrency.AddCoins 250 Soft Store Pile");
        play.Tap("RenovatePanel.RenovateButtomPressed");
        play.Wait(1);
        play.BuySofa();
        Hold(play, HouseController.Instance.GetRoom("R01").RoomFurniture.LoadedItems[0]);
        // The placed sofa moves to R02, which is open after its renovation, so R01 ends empty
        // while the counts stay (1, 1).
        play.Tap("FurniturePlacementCanvas.SwapRoomPressed");
        play.PickRoom("R02");
        play.Tap("FurniturePurchasePopup.OnConfirmPurchase");
        play.Tap("HUDPanel.ConfirmFurniturePressed");
        play.Wait(1);
        Assert.Empty(HouseController.Instance.GetRoom("R01").RoomFurniture.LoadedItems);
        Assert.Single(HouseController.Instance.GetRoom("R02").RoomFurniture.LoadedItems);
        Assert.Equal((1, 1), Counts());
        Assert.Equal(100, PlayerCurrency.Instance.Coins.Value);
    }

    [Fact]
    public void APieceStandingOnAnotherLocksBuyAndDoneUntilItIsMovedClear()
    {
        using var play = Home();
        // The 250 coins pay 100 for the sofa and leave 150 for the second item, 00002a.
        play.Tap("PlayerCurrency.AddCoins 250 Soft Store Pile");
        play.BuySofa();
        play.Tap("HUDPanel.ShowStorePanel");
        Object.FindObjectsOfType<StoreFurnitureCell>().First(cell => cell.Item.ItemId == "00002a").OnCellSelected();
        play.Tap("StorePanel.MainButtonPressed");
        play.Wait(1);
        // Started right after the sofa, the new piece is blocked, so both the buy button and the
        // done button are disabled.
        var hud = PanelManager.Instance.GetPanel<HUDPanel>();
        Assert.False(hud.FurniturePurchasePopup.BuyButton.Interactable);
        Assert.False(hud.FurnitureConfirmButtonButton.Interactable);

        ItemPlacement.Instance.CurrentlySelectedFurniture.Item.transform.position += new Vector3(2f, 0f, 0f); // a drag
        play.Wait(1);
        // Moving the piece two units along x frees it, and after the wait both buttons are enabled
        // again.
        Assert.True(hud.FurniturePurchasePopup.BuyButton.Interactable);
        Assert.True(hud.FurnitureConfirmButtonButton.Interactable);
    }

    // Home with the panels that greet the player closed, as the player closes them.
    static Play Home()
    {
        var play = Play.Home();
        play.HideOpenPanels();
        return play;
    }

    // Level 2 unlocks the bedroom (its rewards: 50 coins, 5 gems); a tap on the room opens its renovation.
    static Play RenovationOfTheBedroom()
    {
        var play = Home();
        // LevelUp(100) gives exactly the 100 XP that level 2 takes, as the XP test shows, so R02
        // unlocks and the rewards are granted.
        play.LevelUp(100);
        // The room's LockedRoomTapped is called directly, and it opens the RenovatePanel that each
        // caller then works with.
        HouseController.Instance.GetRoom("R02").LockedRoomTapped();
        play.Wait(1);
        Assert.True(Play.Find<RenovatePanel>().isActiveAndEnabled);
        return play;
    }

    // A tap on a room, which the stand-in's physics cannot hit, enters it.
    static void Enter(string room) => MasterCamera.Instance.EnterRoomCam(HouseController.Instance.GetRoom(room));

    // A long press on a piece: its touch starts the hold, and the hold completes.
    static void Hold(Play play, FurnitureItem item)
    {
        ItemPlacement.Instance.EditTouchStarted(item);
        play.Tap("ItemPlacement.EditTouchComplete");
        play.Wait(1);
    }


    /// <summary>
    /// Gives (owned, placed) for ShopItems[0], the store item whose cell the sofa test checks.
    /// </summary>
    static (int, int) Counts() => (ItemManager.Instance.GetItemOwnedCount(ItemManager.Instance.ShopItems[0]), ItemManager.Instance.GetItemPlacedCount(ItemManager.Instance.ShopItems[0]));

    /// <summary>
    /// RenovatePanel keeps its button in the private field renovateButton, so the field is read by
    /// reflection from the panel that Play.Find returns.
    /// </summary>
    static KittyButton Renovate() => (KittyButton)typeof(RenovatePanel).GetField("renovateButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Play.Find<RenovatePanel>());
}
