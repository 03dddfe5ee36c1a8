// Home: the house loads, and the game loop runs from loading through the rewards and offers to visiting.
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class HomeTests
{
    [Fact]
    public void TheLoopRunsFromLoadingToVisitingWithTheHouseLoaded()
    {
        using var play = Play.Home();
        play.Wait(5);
        play.Tap("SpecialCatPanel.Hide");
        play.Wait(5);
        System.Console.WriteLine(HouseController.Instance.StateMachine.GetCurrentState());
        Assert.True(HouseController.Instance.StateMachine.IsState(typeof(VisitingState)));
    }
}
