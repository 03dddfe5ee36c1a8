// Home: the game loop runs from loading through the rewards and offers to visiting, and the house loads its cats and furniture.
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class HomeTests
{
    [Fact]
    public void TheLoopRunsFromLoadingToVisitingWithTheHouseLoaded()
    {
        string folder;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            play.Wait(5);
            Assert.True(Play.Find<SpecialCatPanel>().isActiveAndEnabled);
            play.Tap("SpecialCatPanel.Hide");
            play.Wait(5);
            Assert.True(HouseController.Instance.StateMachine.IsState(typeof(VisitingState)));

            // What the placement saves once the player has placed a sofa in the living room.
            RoomManager living = HouseController.Instance.GetRoom("R01");
            var sofa = (ShopFurnitureItem)ItemManager.Instance.ShopItems[0];
            living.RoomFurniture.AddItemToRoom(RoomFurnitureLoader.Instance.CreateFurnitureItem(sofa, living.transform, living.GetBounds().center));
            living.RoomFurniture.SaveItemsForRoom();
        }

        using (var again = Play.Resume(folder, 10))
        {
            var house = HouseController.Instance;
            Assert.True(house.StateMachine.IsState(typeof(VisitingState)));
            RoomManager living = house.GetRoom("R01");
            Assert.Equal("00001a", Assert.Single(living.RoomFurniture.LoadedItems).Data.ItemId);
            Assert.Contains(living.RoomKitties.KittiesInRoom, cat => cat.Attributes.GeneratedOrUserDefinedName == "Jude");

            // The idle loop, which nothing in the game enters yet, runs through to the lucky spin.
            house.StateMachine.ChangeState(new IdleState());
            again.Wait(2);
            Assert.True(house.StateMachine.IsState(typeof(LuckySpinState)));
            Assert.DoesNotContain(again.Log, line => line.StartsWith("Exception"));
        }
    }
}
