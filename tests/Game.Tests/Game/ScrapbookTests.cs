// The scrapbook, from the start: the welcome story chain's scrap is earned and shown with the collectables.
using System.Linq;
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class ScrapbookTests
{
    [Fact]
    public void TheStoryChainsScrapIsEarnedAndShownInTheScrapbook()
    {
        using var play = Play.Home();
        play.Wait(6);
        // This tap starts the first-time progress step for giving a cat treat, which opens the
        // welcome quest chain.
        play.Tap("KittyQuestManager.TriggerFTUProgresS GiveCatTreat");
        OpenDetails(play, 0);
        play.Tap("QuestDetailsPopup.OnActionButton");
        play.Wait(6);
        // Finishing the first quest alone must not unlock the Welcome scrap.
        Assert.False(ScrapbookController.Instance.GetCollectableWithID("Welcome").Unlocked);

        OpenDetails(play, 1);
        play.Tap("QuestDetailsPopup.OnActionButton");
        play.Wait(1);
        play.Tap("CharacterMessagePanel.OnConfirm");
        play.Wait(1);
        OpenDetails(play, 1);
        play.Tap("QuestDetailsPopup.OnActionButton");
        play.Wait(5);
        // The lamp is owned directly so the next stage's need is already met when its action is
        // pressed.
        ItemManager.Instance.SetItemOwned(ItemManager.Instance.ShopItems.First(x => x.ItemId == "00002a"));   // the lamp that the next stage asks for
        Assert.False(ScrapbookController.Instance.GetCollectableWithID("Welcome").Unlocked);
        OpenDetails(play, 1);
        play.Tap("QuestDetailsPopup.OnTitlePressed");
        play.Wait(1);
        play.Tap("StoryOverviewPanel.OnActionButtonPressed");
        play.Wait(3);
        // Only Welcome is in the scrapbook inventory once the chain's last stage is done from the
        // story overview.
        Assert.Equal(new[] { "Welcome" }, ScrapbookInventory.Instance.GetItems());
        Assert.True(ScrapbookController.Instance.GetCollectableWithID("Welcome").Unlocked);

        play.Tap("HUDPanel.ShowCatCollectionPanel");
        play.Tap("MyStuffPanel.OnScrapbookSelected");
        var shown = Play.Find<CollectablePanel>();
        Assert.NotNull(shown);
        var scrap = ScrapbookController.Instance.GetCollectableWithID("Welcome");
        var collectable = typeof(CollectableCell).GetField("collectable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        // Each cell's private collectable is compared by reference with the controller's own
        // Welcome entry.
        Assert.Contains(shown.GetComponentsInChildren<CollectableCell>(), c => collectable.GetValue(c) == scrap);
    }

    static void OpenDetails(Play play, long slot)
    {
        // The slot is the quest cell's index in the quest popup. Half a second lets its details
        // popup open.
        Play.Find<QuestPopupPanel>().GetQuestCell(slot).OnSelect();
        play.Wait(0.5f);
    }
}
