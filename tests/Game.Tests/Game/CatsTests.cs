// The cats from the start: the collection loaded, repaired, spawned and saved; adoption; treats and hats.
using System.Linq;
using TorvaRa;
using Xunit;

namespace Game.Tests.Game;

[Collection("net")]
public class CatsTests
{
    const string Collection = "PlayerKitties_Collection", Count = "PlayerKitties_CollectionCount";

    static KittyController InRoom(string room, string catId) => HouseController.Instance.GetRoom(room).RoomKitties.KittiesInRoom.SingleOrDefault(k => k.Attributes.catId == catId);

    static CustomKittyAttributes[] Saved() => JsonHelper.FromJson<CustomKittyAttributes>(MKPlayerPrefs.GetString(Collection));

    [Fact]
    public void AFirstRunGetsJudeSpawnedInHisRoomAndSavesTheCollectionThatTheNextRunLoads()
    {
        string folder;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            Assert.NotNull(InRoom("R01", "S0000"));
            Assert.Contains(Saved(), k => k.catId == "S0000");
            Assert.Equal(Saved().Length, MKPlayerPrefs.GetInt(Count));
        }
        using (var again = new Play(folder))
        {
            again.Wait(2);
            again.Tap("SplashScreenLoader.PlayButtonPressed");
            again.Wait(3);
            Assert.NotNull(InRoom("R01", "S0000"));
            Assert.Equal(1, PlayerKitties.Instance.CatCollection.Count(k => k.catId == "S0000"));
        }
    }

    [Fact]
    public void ALoadedCollectionIsRepairedBeforeItsCatsSpawn()
    {
        string folder;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            var boots = new CustomKittyAttributes(KittyManager.Instance.GetKittyItem("S1000").Attributes) { rarity = KittyController.Rarity.Rare, level = 0, exploring = true };
            var cats = Saved().Append(boots).Append(new CustomKittyAttributes(boots)).ToArray();
            MKPlayerPrefs.SetString(Collection, JsonHelper.ToJson(cats));
            MKPlayerPrefs.SetInt(Count, cats.Length);
            MKPlayerPrefs.Save(true);
        }
        using (var again = new Play(folder))
        {
            again.Wait(2);
            again.Tap("SplashScreenLoader.PlayButtonPressed");
            again.Wait(3);
            var boots = PlayerKitties.Instance.CatCollection.Single(k => k.catId == "S1000");
            Assert.Equal(KittyController.Rarity.Hero, boots.rarity);
            Assert.Equal(1, boots.level);
            Assert.False(boots.exploring);
            Assert.NotNull(InRoom("R02", "S1000"));
        }
    }

    [Fact]
    public void SaveCatsRefusesFewerCatsThanStoredUnlessToldToIgnoreIt()
    {
        using var play = Play.Home();
        int stored = Saved().Length;
        PlayerKitties.Instance.CatCollection.RemoveAt(0);
        PlayerKitties.Instance.SaveCats();
        Assert.Equal(stored, Saved().Length);
        PlayerKitties.Instance.SaveCats(true);
        Assert.Equal(stored - 1, Saved().Length);
        Assert.Equal(stored - 1, MKPlayerPrefs.GetInt(Count));
    }

    [Fact]
    public void AdoptingTheStarterCatPlacesItInTheLivingRoomAndClosingTheWelcomeKeepsItInTheCollection()
    {
        using var play = Play.Home();
        var panels = Singleton<PanelManager>.Instance;
        KittyItem boots = PlayerDataManager.Instance.ChooseCats.FirstAdoptedKitty;
        panels.GetPanel<ChooseCatPanel>().ConfigureWithCat(boots, () => panels.GetPanel<AdoptedKittyPanel>().ShowWithKitty(boots));
        play.Tap("ChooseCatCell.OnAdopt");
        Assert.False(panels.GetPanel<ChooseCatPanel>().gameObject.activeSelf);
        Assert.Contains(JsonHelper.FromJson<CustomKittyAttributes>(MKPlayerPrefs.GetString("PlayerKitties_Adopted")), k => k.catId == "S1000" && k.owned && k.placed);
        Assert.NotNull(InRoom("R01", "S1000"));
        play.Tap("AdoptedKittyPanel.OnClose");
        Assert.Contains(Saved(), k => k.catId == "S1000");
        Assert.False(panels.GetPanel<AdoptedKittyPanel>().gameObject.activeSelf);
    }

    [Fact]
    public void ATreatPackIsBoughtForItsCoinsAndWithoutThemTheCoinShopOpens()
    {
        using var play = Play.Home();
        int cookies = PlayerTreats.Instance.GetTreat("Cookie").amount;
        Singleton<PanelManager>.Instance.GetPanel<ShopTreatsPanel>().Show();
        play.Tap("ShopTreatCell.OnBuy");
        Assert.Equal(cookies, PlayerTreats.Instance.GetTreat("Cookie").amount);
        Assert.True(Singleton<PanelManager>.Instance.GetPanel<ShopCurrencyPanel>().gameObject.activeSelf);
        PlayerCurrency.Instance.AddCoins(100, PlayerCurrency.CurrencyTypes.Soft, "Test");
        int coins = PlayerCurrency.Instance.Coins.Value;
        Singleton<PanelManager>.Instance.GetPanel<ShopTreatsPanel>().Show();
        play.Tap("ShopTreatCell.OnBuy");
        Assert.Equal(coins - 20, PlayerCurrency.Instance.Coins.Value);
        Assert.Equal(cookies + 1, PlayerTreats.Instance.GetTreat("Cookie").amount);
        Assert.Contains("\"amount\":" + (cookies + 1), MKPlayerPrefs.GetString("PlayerTreats_Collection"));
    }

    [Fact]
    public void AHatGivenToTheCatInViewIsWornAndUsedUpButASecondHatIsRefused()
    {
        using var play = Play.Home();
        ShopHatItem hat = HatManager.Instance.GetHatWithId("HAT0001");
        HatManager.Instance.IncreaseHatOwned(hat);
        HatManager.Instance.IncreaseHatOwned(hat);
        KittyController jude = InRoom("R01", "S0000");
        MasterCamera.Instance.EnterKittyCam(jude, false);
        PlayerKitties.Instance.SelectedKitty = jude.Attributes;
        HouseController.Instance.SetRenovatedRoom("R01");
        Assert.Equal(CameraNode.CameraNodeTypes.Kitty, MasterCamera.Instance.CurrentCamType);
        HatManager.Instance.GiveHat(hat);
        play.Wait(1);
        Assert.Equal("HAT0001", PlayerKitties.Instance.GetKitty("S0000").hatId);
        Assert.Equal(1, HatManager.Instance.GetHatOwnedCount(hat));
        HatManager.Instance.GiveHat(hat);
        Assert.Equal(1, HatManager.Instance.GetHatOwnedCount(hat));
    }
}
