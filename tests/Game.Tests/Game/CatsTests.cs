// The cats from the start: the collection loaded, repaired, spawned and saved; adoption; treats and hats.
using System.Linq;
using TorvaRa;
using Xunit;

namespace Game.Tests.Game;

/// <summary>
/// xUnit runs the tests of one named collection one after another, never in parallel. These tests
/// read and write process-wide singletons such as HouseController.Instance, PlayerKitties.Instance
/// and MKPlayerPrefs, so two of them running at once would see each other's state.
/// </summary>
[Collection("net")]
public class CatsTests
{
    /// <summary>
    /// The MKPlayerPrefs keys for the saved cat collection (a JSON array) and its count. Tests that
    /// rewrite the collection by hand set both keys, so the count always matches the array length.
    /// </summary>
    const string Collection = "PlayerKitties_Collection", Count = "PlayerKitties_CollectionCount";

    /// <summary>
    /// Finds the live controller of one cat in one room, or null if it is not there.
    /// SingleOrDefault throws when the same catId is in the room twice, so a duplicate spawn fails
    /// the test instead of passing unnoticed.
    /// </summary>
    static KittyController InRoom(string room, string catId) => HouseController.Instance.GetRoom(room).RoomKitties.KittiesInRoom.SingleOrDefault(k => k.Attributes.catId == catId);

    /// <summary>
    /// Reads the collection as last written to MKPlayerPrefs, not the in-memory PlayerKitties list.
    /// Asserts on it therefore check what a later run would load, not only what the current run
    /// holds.
    /// </summary>
    static CustomKittyAttributes[] Saved() => JsonHelper.FromJson<CustomKittyAttributes>(MKPlayerPrefs.GetString(Collection));

    [Fact]
    public void AFirstRunGetsJudeSpawnedInHisRoomAndSavesTheCollectionThatTheNextRunLoads()
    {
        // Declared outside the first using block so that the second run can resume from the same
        // save folder after the first run has been disposed.
        string folder;
        using (var play = Play.Home())
        {
            folder = play.Folder;
            // On a first run the starter cat S0000 is expected to be spawned in R01 and to be
            // written to the saved collection straight away.
            Assert.NotNull(InRoom("R01", "S0000"));
            Assert.Contains(Saved(), k => k.catId == "S0000");
            // The saved count has to equal the saved array's length; the first run writes both
            // values together.
            Assert.Equal(Saved().Length, MKPlayerPrefs.GetInt(Count));
        }
        using (var again = Play.Resume(folder))
        {
            Assert.NotNull(InRoom("R01", "S0000"));
            // Resuming has to load the saved cat without adding a second copy, so exactly one
            // S0000 is expected in memory.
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
            // Built from the catalogue attributes of S1000, then given three deliberately wrong
            // values (Rare rarity, level 0, exploring) for the loader to correct.
            var boots = new CustomKittyAttributes(KittyManager.Instance.GetKittyItem("S1000").Attributes) { rarity = KittyController.Rarity.Rare, level = 0, exploring = true };
            // A second copy made with the copy constructor is appended as well, so the same load
            // also has to drop a duplicate entry.
            var cats = Saved().Append(boots).Append(new CustomKittyAttributes(boots)).ToArray();
            MKPlayerPrefs.SetString(Collection, JsonHelper.ToJson(cats));
            // The count is written for the padded array, matching its length in the same way
            // SaveCats writes it.
            MKPlayerPrefs.SetInt(Count, cats.Length);
            // Saved inside the first run so that Play.Resume reads the altered collection from the
            // folder.
            MKPlayerPrefs.Save(true);
        }
        using (var again = Play.Resume(folder))
        {
            // Single throws if both copies of S1000 survived, so this line also checks that the
            // duplicate was removed.
            var boots = PlayerKitties.Instance.CatCollection.Single(k => k.catId == "S1000");
            // After loading, the cat is expected as a Hero at level 1, no longer exploring, and
            // spawned in R02.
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
        // Removes a cat from memory only; the saved array still holds the old length.
        PlayerKitties.Instance.CatCollection.RemoveAt(0);
        // With no argument SaveCats leaves the stored collection unchanged, because the new list
        // is shorter than the stored one.
        PlayerKitties.Instance.SaveCats();
        Assert.Equal(stored, Saved().Length);
        // Passing true forces the shorter list through, and the count key is updated along with
        // it.
        PlayerKitties.Instance.SaveCats(true);
        Assert.Equal(stored - 1, Saved().Length);
        Assert.Equal(stored - 1, MKPlayerPrefs.GetInt(Count));
    }

    [Fact]
    public void AdoptingTheStarterCatPlacesItInTheLivingRoomAndClosingTheWelcomeKeepsItInTheCollection()
    {
        using var play = Play.Home();
        var panels = Singleton<PanelManager>.Instance;
        // The cat offered on the first adoption, which the next assertions expect to be S1000.
        KittyItem boots = PlayerDataManager.Instance.ChooseCats.FirstAdoptedKitty;
        // The callback is supplied by the test: once the adoption completes it opens
        // AdoptedKittyPanel for the same cat, just as the game's flow would.
        panels.GetPanel<ChooseCatPanel>().ConfigureWithCat(boots, () => panels.GetPanel<AdoptedKittyPanel>().ShowWithKitty(boots));
        // Tap takes "Class.Method" and calls that handler on the active instance, standing in for
        // a button press.
        play.Tap("ChooseCatCell.OnAdopt");
        Assert.False(panels.GetPanel<ChooseCatPanel>().gameObject.activeSelf);
        // Adoption writes to its own key, PlayerKitties_Adopted, with the cat marked owned and
        // placed, before the welcome panel is closed.
        Assert.Contains(JsonHelper.FromJson<CustomKittyAttributes>(MKPlayerPrefs.GetString("PlayerKitties_Adopted")), k => k.catId == "S1000" && k.owned && k.placed);
        Assert.NotNull(InRoom("R01", "S1000"));
        // Once the welcome panel is closed, the adopted cat must also appear in the main saved
        // collection.
        play.Tap("AdoptedKittyPanel.OnClose");
        Assert.Contains(Saved(), k => k.catId == "S1000");
        Assert.False(panels.GetPanel<AdoptedKittyPanel>().gameObject.activeSelf);
    }

    // A choice of cats, shown as a scene's button would: the second one adopted goes to the living room.
    [Fact]
    public void AdoptingTheSecondOfAChoiceOfCatsPlacesThatCatInTheLivingRoom()
    {
        using var play = Play.Home();
        var panel = Singleton<PanelManager>.Instance.GetPanel<ChooseCatPanel>();
        // Fills the panel with the full choice of cats, one ChooseCatCell per cat.
        panel.ConfigureWithCats(PlayerDataManager.Instance.ChooseCats.Kitties);
        // Index 1 is the second cell. OnAdopt is called directly rather than through Tap, because
        // Tap would pick a single instance.
        panel.GetComponentsInChildren<ChooseCatCell>()[1].OnAdopt();
        // One second of frames lets the panel close and the cat spawn before the assertions run.
        play.Wait(1);
        Assert.False(panel.gameObject.activeSelf);
        Assert.NotNull(InRoom("R01", "S2000"));
    }

    [Fact]
    public void ATreatPackIsBoughtForItsCoinsAndWithoutThemTheCoinShopOpens()
    {
        using var play = Play.Home();
        // Records the starting number of cookies; each later assertion is measured from this
        // value.
        int cookies = PlayerTreats.Instance.GetTreat("Cookie").amount;
        Singleton<PanelManager>.Instance.GetPanel<ShopTreatsPanel>().Show();
        // With no coins the purchase fails: the amount is unchanged and the coin shop opens
        // instead.
        play.Tap("ShopTreatCell.OnBuy");
        Assert.Equal(cookies, PlayerTreats.Instance.GetTreat("Cookie").amount);
        Assert.True(Singleton<PanelManager>.Instance.GetPanel<ShopCurrencyPanel>().gameObject.activeSelf);
        // Adds 100 soft coins, which is enough for the 20-coin single pack bought next.
        PlayerCurrency.Instance.AddCoins(100, PlayerCurrency.CurrencyTypes.Soft, "Test");
        int coins = PlayerCurrency.Instance.Coins.Value;
        Singleton<PanelManager>.Instance.GetPanel<ShopTreatsPanel>().Show();
        play.Tap("ShopTreatCell.OnBuy");
        // The second attempt at the same cell succeeds, costing 20 coins and giving one cookie.
        Assert.Equal(coins - 20, PlayerCurrency.Instance.Coins.Value);
        Assert.Equal(cookies + 1, PlayerTreats.Instance.GetTreat("Cookie").amount);
        // The saved treat collection has to contain the new amount, which shows the purchase was
        // persisted and not only held in memory.
        Assert.Contains("\"amount\":" + (cookies + 1), MKPlayerPrefs.GetString("PlayerTreats_Collection"));

        // The store's treats tab: the arrow picks the next pack size, bought for its price.
        var treats = PlayerDataManager.Instance.Treats;
        play.Tap("HUDPanel.ShowStorePanel");
        // Category 2 is the store's treats tab.
        play.Tap("StorePanel.CategoryButtonPressed 2");
        // The right arrow moves the cell from the first pack size to PackAmounts[1].
        play.Tap("StoreTreatsCell.OnRightArrowClick");
        // Tap also accepts "Class.Method args", here adding 1000 soft coins so the larger pack is
        // affordable.
        play.Tap("PlayerCurrency.AddCoins 1000 Soft Store Pile");
        coins = PlayerCurrency.Instance.Coins.Value;
        play.Tap("StoreTreatsCell.OnBuy");
        // The total is the first single cookie plus the second pack size, traced as cookies + 1 +
        // PackAmounts[1].
        Assert.Equal(cookies + 1 + treats.PackAmounts[1], PlayerTreats.Instance.GetTreat("Cookie").amount);
        // The expected cost comes from GetTreatCostWithPack instead of a fixed number, so the
        // assertion keeps holding if the prices in the data change.
        Assert.Equal(coins - treats.GetTreatCostWithPack(TreatsManager.Instance.GetTreatWithName("Cookie"), treats.PackAmounts[1]), PlayerCurrency.Instance.Coins.Value);
    }

    [Fact]
    public void AHatGivenToTheCatInViewIsWornAndUsedUpASecondIsRefusedInTheRoomItGoesToACatWithout()
    {
        using var play = Play.Home();
        ShopHatItem hat = HatManager.Instance.GetHatWithId("HAT0001");
        // Two copies of the hat are owned, so one can be worn and one is left over for the second
        // part of the test.
        HatManager.Instance.IncreaseHatOwned(hat);
        HatManager.Instance.IncreaseHatOwned(hat);
        KittyController jude = InRoom("R01", "S0000");
        MasterCamera.Instance.EnterKittyCam(jude, false);
        // Marks R01 as renovated, which the room camera part of this test relies on.
        HouseController.Instance.SetRenovatedRoom("R01");
        // The hat cell acts on the cat in view only when the camera is in kitty mode, so the mode
        // is checked first.
        Assert.Equal(CameraNode.CameraNodeTypes.Kitty, MasterCamera.Instance.CurrentCamType);
        HatCell(play);
        play.Wait(1);
        // In kitty mode the hat goes straight to the cat in view, and the owned count drops from 2
        // to 1.
        Assert.Equal("HAT0001", PlayerKitties.Instance.GetKitty("S0000").hatId);
        Assert.Equal(1, HatManager.Instance.GetHatOwnedCount(hat));
        // Jude already wears a hat, so GiveHat is refused and the owned count stays at 1.
        HatManager.Instance.GiveHat(hat);
        Assert.Equal(1, HatManager.Instance.GetHatOwnedCount(hat));

        // In the room, the hat's cell offers it to the cats without one: Sir Herbert takes it.
        MasterCamera.Instance.EnterRoomCam(HouseController.Instance.GetRoom("R01"), false);
        // Half a second lets the room camera settle before the hat cell is tapped again.
        play.Wait(0.5f);
        HatCell(play);
        // In room mode the cell opens a HatMenu over a cat without a hat; tapping it gives the hat
        // to that cat, R0004, which leaves none owned.
        play.Tap("HatMenu.OnHat");
        play.Wait(1);
        Assert.Equal("HAT0001", PlayerKitties.Instance.GetKitty("R0004").hatId);
        Assert.Equal(0, HatManager.Instance.GetHatOwnedCount(hat));
    }

    // The inventory's hats tab: a tap on the hat's cell.
    static void HatCell(Play play)
    {
        // Opens the inventory, selects its hats tab (category 1), then selects the hat's cell;
        // each tap reaches the panel the previous one opened.
        play.Tap("HUDPanel.ShowInventoryPanel");
        play.Tap("InventoryPanel.CategoryButtonPressed 1");
        play.Tap("InventoryHatCell.OnCellSelected");
    }

    [Fact]
    public void AVisitorHurriedWithGemsIsTakenHomeForCoinsAndSaved()
    {
        using var play = Visitor();
        // Visitor() leaves exactly one visiting cat, and Single asserts that.
        CustomKittyAttributes visitor = HouseController.Instance.GetVisitingCats().Single();
        // 70 gems are left after the hurried visit; the WatchAdPanel test shows that a hurry takes
        // 30 gems from 100.
        Assert.Equal(70, PlayerCurrency.Instance.Gems.Value);
        play.Tap("PlayerCurrency.AddCoins 100 Soft Store Pile");
        play.Profile(visitor);
        play.Tap("ProfilePanel.OnAddToHome");
        play.PickRoom("R01");
        // The game starts with no coins, so 100 added minus 10 for taking the visitor home leaves
        // 90.
        Assert.Equal(90, PlayerCurrency.Instance.Coins.Value);
        // The saved entry changes from visitor to an owned and placed cat in one step.
        Assert.Contains(Saved(), k => k.catId == visitor.catId && k.owned && k.placed && !k.isVisiting);
        Assert.NotNull(InRoom("R01", visitor.catId));
    }

    // Nothing in the first commit opens WatchAdPanel: the test shows it as a scene's button would.
    [Fact]
    public void TheWatchAdPanelBringsAVisitorForAServedAdOrThirtyGemsAndNothingWithoutThem()
    {
        using var play = LivingRoom();
        // Opens the panel the way a scene button would, by calling PanelManager.ShowPanel with the
        // panel's name and false.
        play.Tap("PanelManager.ShowPanel WatchAdPanel false");
        // With no gems the hurry logs "Not enough gems", and with no ad ready the watch button
        // logs "Ad failed". Neither action closes the panel or opens a visit.
        play.Tap("WatchAdPanel.OnHurry");
        play.Tap("WatchAdPanel.OnWatch");
        play.Wait(1);
        Assert.True(play.Logged("Not enough gems"));
        Assert.True(play.Logged("Ad failed"));
        // Find returns a Unity Object, and Assert.True relies on its implicit bool conversion,
        // which is true only for an object that is still alive.
        Assert.True(Play.Find<WatchAdPanel>());
        Assert.False(Play.Find<VisitingPanel>());

        play.Tap("PlayerCurrency.AddGems 100 Premium Store Pile");
        play.Tap("WatchAdPanel.OnHurry");
        play.Wait(1);
        // 100 gems minus the 30-gem hurry leaves 70, and the visit panel replaces the ad panel.
        Assert.Equal(70, PlayerCurrency.Instance.Gems.Value);
        Assert.False(Play.Find<WatchAdPanel>());
        Assert.True(Play.Find<VisitingPanel>());

        play.Tap("VisitingPanel.Hide");
        play.Tap("PanelManager.ShowPanel WatchAdPanel false");
        // Makes an ad ready for the default placement, so the next watch succeeds instead of
        // logging a failure.
        Ads.AdService.TestProvideAd(Utils.AdPlacementIds.Default);
        play.Tap("WatchAdPanel.OnWatch");
        play.Wait(1);
        Assert.False(Play.Find<WatchAdPanel>());
        Assert.True(Play.Find<VisitingPanel>());
    }

    [Fact]
    public void AVisitorLetGoFromItsProfileLeavesTheHouseAndTheCollectionForGood()
    {
        string folder;
        CustomKittyAttributes visitor;
        using (var play = Visitor())
        {
            visitor = HouseController.Instance.GetVisitingCats().Single();
            play.Profile(visitor);
            // Closing a visitor's profile without choosing any option lets the cat go: the game
            // logs the loss and removes the cat from both the rooms and the collection.
            play.Tap("ProfilePanel.ClosePressed");
            play.Wait(1);
            Assert.True(play.Logged("Lost cat for good"));
            Assert.Null(HouseController.Instance.FindCatInRooms(visitor.catId));
            Assert.Null(PlayerKitties.Instance.GetKitty(visitor.catId));
            folder = play.Folder;
        }
        using var again = Play.Resume(folder);
        // After a resume the visitor is still absent, which shows the removal was saved and not
        // only made in memory.
        Assert.Null(PlayerKitties.Instance.GetKitty(visitor.catId));
    }

    [Fact]
    public void AVisitorTakenHomeIsRefusedWithoutTheCoinsAndRefundedOnlyWhenTheRoomHasNoSpace()
    {
        using var play = Visitor();
        CustomKittyAttributes visitor = HouseController.Instance.GetVisitingCats().Single();
        play.Profile(visitor);
        play.Tap("ProfilePanel.OnAddToHome");
        // With no coins the move into R01 is refused.
        play.PickRoom("R01");
        // A refusal message may or may not be shown; it is confirmed only when it is there.
        if (Play.Find<MessagePanel>() != null) play.Tap("MessagePanel.OnConfirm");
        Assert.Equal(0, PlayerCurrency.Instance.Coins.Value);
        Assert.False(PlayerKitties.Instance.IsOwned(visitor));

        play.Tap("PlayerCurrency.AddCoins 100 Soft Store Pile");
        play.Tap("ProfilePanel.OnAddToHome");
        // R02 is not renovated in this test, so it has no space. The 10 coins are charged first
        // (100 to 90) and are refunded to 100 only when the message is confirmed.
        play.PickRoom("R02");
        Assert.Equal(90, PlayerCurrency.Instance.Coins.Value);
        play.Tap("MessagePanel.OnConfirm");
        Assert.Equal(100, PlayerCurrency.Instance.Coins.Value);
        Assert.False(PlayerKitties.Instance.IsOwned(visitor));
    }

    [Fact]
    public void AVisitorRenamedFromItsProfileKeepsTheNameAndAProfaneNameIsReplaced()
    {
        using var play = Visitor();
        CustomKittyAttributes visitor = HouseController.Instance.GetVisitingCats().Single();
        play.Profile(visitor);
        play.Tap("ProfilePanel.OnInfoSelected");
        // Reads the panel's private input field by reflection, so its text can be checked after
        // each action.
        var input = (TMPro.TMP_InputField)typeof(NamePanel).GetField("input", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Play.Find<NamePanel>());
        // "type Panel.field text" types text into that input field, as a player would.
        play.Tap("type NamePanel.input Shit Head");
        play.Tap("NamePanel.OnConfirm");
        // The panel stays open after a confirm with this name, and the text has already been
        // replaced.
        Assert.True(Play.Find<NamePanel>().isActiveAndEnabled);
        Assert.NotEqual("Shit Head", input.text);
        play.Tap("NamePanel.OnRandomise");
        // The randomised name is captured before confirming, so the saved name can be compared
        // with it.
        string name = input.text;
        play.Tap("NamePanel.OnConfirm");
        Assert.Null(Play.Find<NamePanel>());
        Assert.Contains(Saved(), k => k.catId == visitor.catId && k.Name == name);
    }

    [Fact]
    public void AVisitorKeptInTheCollectionIsPlacedFromTheAlbumForCoins()
    {
        using var play = Visitor();
        CustomKittyAttributes visitor = HouseController.Instance.GetVisitingCats().Single();
        play.Profile(visitor);
        // Keeps the visitor in the collection without placing it: it leaves the rooms and is saved
        // as neither owned nor placed.
        play.Tap("ProfilePanel.OnAddToCollection");
        play.Wait(1);
        Assert.Null(HouseController.Instance.FindCatInRooms(visitor.catId));
        Assert.Contains(Saved(), k => k.catId == visitor.catId && !k.owned && !k.placed);
        play.Tap("PlayerCurrency.AddCoins 100 Soft Store Pile");
        play.Tap("HUDPanel.ShowCatCollectionPanel");
        play.Tap("MyStuffPanel.OnAlbumSelected");
        play.Wait(0.5f);
        // Placing the cat from the album costs 10 coins, the same price as taking a visitor home.
        play.Tap("CollectionPanel.OnAction");
        play.PickRoom("R01");
        Assert.Equal(90, PlayerCurrency.Instance.Coins.Value);
        Assert.Contains(Saved(), k => k.catId == visitor.catId && k.owned && k.placed);
        Assert.NotNull(InRoom("R01", visitor.catId));
    }

    [Fact]
    public void ATreatGivenInTheRoomGoesToTheCatWhoseMenuIsTappedAndUsesOneUp()
    {
        using var play = LivingRoom();
        int cookies = PlayerTreats.Instance.GetTreat("Cookie").amount;
        // Room camera on R01, with one second of frames to settle, so the treat cell opens a menu
        // over a cat instead of giving the treat directly.
        MasterCamera.Instance.EnterRoomCam(HouseController.Instance.GetRoom("R01"), false);
        play.Wait(1);
        play.Tap("HUDPanel.ShowTreatsPanel");
        play.Tap("InventoryTreatsCell.OnCellSelected");
        play.Wait(0.5f);
        // The menu is a child of the chosen cat, so the cat is found through its parent.
        var cat = Play.Find<TreatsMenu>().GetComponentInParent<KittyController>();
        string catId = cat.Attributes.catId;
        play.Tap("TreatsMenu.OnTreat");
        play.Wait(0.5f);
        Assert.Null(Play.Find<TreatsMenu>());
        Assert.Equal(cookies - 1, PlayerTreats.Instance.GetTreat("Cookie").amount);
        // The given treat is saved on the cat's entry, and the cat begins its treat animation.
        Assert.Contains(Saved(), k => k.catId == catId && k.treatId == "Cookie");
        Assert.Equal(KittyController.CurrentActions.RunningTreatAnim, cat.CurrentAction);
        Assert.True(PlayerKitties.Instance.GetKitty(catId).HasTreat);

        // A tap on another cat (its camera and menu, as DragKitty does), then a treat: it goes to the cat in view.
        KittyController other = HouseController.Instance.GetRoom("R01").RoomKitties.KittiesInRoom.First(k => k.Attributes.catId != catId);
        // Kitty camera on another cat, plus its menu, the same two calls DragKitty makes on a tap.
        MasterCamera.Instance.EnterKittyCam(other);
        other.ShowCatMenu();
        play.Tap("HUDPanel.ShowTreatsPanel");
        play.Tap("InventoryTreatsCell.OnCellSelected");
        play.Wait(0.5f);
        // In kitty mode selecting the cell gives the treat straight to the cat in view, with no
        // TreatsMenu tap.
        Assert.Contains(Saved(), k => k.catId == other.Attributes.catId && k.treatId == "Cookie");
        Assert.Equal(KittyController.CurrentActions.RunningTreatAnim, other.CurrentAction);

        // With frames alone each cat eats its treat, which is hidden, and goes back to idling and walking.
        play.Wait(5);
        // After five seconds both cats have eaten, the treat object is gone, and neither cat is
        // still running the treat animation.
        Assert.Null(Play.Find<KittyTreat>());
        Assert.All(new[] { cat, other }, k => Assert.NotEqual(KittyController.CurrentActions.RunningTreatAnim, k.CurrentAction));
    }

    [Fact]
    public void TreatsForTheWholeRoomGoToEachCatWithoutOneAndTooFewOpenTheTreatShop()
    {
        using var play = LivingRoom();
        TreatItem cookie = TreatsManager.Instance.GetTreatWithName("Cookie");
        Treat stock = PlayerTreats.Instance.GetTreat("Cookie");
        MasterCamera.Instance.EnterRoomCam(HouseController.Instance.GetRoom("R01"), false);
        play.Wait(1);
        // With a stock of 2 the whole-room gift is refused and opens the treat shop, leaving the
        // stock at 2.
        stock.amount = 2;
        TreatsManager.Instance.GiveTreatsAll(stock, cookie);
        Assert.True(Play.Find<ShopTreatsPanel>().isActiveAndEnabled);
        Assert.Equal(2, stock.amount);
        stock.amount = 3;
        TreatsManager.Instance.GiveTreatsAll(stock, cookie);
        // With a stock of 3 the gift goes through, one left, and every cat in the room then has a
        // treat.
        Assert.Equal(1, stock.amount);
        var kitties = HouseController.Instance.GetRoom("R01").RoomKitties.KittiesInRoom;
        Assert.All(kitties, k => Assert.True(k.Attributes.HasTreat));

        // A treat ends when its hours are up, and the cat can then be given another, once it has eaten the first.
        play.Wait(5);
        // Moves each cat's treat start back by the treat's Duration in hours, so HasTreat turns
        // false at once instead of after real hours.
        foreach (KittyController k in kitties) k.Attributes.treatStart = System.DateTime.Now.AddHours(-cookie.Duration);
        Assert.All(kitties, k => Assert.False(k.Attributes.HasTreat));
        stock.amount = 3;
        TreatsManager.Instance.GiveTreatsAll(stock, cookie);
        Assert.Equal(1, stock.amount);
        Assert.All(kitties, k => Assert.True(k.Attributes.HasTreat));
    }

    // A sofa placed in the living room, then a later start: with frames alone each cat plays on it, leaves it, and the
    // activities list (my stuff) has the cat with the sofa as the piece it last used.
    [Fact]
    public void ACatPlaysOnASofaPlacedInItsRoomLeavesItAndItsActivityNamesTheSofa()
    {
        string folder;
        using (var play = LivingRoom())
        {
            folder = play.Folder;
            play.Tap("PlayerCurrency.AddCoins 100 Soft Store Pile");
            // Buys and places the sofa with the 100 coins added before; the resume that follows
            // starts from that save.
            play.BuySofa();
        }
        using var again = Play.Resume(folder);
        again.HideOpenPanels();
        // Two minutes of frames give every cat time to walk to the sofa, play on it and leave it.
        again.Wait(120);
        var kitties = HouseController.Instance.GetRoom("R01").RoomKitties.KittiesInRoom;
        Assert.Equal(2, kitties.Count);

        again.Tap("HUDPanel.ShowCatCollectionPanel");
        again.Tap("MyStuffPanel.OnActivitiesSelected");
        // Reads each activity cell's private kitty field by reflection, and skips cells that hold
        // no cat.
        var listed = UnityEngine.Object.FindObjectsOfType<ActivityCell>().Select(c => (CustomKittyAttributes)typeof(ActivityCell).GetField("kitty", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(c)).Where(k => k != null);
        // Both lists are sorted by catId, so the comparison ignores the order in which the cells
        // are listed.
        Assert.Equal(kitties.Select(k => k.Attributes.catId).OrderBy(id => id), listed.Select(k => k.catId).OrderBy(id => id));
        Assert.All(listed, k => Assert.Equal("00001a", k.lastUsedItemId));

        // A treat given to a cat at play on the sofa (its camera and menu) is set by the treat's point, for the cat to eat once it leaves the piece.
        again.HideOpenPanels();
        // Runs up to 30 one-second waits until some cat is playing on a piece. The First call
        // below throws if none ever is.
        for (int i = 0; i < 30 && !kitties.Any(k => k.CurrentAction == KittyController.CurrentActions.RunningPropAnim); i++) again.Wait(1);
        KittyController playing = kitties.First(k => k.CurrentAction == KittyController.CurrentActions.RunningPropAnim);
        MasterCamera.Instance.EnterKittyCam(playing);
        playing.ShowCatMenu();
        again.Tap("HUDPanel.ShowTreatsPanel");
        again.Tap("InventoryTreatsCell.OnCellSelected");
        again.Wait(0.5f);
        // The treat counts at once even though the cat is still on the piece.
        Assert.True(playing.Attributes.HasTreat);
    }

    [Fact]
    public void ACatMovedFromItsMenuGoesToThePickedRoomAndACancelledMovePutsItBack()
    {
        using var play = LivingRoom();
        RenovateTheBedroom(play);
        // Move leaves the room selector open; cancelling puts the cat back in R01 and saves it as
        // placed there.
        Move(play, "R0004");
        play.Tap("RoomSelectorPanel.OnCancel");
        play.Wait(1);
        Assert.NotNull(InRoom("R01", "R0004"));
        Assert.Contains(Saved(), k => k.catId == "R0004" && k.placed && k.roomNumber == "R01");

        Move(play, "R0004");
        // While the selector is open after a move, the cat is in no room and saved as not placed,
        // so a crash at this point would not leave it in two rooms.
        Assert.Null(HouseController.Instance.FindCatInRooms("R0004"));
        Assert.Contains(Saved(), k => k.catId == "R0004" && !k.placed);
        play.PickRoom("R02");
        Assert.NotNull(InRoom("R02", "R0004"));
        Assert.Null(InRoom("R01", "R0004"));
        Assert.Contains(Saved(), k => k.catId == "R0004" && k.placed && k.roomNumber == "R02");
    }

    [Fact]
    public void AFullRoomGetsAnExtraCatSlotForGemsThatTheVisitorMovesInto()
    {
        using var play = Visitor();
        // 20 coins: 10 go to taking the visitor home and 10 remain for placing the second visitor
        // later.
        play.Tap("PlayerCurrency.AddCoins 20 Soft Store Pile");
        play.Profile(HouseController.Instance.GetVisitingCats().Single());
        play.Tap("ProfilePanel.OnAddToHome");
        play.PickRoom("R01");
        // Taking a visitor home opens a NamePanel, which is cancelled here.
        play.Tap("NamePanel.OnCancel");
        RoomManager living = HouseController.Instance.GetRoom("R01");
        Assert.True(living.IsFullRoom);
        // With no room free no visit is offered, even hurried.
        play.Tap("SlidingDrawer.OnHurry");
        play.Wait(1);
        Assert.False(Play.Find<VisitingPanel>());
        RenovateTheBedroom(play);
        // A move into the full room is refused; the next move's pick, a room with space, places the cat.
        Move(play, "S1000");
        // Picking the full room R01 is refused; the next move and its pick of R02 place the cat.
        play.PickRoom("R01");
        Move(play, "S1000");
        play.PickRoom("R02");
        Assert.NotNull(InRoom("R02", "S1000"));
        play.Tap("SlidingDrawer.OnHurry");
        play.Wait(1);
        play.Tap("VisitingPanel.OnGo");
        play.Wait(1);
        CustomKittyAttributes second = HouseController.Instance.GetVisitingCats().Single();
        // The second visitor waits in R02, the only room that has space.
        Assert.NotNull(InRoom("R02", second.catId));
        play.Profile(second);
        play.Tap("ProfilePanel.OnAddToHome");
        play.Wait(0.5f);
        // The coins are read after OnAddToHome but before the slot is bought, and they drop by 10
        // only once the cat moves into the new slot.
        int coins = PlayerCurrency.Instance.Coins.Value;
        int gems = PlayerCurrency.Instance.Gems.Value;
        // The room's count popup opens AdditionalCatsPanel, and buying the first slot costs
        // FirstCatCost gems.
        living.GetComponentInChildren<RoomCountPopup>().OnExpand();
        play.Tap("AdditionalCatsPanel.OnAddCatSlot");
        Assert.Equal(gems - PlayerDataManager.Instance.AdditionalCats.FirstCatCost, PlayerCurrency.Instance.Gems.Value);
        Assert.Equal(1, living.RoomKitties.AdditionalNumberOfCats.Value);
        play.Wait(1);
        Assert.NotNull(InRoom("R01", second.catId));
        Assert.Contains(Saved(), k => k.catId == second.catId && k.owned && k.placed && k.roomNumber == "R01");
        Assert.Equal(coins - 10, PlayerCurrency.Instance.Coins.Value);

        // The room's own button opens the panel again: the other two slots are bought together; with all three owned,
        // the third tapped on and Add charge nothing more.
        play.Tap("PlayerCurrency.AddGems 100 Premium Store Pile");
        gems = PlayerCurrency.Instance.Gems.Value;
        living.AllowAdditionalCats();
        // Choosing the third option buys both remaining slots at once, taking the room to 3 extra
        // slots.
        play.Tap("AdditionalCatsPanel.OnThirdAction");
        play.Tap("AdditionalCatsPanel.OnAddCatSlot");
        play.Wait(1);
        Assert.Equal(gems - 50, PlayerCurrency.Instance.Gems.Value);
        Assert.Equal(3, living.RoomKitties.AdditionalNumberOfCats.Value);
        // With all three slots already owned, the same taps charge nothing and the slot count
        // stays at 3.
        living.AllowAdditionalCats();
        play.Tap("AdditionalCatsPanel.OnThirdAction");
        play.Tap("AdditionalCatsPanel.OnAddCatSlot");
        Assert.Equal(gems - 50, PlayerCurrency.Instance.Gems.Value);
        Assert.Equal(3, living.RoomKitties.AdditionalNumberOfCats.Value);
    }

    // The cat's menu, its move button, and yes to the question.
    static void Move(Play play, string catId)
    {
        // FindCatInRooms returns the cat's object, and its controller is taken from that.
        var kitty = HouseController.Instance.FindCatInRooms(catId).GetComponent<KittyController>();
        MasterCamera.Instance.EnterKittyCam(kitty);
        kitty.ShowCatMenu();
        // A short wait so the menu opened by ShowCatMenu is up before its button is tapped.
        play.Wait(0.1f);
        play.Tap("CatMenu.OnSwapSelected");
        play.Tap("CharacterMessagePanel.OnConfirm");
        play.Wait(1);
        // Every caller relies on this: PickRoom and OnCancel need the room selector open.
        Assert.True(Play.Find<RoomSelectorPanel>().isActiveAndEnabled);
    }

    // Level two unlocks the bedroom; its renovation takes two hammers and a hundred coins (fifty of them the level's reward).
    static void RenovateTheBedroom(Play play)
    {
        // LevelUp reaches level two; the comment above gives 50 of the hundred renovation coins as
        // that level's reward.
        play.LevelUp(100);
        // Tapping the locked bedroom opens its renovation offer; one second of frames lets it
        // appear.
        HouseController.Instance.GetRoom("R02").LockedRoomTapped();
        play.Wait(1);
        HardwareManager.Instance.AddHardware(HardwareManager.Instance.GetHardwareItem("Hammer"), 2);
        // 50 coins added to the level reward make the hundred coins the renovation costs.
        play.Tap("PlayerCurrency.AddCoins 50 Soft Store Pile");
        play.Tap("RenovatePanel.RenovateButtomPressed");
        play.Wait(1);
        Assert.True(HouseController.Instance.IsRoomRenovated("R02"));
    }

    [Fact]
    public void AnOwnedCatLeftOutOfTheHouseIsPlacedAgainFromTheAlbumOrTheInventoryAtHalfTheCost()
    {
        using var play = Visitor();
        CustomKittyAttributes cat = HouseController.Instance.GetVisitingCats().Single();
        // 20 coins: 10 for taking the visitor home, leaving 10 for the two placements at 5 each.
        play.Tap("PlayerCurrency.AddCoins 20 Soft Store Pile");
        play.Profile(cat);
        play.Tap("ProfilePanel.OnAddToHome");
        play.PickRoom("R01");
        play.Tap("NamePanel.OnCancel");
        // Moves the owned cat out to the collection, and checks it is saved as owned but not
        // placed.
        void LeftOut()
        {
            Move(play, cat.catId);
            play.Tap("RoomSelectorPanel.OnCollection");
            play.Wait(1);
            Assert.Contains(Saved(), k => k.catId == cat.catId && k.owned && !k.placed);
        }
        // Places the cat in R01 and checks the coins left: the first placement leaves 5 and the
        // second 0, so each costs half of 10.
        void PlacedFor(int coinsLeft)
        {
            play.PickRoom("R01");
            Assert.Equal(coinsLeft, PlayerCurrency.Instance.Coins.Value);
            Assert.NotNull(InRoom("R01", cat.catId));
            Assert.Contains(Saved(), k => k.catId == cat.catId && k.placed);
        }

        LeftOut();
        play.Tap("HUDPanel.ShowCatCollectionPanel");
        play.Tap("MyStuffPanel.OnAlbumSelected");
        play.Wait(0.5f);
        play.Tap("CollectionPanel.OnAction");
        PlacedFor(5);

        LeftOut();
        play.Tap("HUDPanel.ShowInventoryCatCollectionPanel");
        play.Wait(0.5f);
        // The tabs follow the rarities in order; the tab's only cat is selected.
        var tabs = Play.Find<InventoryCatCollectionPanel>().SubCategoryButtonParent;
        // The tab's index is the rarity cast to int, because the tabs follow the rarity order.
        tabs.GetChild((int)cat.rarity).GetComponent<InventoryShopPanelSubCategoryButton>().ButtonPressed();
        play.Wait(0.5f);
        play.Tap("InventoryCatCollectionPanel.MainButtonPressed");
        PlacedFor(0);
    }

    // At Christmas the event's introduction read, the next start offers the Christmas pack; paid, its special cats join the
    // collection. One placed from the inventory (free) into the unrenovated bedroom is refused, and its message refunds nothing.
    [Fact]
    public void ASpecialCatPlacedFreeFromTheInventoryIntoARoomWithoutSpaceIsRefundedNothing()
    {
        // Runs the whole body as if the named event were active.
        Play.AtEvent("Christmas", () =>
        {
            string folder;
            using (var first = Play.Home())
            {
                first.HideOpenPanels();
                first.Wait(2);
                // Closing the event's introduction dialogue on the first run is what makes the
                // next start offer the Christmas pack.
                first.Tap("DialoguePanel.CloseDialogue");
                folder = first.Folder;
            }
            using var play = Play.Resume(folder);
            // Play.Paid wraps the purchase so that the payment succeeds.
            Play.Paid(() =>
            {
                play.Tap("EventCatPanel.OnBuy");
                play.Wait(1);
            });
            play.HideOpenPanels();
            int coins = PlayerCurrency.Instance.Coins.Value;
            play.Tap("HUDPanel.ShowInventoryCatCollectionPanel");
            play.Wait(0.5f);
            var tabs = Play.Find<InventoryCatCollectionPanel>().SubCategoryButtonParent;
            // The Special rarity tab, chosen by the same index rule as the other tabs.
            tabs.GetChild((int)KittyController.Rarity.Special).GetComponent<InventoryShopPanelSubCategoryButton>().ButtonPressed();
            play.Wait(0.5f);
            play.Tap("InventoryCatCollectionPanel.MainButtonPressed");
            play.PickRoom("R02");
            // The placement is free, so the coins stay the same both before and after the refusal
            // message is confirmed.
            Assert.Equal(coins, PlayerCurrency.Instance.Coins.Value);
            Assert.True(Play.Find<MessagePanel>().isActiveAndEnabled);
            play.Tap("MessagePanel.OnConfirm");
            Assert.Equal(coins, PlayerCurrency.Instance.Coins.Value);
            // The special cat remains saved in the collection, unplaced.
            Assert.Contains(Saved(), k => k.rarity == KittyController.Rarity.Special && !k.placed);
        });
    }

    [Fact]
    public void ACatWhoseXPMeetsItsLevelRisesAsItsBarFillsAndTheLevelUpPanelOpens()
    {
        using var play = LivingRoom();
        CustomKittyAttributes jude = PlayerKitties.Instance.Jude;
        // The XP needed to leave level 1 at Jude's rarity; the test pins it at 15.
        int need = CatLevelManager.Instance.CalculateXPRequiredForLevel(1, jude.rarity);
        Assert.Equal(15, need);
        // Sets XP to 17, two more than needed, so the spare 2 should carry over to the next level.
        jude.levelXP = need + 2;
        play.Tap("HUDPanel.ShowInventoryCatCollectionPanel");
        play.Wait(0.5f);
        // One tab a rarity, in order: the heroes' is the last.
        var tabs = Play.Find<InventoryCatCollectionPanel>().SubCategoryButtonParent;
        // One tab per rarity in order, so the tab count is the hero rarity's index plus one.
        Assert.Equal((int)jude.rarity + 1, tabs.childCount);
        tabs.GetChild((int)jude.rarity).GetComponent<InventoryShopPanelSubCategoryButton>().ButtonPressed();
        // Three seconds let the cat's bar fill, which raises the level.
        play.Wait(3);
        Assert.Equal(2, jude.level);
        // XP left after the level-up: 17 minus 15 is 2.
        Assert.Equal(2, jude.levelXP);
        // ?. keeps a null entry in the saved array from throwing inside the predicate.
        Assert.Contains(Saved(), k => k?.catId == jude.catId && k.level == 2 && k.levelXP == 2);
        Assert.True(Play.Find<CatLevelUpPanel>().isActiveAndEnabled);
    }

    [Fact]
    public void AHatBoughtInTheStoreForItsCoinsIsWornByTheCatPickedInTheRoom()
    {
        using var play = LivingRoom();
        ShopHatItem hat = HatManager.Instance.GetHatWithId("HAT0001");
        MasterCamera.Instance.EnterRoomCam(HouseController.Instance.GetRoom("R01"), false);
        play.Wait(0.5f);
        // 60 coins go in and 10 are left after the purchase, so the hat costs 50.
        play.Tap("PlayerCurrency.AddCoins 60 Soft Store Pile");
        play.Tap("HUDPanel.ShowStorePanel");
        play.Tap("StorePanel.CategoryButtonPressed 1");
        play.Tap("StorePanel.MainButtonPressed");
        play.Wait(1);
        Assert.Equal(10, PlayerCurrency.Instance.Coins.Value);
        Assert.False(PanelManager.Instance.GetPanel<StorePanel>().isActiveAndEnabled);
        // Buying the hat in room mode closes the store and opens SelectCatPanel, which offers the
        // hat to a cat.
        Assert.True(Play.Find<SelectCatPanel>().isActiveAndEnabled);
        play.Tap("HatMenu.OnHat");
        play.Wait(1);
        Assert.Equal("HAT0001", PlayerKitties.Instance.Jude.hatId);
        Assert.Equal(0, HatManager.Instance.GetHatOwnedCount(hat));
    }

    [Fact]
    public void ACatRenamedFromTheAlbumOverTheHouseClosesTheNamePanelAndTheAlbumShowsTheName()
    {
        using var play = LivingRoom();
        play.Tap("HUDPanel.ShowCatCollectionPanel");
        play.Tap("MyStuffPanel.OnAlbumSelected");
        play.Wait(0.5f);
        // Presses the Rare tab directly, picking the button by its Rarity.
        Play.Find<CollectionPanel>().GetComponentsInChildren<CollectionTabButton>().Single(b => b.Rarity == KittyController.Rarity.Rare).OnTabPressed();
        // The rare cat owned is no longer findable.
        var findable = (TMPro.TextMeshProUGUI)typeof(CollectionPanel).GetField("findableCount", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Play.Find<CollectionPanel>());
        // The owned rare cat is no longer findable, so the shown count is the number of rare
        // catalogue cats minus one.
        Assert.Equal($"{KittyManager.Instance.GetAttributesFromRarity(KittyController.Rarity.Rare).Count() - 1}", findable.text);
        play.Tap("CollectionPanel.OnInfoSelected");
        play.Tap("type NamePanel.input Biscuit");
        play.Tap("NamePanel.OnConfirm");
        Assert.Null(Play.Find<NamePanel>());
        Assert.Contains(Play.Find<CollectionPanel>().GetComponentsInChildren<TMPro.TextMeshProUGUI>(), t => t.text == "Biscuit");
    }

    [Fact]
    public void ATreatAndAHatGivenFromTheHouseViewGoToTheCatPickedInTheRoomChosen()
    {
        using var play = LivingRoom();
        int cookies = PlayerTreats.Instance.GetTreat("Cookie").amount;
        play.Tap("HUDPanel.ShowTreatsPanel");
        play.Tap("InventoryTreatsCell.OnCellSelected");
        // From the house view, choosing the treat cell first asks for a room; only after the pick
        // does the TreatsMenu appear over a cat.
        play.PickRoom("R01");
        play.Tap("TreatsMenu.OnTreat");
        play.Wait(0.5f);
        Assert.Equal(cookies - 1, PlayerTreats.Instance.GetTreat("Cookie").amount);

        // Goes back to the house view before the hat purchase, so the hat also asks for a room.
        MasterCamera.Instance.ReturnToPan(false);
        play.Tap("PlayerCurrency.AddCoins 60 Soft Store Pile");
        play.Tap("HUDPanel.ShowStorePanel");
        play.Tap("StorePanel.CategoryButtonPressed 1");
        play.Tap("StorePanel.MainButtonPressed");
        play.PickRoom("R01");
        play.Tap("HatMenu.OnHat");
        play.Wait(1);
        Assert.Equal("HAT0001", PlayerKitties.Instance.Jude.hatId);
    }

    [Fact]
    public void AHatGivenFromItsIconOverACatLeavesTheOtherCatsAndTheFurnitureFree()
    {
        using var play = LivingRoom();
        ShopHatItem hat = HatManager.Instance.GetHatWithId("HAT0001");
        HatManager.Instance.IncreaseHatOwned(hat);
        HatManager.Instance.IncreaseHatOwned(hat);
        MasterCamera.Instance.EnterKittyCam(InRoom("R01", "S0000"), false);
        // The first copy goes to S0000, the cat in view.
        HatCell(play);
        MasterCamera.Instance.EnterRoomCam(HouseController.Instance.GetRoom("R01"), false);
        play.Wait(0.5f);
        HatCell(play);
        // While the HatMenu is offered in the room, the dragging of the cat that already wears a
        // hat is switched off.
        Assert.False(InRoom("R01", "S0000").GetComponent<DragKitty>().enabled);
        play.Tap("HatMenu.OnHat");
        play.Wait(1);
        Assert.Equal("HAT0001", PlayerKitties.Instance.GetKitty("R0004").hatId);
        // Once the hat is given, that cat's dragging is on again and furniture editing is no
        // longer locked.
        Assert.True(InRoom("R01", "S0000").GetComponent<DragKitty>().enabled);
        Assert.False(ItemPlacement.Instance.LockFurnitureEditing);
    }

    [Fact]
    public void AHatTooDearForTheCoinsIsNeitherBoughtNorGiven()
    {
        using var play = LivingRoom();
        int coins = PlayerCurrency.Instance.Coins.Value;
        // Spends every coin through Tap's argument form, so the hat costs more than the coins
        // held.
        play.Tap("PlayerCurrency.SpendCoins " + coins + " Hats x x");
        play.Tap("HUDPanel.ShowStorePanel");
        play.Tap("StorePanel.CategoryButtonPressed 1");
        play.Tap("StorePanel.MainButtonPressed");
        play.Wait(1);
        Assert.Equal(0, PlayerCurrency.Instance.Coins.Value);
        Assert.Equal(0, HatManager.Instance.GetHatOwnedCount(HatManager.Instance.GetHatWithId("HAT0001")));
        Assert.True(string.IsNullOrEmpty(PlayerKitties.Instance.Jude.hatId));
        // Find may return null, so ?. with ?? false makes a missing panel count as not open.
        Assert.False(Play.Find<SelectCatPanel>()?.isActiveAndEnabled ?? false);
    }

    // Home with the greeting closed and the living room renovated, as the player renovates it at level one (for free).
    static Play LivingRoom()
    {
        // Play.Home starts a first run; greeting panels are hidden, and R01 is renovated by the
        // level-one flow.
        var play = Play.Home();
        play.HideOpenPanels();
        play.Renovate();
        Assert.True(HouseController.Instance.IsRoomRenovated("R01"));
        return play;
    }

    // The living room, then a visit hurried with gems and gone to.
    static Play Visitor()
    {
        var play = LivingRoom();
        // Hurries a visit with gems and goes to it; the callers then expect exactly one visiting
        // cat.
        play.HurryAVisit();
        return play;
    }


    // Sir Herbert Sherbet's profile, the first visitor's (the first common cat, made Smart), then Jude's with his personality: each trait that a profile reads is one of the game's.
    [Fact]
    public void TheProfilesOfSirHerbertSherbetAndTheFirstVisitorShowTheirTraits()
    {
        using var play = Visitor();
        play.Profile(PlayerKitties.Instance.GetKitty(PlayerKitties.Instance.SirHerbertSherbetIdentifier));
        play.Profile(HouseController.Instance.GetVisitingCats().Single());
        play.Profile(PlayerKitties.Instance.Jude);
        // At least one profile cell shows a value taken from the game's bio list of personalities.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ProfileCell>(), cell => cell.Value == "Cats/Bio/Common/Personality/Confident");
        // None of the three profiles logged a missing CatBioItem.
        Assert.False(play.Logged("Unable to find CatBioItem"));
    }

    // A saved collection holding Sir Herbert twice is repaired at load, and the cats save again afterwards (his move unplaces him).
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
            MKPlayerPrefs.SetInt(Count, cats.Length);
            MKPlayerPrefs.Save(true);
        }
        using var again = Play.Resume(folder);
        again.HideOpenPanels();
        // Renovating R01 comes first, because Move needs the cat in a room and opens the room
        // selector from there.
        again.Renovate();
        Move(again, "R0004");
        // Assert.Single returns the one matching entry; its placed flag being false shows the cats
        // were saved again after the move.
        Assert.False(Assert.Single(Saved(), k => k.catId == "R0004").placed);
    }

    [Fact]
    public void PlayingWithJudeAndTheLaserPointerOpensTheToyHomeWithHisRoomAndItsExitBringsHimBackHomeAsBootsOfTheBedroomToo()
    {
        using var play = LivingRoom();
        // Owning the toy lets ToyPanel show it as the preview.
        ToyInventory.Instance.AddItem("TOY0001");
        var toys = Singleton<PanelManager>.Instance.GetPanel<ToyPanel>();
        toys.Show();
        play.Wait(1);
        // Reads the panel's private preview label by reflection, to check it shows the toy's name.
        string preview = ((TMPro.TextMeshProUGUI)typeof(ToyPanel).GetField("previewName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(toys)).text;
        Assert.False(string.IsNullOrEmpty(preview));
        Assert.Equal(ToysManager.Instance.GetToyItemFromId("TOY0001").Name, preview);
        toys.Hide();
        play.Wait(1);
        Toy(play, "R01", "S0000");
        // The laser pointer logs this line when it is set up in the toy home.
        Assert.True(play.Logged("CONFIGURING LASER POINTER"));

        RenovateTheBedroom(play);
        play.HideOpenPanels();
        Toy(play, "R02", "S1000");
        // The second round, in the bedroom with S1000, must leave no log line that begins with
        // "Exception".
        Assert.DoesNotContain(play.Log, line => line.StartsWith("Exception"));
    }

    // The cat's toy from its menu: the laser pointer in the toy home, then its exit back to the cat in its room.
    static void Toy(Play play, string room, string catId)
    {
        var kitty = InRoom(room, catId);
        MasterCamera.Instance.EnterKittyCam(kitty);
        kitty.ShowCatMenu();
        play.Wait(0.1f);
        play.Tap("CatMenu.OnToySelected");
        play.Wait(1);
        // Choosing the toy from the menu loads the ToyHome scene, with the laser pointer and the
        // same cat in it.
        Assert.Equal("ToyHome", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotNull(Play.Find<ToyInteractionLaserPointer>());
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<KittyController>(), k => k.Attributes.catId == catId);

        play.Tap("ToyUIPanel.Exit");
        // Three seconds for the scene to switch back to the house.
        play.Wait(3);
        Assert.Null(Play.Find<ToyInteractionLaserPointer>());
        Assert.NotNull(InRoom(room, catId));
        // After the exit the cat is back in its room and the kitty camera is on it again.
        Assert.Equal(InRoom(room, catId), MasterCamera.Instance.CurrentKittyCamKitty);
    }
}
