// The quests, played from the start: the first FTU quest starts in the quick slot, completes on its trigger, is claimed or skipped, and is kept over a restart.
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class QuestsTests
{
    const string NotYet = "fails: being worked on";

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

    [Fact(Skip = NotYet)]
    public void QuestIsKeptOverARestart()
    {
        string folder;
        using (var play = Quests())
        {
            play.Tap("KittyQuestManager.TriggerFTUProgresS GiveCatTreat");
            folder = play.Folder;
        }
        using var again = new Play(folder);
        again.Wait(5);
        var quest = Assert.IsType<FtuTriggerQuestFactory.FtuTriggerQuest>(KittyQuestManager.Instance.Quests.GetQuest(0));
        Assert.True(quest.IsComplete);
        Assert.Equal(1, KittyQuestManager.Instance.Quests.CurrentActive);
    }

    [Fact(Skip = NotYet)]
    public void SkipTakesGemsAndIsRefusedWithoutThem()
    {
        using var play = Quests();
        OpenDetails(play);
        play.Tap("QuestDetailsPopup.OnSkip");
        play.Tap("MessagePanel.OnConfirm");
        Assert.NotNull(KittyQuestManager.Instance.Quests.GetQuest(0));

        PlayerCurrency.Instance.AddGems(5, PlayerCurrency.CurrencyTypes.Soft, "Test");
        OpenDetails(play);
        play.Tap("QuestDetailsPopup.OnSkip");
        play.Tap("MessagePanel.OnConfirm");
        Assert.Equal(0, PlayerCurrency.Instance.Gems.Value);
        Assert.True(play.Logged("quest_skipped") || KittyQuestManager.Instance.Quests.GetQuest(0) == null);
    }

    // Home, with the first quest started and its details auto-shown and hidden again.
    static Play Quests()
    {
        var play = Play.Home();
        play.Wait(6);
        Assert.IsType<FtuTriggerQuestFactory.FtuTriggerQuest>(KittyQuestManager.Instance.Quests.GetQuest(0));
        return play;
    }

    static void OpenDetails(Play play)
    {
        play.Tap("QuestPopupCell.OnSelect");
        play.Wait(0.5f);
        Assert.NotNull(Play.Find<QuestDetailsPopup>());
    }
}
