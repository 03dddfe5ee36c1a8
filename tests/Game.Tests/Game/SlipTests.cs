// Slips in the first commit's lines, each on a player's path from the start: the cats' save after a repaired load, a dialogue shown twice, the candy store's Buy button.
using System;
using System.Linq;
using Game.Tests.Networking;
using Newtonsoft.Json.Linq;
using TorvaRa;
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class SlipTests
{
    const string Collection = "PlayerKitties_Collection";

    static CustomKittyAttributes[] Saved() => JsonHelper.FromJson<CustomKittyAttributes>(MKPlayerPrefs.GetString(Collection));

    [Fact]
    public void ACollectionSavedWithACatTwiceIsRepairedAndTheCatsSaveAgain()
    {
        string folder;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            // The saved collection with Sir Herbert twice, and its count as SaveCats writes it.
            var cats = Saved().Append(Saved().Single(k => k.catId == "R0004")).ToArray();
            MKPlayerPrefs.SetString(Collection, JsonHelper.ToJson(cats));
            MKPlayerPrefs.SetInt("PlayerKitties_CollectionCount", cats.Length);
            MKPlayerPrefs.Save(true);
        }
        using var again = Play.Resume(folder);
        again.HideOpenPanels();
        again.Renovate();
        var kitty = HouseController.Instance.FindCatInRooms("R0004").GetComponent<KittyController>();
        MasterCamera.Instance.EnterKittyCam(kitty);
        kitty.ShowCatMenu();
        again.Wait(0.1f);
        again.Tap("CatMenu.OnSwapSelected");
        again.Tap("CharacterMessagePanel.OnConfirm");
        again.Wait(1);
        Assert.False(Assert.Single(Saved(), k => k.catId == "R0004").placed);
    }

    [Fact]
    public void ASecondRefusedPurchaseShowsItsLineAgain()
    {
        using var play = Play.Home();
        play.HideOpenPanels();
        play.Tap("HUDPanel.ShowShopPanelCurrency 0");
        play.Tap("ShopCurrencyPanel.GivePileOfCoins");
        play.Wait(1);
        Assert.Equal("IAP/Common/Term/UnknownError", Play.Line());
        play.Tap("DialoguePanel.CloseDialogue");
        play.Wait(1);
        Assert.False(Play.Find<DialoguePanel>());
        play.Tap("ShopCurrencyPanel.GivePileOfCoins");
        play.Wait(1);
        Assert.True(Play.Find<DialoguePanel>());
        Assert.Equal("IAP/Common/Term/UnknownError", Play.Line());
    }

    [Fact]
    public void TheCandyStoresBuyFollowsTheSelectedItemsPrice()
    {
        var saved = (JObject)Net.Server.ConfigFile.DeepClone();
        try
        {
            Net.Server.ConfigFile["version"] = 2;
            Net.Server.ConfigFile["config"]["Halloween_EventStartDate"] = DateTime.UtcNow.AddDays(-1).ToString("o");
            Net.Server.ConfigFile["config"]["Halloween_EventEndDate"] = DateTime.UtcNow.AddDays(1).ToString("o");
            using var play = Play.Home();
            play.HideOpenPanels();
            CandyManager.Instance.CandyAmount.Value = 60;
            // The store opens on the sofa (100 candy); the lamp is 50.
            play.Tap("HUDPanel.ShowCandyStorePanel");
            play.Wait(1);
            var panel = PanelManager.Instance.GetPanel<CandyStorePanel>();
            Assert.False(panel.MainButton.Interactable);
            var lamp = SpecialEventManager.Instance.GetCurrentEvent().GetRewardsOfType(PlayerReward.Reward.Furniture).OfType<SpecialEventReward>().Single(r => r.CandyAmount == 50).RewardItem;
            panel.GetComponentsInChildren<CandyStoreItemCell>().Single(c => c.Item == lamp).OnCellSelected();
            Assert.True(panel.MainButton.Interactable);
        }
        finally
        {
            Net.Server.ConfigFile = saved;
        }
    }
}
