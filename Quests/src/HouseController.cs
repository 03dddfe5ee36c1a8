/*
 * Loads the house scene at startup, keeps each room's saved renovation flag, places and removes
 * cat objects in rooms, switches the visibility of cats, furniture and info panels per room, and
 * decides when daily-reward and special-offer panels appear. Awake publishes Instance, creates
 * DataController and StateMachine and enters LoadingState. Start then runs LoadHouse, which
 * rebuilds roomsRenovated from the saved flags, loads player data, refreshes room states and
 * starts RunPostLoad; after two frame ends, that coroutine moves the state machine to
 * MKNetInitializeState. Update ticks the state machine about every 0.3 seconds, and resuming or
 * refocusing the app switches it to PassiveRewardsState. Room lists and lookups by number walk
 * roomTransform's children on every call, while cat searches go through roomsRenovated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using TorvaRa;
using static TorvaRa.MKAnalytics;
using UnityEngine.AI;

public class HouseController : MonoBehaviour
{
#region Keys
    /// <summary>
    /// These prefixes are passed to the four per-room dictionaries below. Each dictionary is
    /// indexed by room number, so every room gets its own entry under each prefix.
    /// </summary>
    const string renovatedRoomsKey = "HouseController_RenovatedRooms_";
    const string renovateStartTimeKey = "HouseController_RenovationStart_";
    const string renovateStartPlayerAge = "HouseController_RenovationStartPlayerAge_";
    const string renovateStartPlayerSessions = "HouseController_RenovationStartPlayerSessions_";
#endregion

#region Observable Prefs Dictionaries
    /// <summary>
    /// Holds the renovated flag for each room, defaulting to false. LoadHouse reads it to rebuild
    /// roomsRenovated, and SetRenovatedRoom sets it to true.
    /// </summary>
    readonly ObservablePrefDictionary<ObservablePrefBool, bool> renovatedRoomsDict = new ObservablePrefDictionary<ObservablePrefBool, bool>(renovatedRoomsKey, false);
    /// <summary>
    /// Holds the local time at which each room's renovation started, defaulting to
    /// DateTime.MinValue. SetRenovationStartTime writes it and GetRenovationStartTime reads it.
    /// </summary>
    readonly ObservablePrefDictionary<ObservablePrefDateTime, DateTime> renovateStartTimeDict = new ObservablePrefDictionary<ObservablePrefDateTime, DateTime>(renovateStartTimeKey, DateTime.MinValue);
    /// <summary>
    /// Holds the DaysPlayed and SessionCount values recorded when a room's renovation starts,
    /// defaulting to 0. SetRenovatedRoom subtracts them to report the room's age, and this class
    /// only reads them; the two properties below expose the dictionaries themselves.
    /// </summary>
    readonly ObservablePrefDictionary<ObservablePrefInt, int> renovateStartPlayerAgeDict = new ObservablePrefDictionary<ObservablePrefInt, int>(renovateStartPlayerAge, 0);
    readonly ObservablePrefDictionary<ObservablePrefInt, int> renovateStartPlayerSessionsDict = new ObservablePrefDictionary<ObservablePrefInt, int>(renovateStartPlayerSessions, 0);

    public ObservablePrefDictionary<ObservablePrefInt, int> RenovateStartPlayerAgeDict => renovateStartPlayerAgeDict;
    public ObservablePrefDictionary<ObservablePrefInt, int> RenovateStartPlayerSessionsDict => renovateStartPlayerSessionsDict;
#endregion


    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy, so it is null before this object wakes and after
    /// it is destroyed.
    /// </summary>
    public static HouseController Instance { get; private set; }
    public FoundDelegate foundDelegate;
    /// <summary>
    /// SetRenovatedRoom raises this only when a room's flag flips from false to true, passing the
    /// room number.
    /// </summary>
    public event RoomRenovatedDelegate onRoomRenovated;
    
    /// <summary>
    /// Holds the serialized list plus rooms added by LoadHouse and SetRenovatedRoom.
    /// FindCatInRooms, FindRoomWithCat and RoomAvailableToAddCat search only this list, so cats in
    /// rooms missing from it are not found.
    /// </summary>
    public List<RoomManager> RoomsRenovated { get { return roomsRenovated; } }
    public GameObject Roof { get { return roof; }}
    public Transform HouseDecorations { get { return houseDecorations; }}
    
#region Rooms Getters & Setters
    /// <summary>
    /// Builds a new list on each access by filtering AllRooms with IsInsideRoom, so the result can
    /// be kept and changed without affecting the house.
    /// </summary>
    public List<RoomManager> RoomsWithoutYards {
        get {
            List<RoomManager> rooms = new List<RoomManager>();

            foreach (var room in AllRooms()) {
                if (room.IsInsideRoom) {
                    rooms.Add(room);
                }
            }

            return rooms;
        }
    }

    /// <summary>
    /// Filters AllRooms with IsOutsideRoom. A room with neither flag set appears in neither this
    /// list nor RoomsWithoutYards.
    /// </summary>
    public List<RoomManager> AllYards {
        get {
            List<RoomManager> rooms = new List<RoomManager>();

            foreach (var room in AllRooms()) {
                if (room.IsOutsideRoom) {
                    rooms.Add(room);
                }
            }

            return rooms;
        }
    }

    public RoomManager LastVisitedRoom { get; private set; }

    /// <summary>
    /// The setter copies each non-null room into LastVisitedRoom. Setting null clears CurrentRoom
    /// but keeps the last room visited.
    /// </summary>
    public RoomManager CurrentRoom {
        get { return currentRoom; }
        set { 
            currentRoom = value; 
            if (currentRoom != null)
                LastVisitedRoom = currentRoom;
        }
    }

    /// <summary>
    /// Looks up room R01 through GetRoom, so this is null when no active child of roomTransform has
    /// that number.
    /// </summary>
    public RoomManager DefaultRoom { get { return GetRoom(LivingRoomR01Identifier); } }
#endregion

#region Prefabs Getters
    public ItemPlacement ItemPlacement => itemPlacement;
    public Material LockedMaterial => lockedMaterial;
    public Material UnlockedMaterial => unlockedMaterial;
#endregion
  
    public RoomManager LastRevealedRoom => lastRevealedRoom;
    /// <summary>
    /// True only when the passive rewards collection exists and holds at least one entry.
    /// </summary>
    public bool IsCollectingPassiveRewards => PassiveRewardsManager.Instance.PassiveRewardsCollection != null && PassiveRewardsManager.Instance.PassiveRewardsCollection.Count > 0;
    /// <summary>
    /// True when any one of these holds: passive rewards are being collected, a panel is active,
    /// the time scale is anything other than exactly 1, an edit mode is active, a room is being
    /// selected, or the saved story moment group key holds a non-empty string.
    /// </summary>
    public bool IsProcessingAction => IsCollectingPassiveRewards ||
        Singleton<PanelManager>.Instance.GetActivePanel() != null || Time.timeScale != 1.0f ||
        ItemPlacement.Instance.CurrentEditMode != Enums.EditMode.None ||
        RoomSelectionManager.Instance.IsSelectingRoom ||
        (MKPlayerPrefs.HasKey("Story_Moment_Current_AnyTime_Group") && !string.IsNullOrEmpty(MKPlayerPrefs.GetString("Story_Moment_Current_AnyTime_Group", string.Empty)));
    public DateTime LastQuestPanelOpenedDate { get; set; }

#region IAP Offer Booleans
    /// <summary>
    /// Awake sets the special, event and Kola flags to true on every launch. PresentDailyRewards
    /// sets ShowDailyRewardsPanel, and CanShowSpecialCatKolaOfferAgain sets the Kola flag to true
    /// again.
    /// </summary>
    [HideInInspector] public bool ShowSpecialDealPanel;
    [HideInInspector] public bool ShowEventDealPanel;
    [HideInInspector] public bool ShowSpecialKolaDealPanel;
    [HideInInspector] public bool ShowDailyRewardsPanel;
#endregion

#region FTUs
    [Header("FTU")]
    [SerializeField] TutorialRoom tutorialRoom;
    public TutorialRoom TutorialRoom => tutorialRoom;
#endregion

#region Identifiers
    /// <summary>
    /// These strings are matched against RoomManager.RoomNumber by GetRoom and compared in
    /// SetRenovatedRoom and RoomIntroduction. Changing one changes which scene room it resolves to.
    /// </summary>
    public string LivingRoomR01Identifier => "R01";
    public string MasterBedroomR02Identifier => "R02";
    public string MusicRoomR03Identifier => "R03";
    public string BallroomR04Identifier => "R04";
    public string FamilyRoomR05Identifier => "R05";
    public string Bedroom2R06Identifier => "R06";
    public string LibraryR07Identifier => "R07";
    public string DiningRoomR08Identifier => "R08";
    public string BilliardRoomR09Identifier => "R09";
    public string StudyR10Identifier => "R10";
    public string Bedroom4R11Identifier => "R11";
    public string ToyRoomR12Identifier => "R12";
    public string BackPorchR13Identifier => "R13";
    public string LaundryRoomR14Identifier => "R14";
    public string Bedroom3R15Identifier => "R15";
    public string Bedroom5R16Identifier => "R16";
    public string PlayRoomR17Identifier => "R17";
    public string GrandEntraceFY01Identifier => "FY01";
    public string TerracedGardenFY02Identifier => "FY02";
    public string RoseGardenFY03Identifier => "FY03";
    public string FormalLawnFY04Identifier => "FY04";
    public string PicnicGroundsFY05Identifier => "FY05";
    public string OrchardFY06Identifier => "FY06";
    public string ArboretumFY07Identifier => "FY07";
#endregion

    [SerializeField] List<RoomManager> roomsRenovated;
    [SerializeField] GameObject roof;
    [SerializeField] Transform houseDecorations;
    /// <summary>
    /// Backing field for CurrentRoom. It is read and written only through that property.
    /// </summary>
    RoomManager currentRoom;
    [SerializeField] ItemPlacement itemPlacement;
    /// <summary>
    /// Parent object whose child RoomManager components make up AllRooms and are searched by
    /// GetRoom.
    /// </summary>
    [SerializeField] Transform roomTransform;
    [SerializeField] Material lockedMaterial;
    [SerializeField] Material unlockedMaterial;
    /// <summary>
    /// Set by HideFurnitureOutsideRoom and cleared only by HideAllFurniture(true). It lets repeat
    /// reveals of the same room do nothing.
    /// </summary>
    RoomManager lastRevealedRoom;
    public StateMachine StateMachine { get; private set; }
    public DataController DataController { get; private set; }
    public bool ShowPassiveRewards { get; set; }
    
#region Debug Cat Candidates
    /// <summary>
    /// Set from the debug menu and read by PresentDailyRewards. The all-rewards flag stays set once
    /// on, while the next-reward flag is cleared after one use.
    /// </summary>
    private bool debugForceAllDailyRewards;
    private bool debugForceNextDailyReward;
#endregion

    /// <summary>
    /// Instance and DataController are assigned before the debug menu is set up and before the
    /// state machine is created and put into LoadingState.
    /// </summary>
    void Awake() {
        Instance = this;
        DataController = new DataController();
        MKAudioManager.PlayMusic("Background", Utils.SoundLibraries.Music, 1.0f, 1.0f, true, MKAudioManager.FadeTypes.FadeOutFadeIn);
        
        ShowSpecialDealPanel = true;
        ShowSpecialKolaDealPanel = true;
        ShowEventDealPanel = true;
        
        ConfigureDebugMenus();
        StateMachine = new StateMachine();
        StateMachine.ChangeState(new LoadingState());
    }
    
    /// <summary>
    /// Registers the debug menu entries by key. Each entry's delegate changes state or adds content
    /// and then closes the menu, except the IAP/event entry, which calls AddDebugRareCats directly
    /// and does not close it.
    /// </summary>
    void ConfigureDebugMenus() {
        DebugMenu.Instance.SetFunction(
            key: "HouseController_ForceAllDaily",
            description: "Force All Daily Rewards", 
            function: delegate {
                debugForceAllDailyRewards = true;
                DebugMenu.Instance.Close();
            }
        );
        DebugMenu.Instance.SetFunction(
            key: "HouseController_ForceNextDaily",
            description: "Force Next Daily Reward", 
            function: delegate {
                debugForceNextDailyReward = true;
                DebugMenu.Instance.Close();
            }
        );
        DebugMenu.Instance.SetFunction(
            key: "HouseController_AddHalloweenCatsAndFurniture",
            description: "Add Halloween Cats & Furniture",
            function: delegate {
                // These fixed ids are looked up through KittyManager by AddDebugCats, and the
                // furniture ids are matched by AddDebugFurniture.
                List<string> catIds = new List<string>();
                catIds.Add("P0001");
                catIds.Add("LE008");
                catIds.Add("LE009");
                catIds.Add("LE010");
                AddDebugCats(catIds);
                
                List<string> furnitureIds = new List<string>();
                furnitureIds.Add("00109a");
                furnitureIds.Add("00110a");
                furnitureIds.Add("00111a");
                furnitureIds.Add("00112a");
                AddDebugFurniture(furnitureIds);
                DebugMenu.Instance.Close();
            }
        );
        DebugMenu.Instance.SetFunction(
            key: "HouseController_AddChristmasCatsAndFurniture",
            description: "Add Christmas Cats & Furniture",
            function: delegate {
                List<string> catIds = new List<string>();
                catIds.Add("P0002");
                catIds.Add("P0003");
                catIds.Add("LE011");
                catIds.Add("LE012");
                catIds.Add("UR004");
                AddDebugCats(catIds);

                List<string> furnitureIds = new List<string>();
                furnitureIds.Add("00113a");
                furnitureIds.Add("00114a");
                furnitureIds.Add("00115a");
                furnitureIds.Add("00116a");
                furnitureIds.Add("00117a");
                furnitureIds.Add("00118a");
                AddDebugFurniture(furnitureIds);
                DebugMenu.Instance.Close();
            }
        );
        DebugMenu.Instance.SetFunction(
            key: "HouseController_AddAllIapSpecialEventCats",
            description: "Add all IAP/Event cats",
            function: AddDebugRareCats
        );
        DebugMenu.Instance.SetFunction(
            key: "HouseController_UnlockAllAvailableRooms",
            description: "Reno All Available Rooms", 
            function: delegate {                
                RenoAllUnlockedRooms();
                DebugMenu.Instance.Close();
            }
        );
        DebugMenu.Instance.SetFunction(
            key: "HouseController_FillTheHouseWithCats",
            description: "Fill The House With Cats", 
            function: delegate {
                // For each unlocked room, generates random cats and adds them until
                // GetTotalKittiesFromRoom reaches the room's TotalNumberOfCats. The count is read
                // again after each add.
                foreach(RoomManager room in AllUnlockedRooms()) {
                    
                    int totalKittiesInRoom = room.GetTotalKittiesFromRoom();
                    
                    while (totalKittiesInRoom < room.RoomKitties.TotalNumberOfCats) {
                            // Picks a gender uniformly from all enum values. The int overload of
                            // Random.Range excludes its maximum, so the index runs from 0 to
                            // Length - 1.
                            System.Array values = System.Enum.GetValues(typeof(KittyController.Gender));
                            KittyController.Gender randomGender = (KittyController.Gender)values.GetValue(UnityEngine.Random.Range(0, values.Length));

                            CustomKittyAttributes attributes = KittyGenerator.Instance.GenerateNewKittyAttributes(gender: randomGender);
                            GameObject kitty = KittyGenerator.Instance.LoadKitty(attributes);
                        
                            AddCat(kitty, room);
                        
                        totalKittiesInRoom = room.GetTotalKittiesFromRoom();
                    }
                }
                DebugMenu.Instance.Close();
            }
        );
        DebugMenu.Instance.SetFunction(
            key: "HouseController_Add50CatsToCollection",
            description: "Add 50 Cats To Collection", 
            function: delegate {
                // Adds 50 freshly generated cats to the collection only; none of them is spawned
                // or placed in a room.
                for(int i = 0; i < 50; i++) {
                    System.Array values = System.Enum.GetValues(typeof(KittyController.Gender));
                    KittyController.Gender randomGender = (KittyController.Gender)values.GetValue(UnityEngine.Random.Range(0, values.Length));

                    CustomKittyAttributes attributes = KittyGenerator.Instance.GenerateNewKittyAttributes(gender: randomGender);
                    
                    PlayerKitties.Instance.AddToCatCollection(attributes);
                }
                
                DebugMenu.Instance.Close();
            }
        );
    }
    
    /// <summary>
    /// Resolves each id to its kitty item and adds that item's attributes to the player's
    /// collection.
    /// </summary>
    void AddDebugCats(List<string> catIds) {
        foreach (string id in catIds) {
            PlayerKitties.Instance.AddToCatCollection(KittyManager.Instance.GetKittyItem(id).Attributes);
        }
    }
    
    /// <summary>
    /// Adds every kitty known to KittyManager to the collection, whatever its rarity.
    /// </summary>
    void AddDebugRareCats() {
        foreach (var kitty in KittyManager.Instance.Kitties) {
            PlayerKitties.Instance.AddToCatCollection(kitty.Attributes);
        }
    }
    
    /// <summary>
    /// Marks owned the first shop item whose ItemId equals each id. When no item matches,
    /// FirstOrDefault yields null.
    /// </summary>
    void AddDebugFurniture(List<string> furnitureIds) {
        foreach (string furnitureId in furnitureIds) {
            ItemManager.Instance.SetItemOwned(ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == furnitureId));
        }
    }

    void CreateAcceptedNamesList() {
        NamesManager nm = Resources.Load<NamesManager>("NamesManager");
        nm.FindProfanity();
    }

    /// <summary>
    /// Unity runs Start after the Awake of every active object in the scene, so LoadHouse runs
    /// after the singletons it calls have had their Awake.
    /// </summary>
    void Start() {
        LoadHouse();
    }

    /// <summary>
    /// Rebuilds roomsRenovated from the saved flags first, then loads lures, treats, cats and
    /// visiting quest cats. It clears the new flags, refreshes room states and badges, and finally
    /// defers the remaining setup to RunPostLoad.
    /// </summary>
    public void LoadHouse() {
        foreach (var room in AllRooms()) {
            // The Contains check keeps a room from being listed twice when the serialized list
            // already holds it or when LoadHouse runs again.
            if (GetRenovatedRoom(room.RoomNumber) && !roomsRenovated.Contains(room)) {
                roomsRenovated.Add(room);
            }
        }

        LuckySpinManager.Instance.CheckForFreeSpin();

        // Load Lures & Treats
        PlayerLures.Instance.LoadLures();
        PlayerTreats.Instance.LoadTreats();
        
        // Load Player Cats
        PlayerKitties.Instance.LoadCats();
        PlayerKitties.Instance.LoadVisitingQuestCats(); // load cats from visiting quests

        // Update & Save all loaded quest cats & items' whether they're new or not
        foreach (var kitty in PlayerKitties.Instance.CatCollection) {
            if (kitty == null) continue;
            if (kitty.isNew)
                kitty.isNew = false;
        }

        foreach (var item in ItemManager.Instance.ShopItems) {
            if (item == null) continue;
            if (item.IsNew)
                item.IsNew = false;
        }

        // Room states and badges are refreshed only after roomsRenovated has been rebuilt above.
        ConfigureRoomStatuses();
        foreach (var room in AllRooms()) {
            room.UpdateBadgeVisibility();
        }
        
        // Yard rewards, collection checks and the network state change run from this coroutine,
        // starting at the end of the current frame.
        StartCoroutine(RunPostLoad());
    }
    
    /// <summary>
    /// A daily reward is due when a check date has been saved before and at least one full day has
    /// passed since then. For example, a check 30 hours ago gives TotalDays 1.25 and shows the
    /// panel, while 20 hours gives about 0.83 and hides it. If no date was ever saved (MinValue),
    /// the panel stays hidden unless a debug flag is set.
    /// </summary>
    public void PresentDailyRewards() {
        bool daysPastSinceLastLogin = DataController.Instance.DailyRewardLastCheckDate.Value > DateTime.MinValue;
        bool exceededDailyRewardCheckDate = (DateTime.Now - DataController.Instance.DailyRewardLastCheckDate.Value).TotalDays >= 1;

        if ((daysPastSinceLastLogin && exceededDailyRewardCheckDate) || debugForceAllDailyRewards || debugForceNextDailyReward) {
            ShowDailyRewardsPanel = true;
            if (debugForceNextDailyReward) debugForceNextDailyReward = false;
        } else {
            ShowDailyRewardsPanel = false;
        }
    }

    /// <summary>
    /// The HUD banner is offered whenever it exists. The full panel opens only if the last
    /// special-offer check was a day or more ago; otherwise, if the state machine is in
    /// SpecialOfferState, that state's Exit is called instead.
    /// </summary>
    void ShowSpecialDeal (KittyItem kitty) {
        HUDPanel hudPanel = Singleton<PanelManager>.Instance.GetPanel<HUDPanel>();

        if(hudPanel.SpecialDealBanner != null && hudPanel.SpecialDealBanner.gameObject != null) {
            hudPanel.SpecialDealBanner.ShowOffer(kitty);
        }

        if ((DateTime.Now - DataController.Instance.SpecialOfferPanelLastCheckDate.Value).TotalDays < 1) {
            if (StateMachine.IsState(typeof(SpecialOfferState)))
                StateMachine.GetCurrentState().Exit();
        } else {
            var specialDealPanel = Singleton<PanelManager>.Instance.GetPanel<SpecialCatPanel>();
            if (specialDealPanel != null)
                specialDealPanel.ShowWithKitty(kitty);
        }
    }

    /// <summary>
    /// Stops as soon as Tipple is already in the collection; otherwise the offer is shown only if
    /// DataController allows it.
    /// </summary>
    public void CheckSpecialCatTippleOffer() {
        if (PlayerKitties.Instance.ContainsKitty(PlayerKitties.Instance.Tipple)) {
            MKLog.Log("CheckSpecialCatTippleOffer(): Tipple already added!", "red");
            return;
        }

        if (DataController.Instance.CanShowTippleOffer()) {
            ShowSpecialDeal(KittyManager.Instance.Tipple);
        }
    }

    /// <summary>
    /// The offer is available when the level differs from the last level at which it was seen and
    /// its target date is either unset or already past. For example, last seen 7, current level 8
    /// and an unset date gives true.
    /// </summary>
    bool KolaOfferAvailability(int level) {
        return (
            DataController.Instance.LastLevelSpecialCatKolaOfferSeen.Value != level && //avoids reseting if the player went up and down a level due to IAP Erasing.
           (DataController.Instance.SpecialCatKolaOfferTargetDate.Value == DateTime.MinValue || 
            DataController.Instance.SpecialCatKolaOfferTargetDate.Value < DateTime.Now
            )
        );
    }

    /// <summary>
    /// Does more than check: when the offer is available, it clears the target date and the shown
    /// flag, records the level and sets the Kola panel flag.
    /// </summary>
    public bool CanShowSpecialCatKolaOfferAgain(int level) {
        if (KolaOfferAvailability(level)) {
            DataController.Instance.SpecialCatKolaOfferTargetDate.Value = DateTime.MinValue;
            DataController.Instance.HasShownSpecialCatKolaOffer.Value = false;
            DataController.Instance.LastLevelSpecialCatKolaOfferSeen.Value = level;
            ShowSpecialKolaDealPanel = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A player below the minimum level never sees the offer. Above the maximum, the offer is
    /// blocked only once it has been shown. Because || short-circuits, CanShowKolaOffer is
    /// consulted only when the level-based reset did not happen.
    /// </summary>
    public void CheckSpecialCatKolaOffer() {
        if (PlayerKitties.Instance.ContainsKitty(PlayerKitties.Instance.Kola)) {
            MKLog.Log("CheckSpecialCatKolaOffer(): Kola already added!", "red");
            return;
        }

        // Check Minimum
        if (PlayerLevel.Instance.Level.Value < PlayerDataManager.Instance.IAP.SpecialKolaOfferMinLevel) {
            return;
        }

        // Check Maximum
        if (PlayerLevel.Instance.Level.Value > PlayerDataManager.Instance.IAP.SpecialKolaOfferMaxLevel && DataController.Instance.HasShownSpecialCatKolaOffer.Value) {
            return;
        }
        
        if(CanShowSpecialCatKolaOfferAgain(PlayerLevel.Instance.Level.Value) || DataController.Instance.CanShowKolaOffer()) {
            ShowSpecialDeal(KittyManager.Instance.Kola);
        }
    }

    /// <summary>
    /// Needs an active special event and a player level at or above that event's MinimumLevel
    /// before the event cat offer is shown.
    /// </summary>
    public void CheckEventCatOffer() {
        var specialEvent = SpecialEventManager.Instance.GetCurrentEvent();
        if (specialEvent == null) {
            return;
        }

        if (PlayerLevel.Instance.Level.Value < specialEvent.MinimumLevel) {
            return;
        }

        if (specialEvent != null) {
            ShowEventDeal(specialEvent.SpecialOfferPackageCat);
        }
    }

    /// <summary>
    /// Shows the event banner when it exists, and opens the event panel only if a day or more has
    /// passed since the last event-offer check. Unlike ShowSpecialDeal, it leaves the state machine
    /// alone when less time has passed.
    /// </summary>
    public void ShowEventDeal (KittyItem kitty) {
        HUDPanel hudPanel = Singleton<PanelManager>.Instance.GetPanel<HUDPanel>();
        if(hudPanel.EventDealBanner != null && hudPanel.EventDealBanner.gameObject != null) {
            hudPanel.EventDealBanner.ShowSpecialEventOffer(kitty);
        }
        
        if((DateTime.Now - DataController.Instance.SpecialEventOfferPanelLastCheckDate.Value).TotalDays >= 1)
        {

            var eventCatPanel = Singleton<PanelManager>.Instance.GetPanel<EventCatPanel>();
            if (eventCatPanel != null)
                eventCatPanel.ShowWithKitty(kitty);
        }
    }

    /// <summary>
    /// Waits for the end of the frame, so yard rewards, collection checks and the cat save run
    /// after the load frame has rendered. A second frame end passes before the network init state
    /// starts.
    /// </summary>
    IEnumerator RunPostLoad () {
        yield return new WaitForEndOfFrame();
        
        // Spawn Treasure Chests
        if(!LockdownManager.Instance.LockYardRewards && TreeRewardsManager.Instance.CanPresentTreeRewards()) {
            TreeRewardsManager.Instance.GenerateYardRewards();
        }
        
        VerifyCollection();
        PlayerKitties.Instance.SaveCats(false);

        yield return new WaitForEndOfFrame();

        StateMachine.ChangeState(new MKNetInitializeState());
    }
    
#region Kitties
    /// <summary>
    /// Returns visiting-quest cats to the collection once GiveawayQuestDuration hours have passed
    /// since their giveawayStart.
    /// </summary>
    public void CheckCatsFromGiveawayQuests()
    {
        List<CustomKittyAttributes> removedKitties = new List<CustomKittyAttributes>();

        foreach(CustomKittyAttributes kitty in PlayerKitties.Instance.KittiesOnVisitingQuests) {
            TimeSpan timeElapsed = DateTime.Now - (DateTime)kitty.giveawayStart;

            if(timeElapsed.TotalHours >= PlayerDataManager.Instance.Quests.GiveawayQuestDuration) {
                PlayerKitties.Instance.AddToCatCollection(kitty);
                removedKitties.Add(kitty);
            }
        }

        // Finished cats are removed only after the first loop ends, so the list is not changed
        // while it is being enumerated. The visiting list is saved even when no cat finished.
        foreach(CustomKittyAttributes kitty in removedKitties) {
            PlayerKitties.Instance.KittiesOnVisitingQuests.Remove(kitty);
        }
        
        PlayerKitties.Instance.SaveVisitingQuestCats();
    }

    float stateMachineUpdateTimer;

    /// <summary>
    /// Adds deltaTime each frame until the timer reaches 0.3, then ticks the state machine and
    /// resets to zero. The ticking frame adds no time and any excess above 0.3 is dropped, so at 60
    /// fps a tick comes roughly every 19 to 20 frames.
    /// </summary>
    void Update() {
        if(stateMachineUpdateTimer >= 0.3f) {
            StateMachine.Update();
            stateMachineUpdateTimer = 0.0f;
        } else {
            stateMachineUpdateTimer += Time.deltaTime;
        }
    }
#endregion

#region Cat Collection
    /// <summary>
    /// Removes the scene object of any collection cat that is found in a renovated room but has
    /// placed set to false. Cats marked placed that have no object are not spawned here.
    /// </summary>
    void VerifyCollection() {
        GameObject cat;

        foreach (var kitty in PlayerKitties.Instance.CatCollection) {
            if (kitty == null) continue;
            cat = FindCatInRooms(kitty.catId);

            if (cat != null && !kitty.placed) {
                RemoveCat(cat.GetComponent<KittyController>(), false);
            }
        }
    }
#endregion

#region Locations Visited
    /// <summary>
    /// Reads and writes DataController's locationsVisited entries, indexed by location name.
    /// </summary>
    public bool GetLocationVisited(string locationName) {
        return DataController.Instance.locationsVisited[locationName].Value;
    }

    public void SetLocationVisited(string locationName, bool visited = true) {
        DataController.Instance.locationsVisited[locationName].Value = visited;
    }
#endregion

#region Renovations
    /// <summary>
    /// Asks every room to refresh its own renovated status.
    /// </summary>
    public void ConfigureRoomStatuses () {
        foreach (var node in AllRooms()) {
            node.CheckRenovatedStatus();
        }
    }

    public bool GetRenovatedRoom (string roomNumber) {
        return renovatedRoomsDict[roomNumber].Value;
    }

    /// <summary>
    /// isNew is captured before the flag is written, so onRoomRenovated fires only on a room's
    /// first renovation, while the analytics report, list update and story trigger run on every
    /// call.
    /// </summary>
    public void SetRenovatedRoom (string roomNumber) {
        bool isNew = !renovatedRoomsDict[roomNumber].Value;
        
        renovatedRoomsDict[roomNumber].Value = true;

        // Room age is the difference from the values recorded at renovation start. For example,
        // DaysPlayed 12 with a recorded 9 reports 3 days; an entry never recorded stays 0 and
        // reports the full DaysPlayed.
        int roomAge = SessionManager.DaysPlayed - renovateStartPlayerAgeDict[roomNumber].Value;
        int roomSessions = SessionManager.SessionCount - RenovateStartPlayerSessionsDict[roomNumber].Value;
        Dictionary<string, object> args = new Dictionary<string, object> { { "room_age_days", roomAge }, { "room_age_sessions", roomSessions } };
        MKAnalytics.ReportKittyEvent("room_renovated", args);

        RoomManager room = GetRoom(roomNumber);
        if (room != null) {
            roomsRenovated.Add(room);
            room.CheckRenovatedStatus();
        }
        
        if(isNew && onRoomRenovated != null) {
            onRoomRenovated(roomNumber);
        }

        // The living room is the one room that skips the reveal popup.
        if(roomNumber != LivingRoomR01Identifier) {
            room.ShowRevealPopup();
        }
        
        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.RoomRenovated);
    }

    /// <summary>
    /// Renovates each unlocked room that is not yet renovated, so each one fires onRoomRenovated
    /// and the reveal flow.
    /// </summary>
    void RenoAllUnlockedRooms() {
        foreach (var room in AllUnlockedRooms()) {
            if (!room.IsRenovated) {
                SetRenovatedRoom(room.RoomNumber);
            }
        }
    }

    /// <summary>
    /// Only three rooms have a hero cat. The character's enum name picks the kitty item whose
    /// IntroductionTerm is used for the dialogue; any other room shows nothing.
    /// </summary>
    public void RoomIntroduction(string roomNumber) {
        DialoguePanel.DialogueCharacters? heroCharacter = null;

        if (roomNumber == MasterBedroomR02Identifier) {
            heroCharacter = DialoguePanel.DialogueCharacters.Boots;
        } else if (roomNumber == TerracedGardenFY02Identifier) {
            heroCharacter = DialoguePanel.DialogueCharacters.Custard;
        } else if (roomNumber == BallroomR04Identifier) {
            heroCharacter = DialoguePanel.DialogueCharacters.Taco;
        }

        if(heroCharacter != null) {
            WelcomeHeroCat(heroCharacter.Value, KittyManager.Instance.GetKittyItemWithName(heroCharacter.Value.ToString()).IntroductionTerm);
        }
    }
    
    public System.DateTime GetRenovationStartTime(string roomNumber) 
    {
        return renovateStartTimeDict[roomNumber].Value;
    }

    /// <summary>
    /// Stores the local time and then lets the room refresh its status, so the room picks up the
    /// new start time at once.
    /// </summary>
    public void SetRenovationStartTime(string roomNumber) 
    {
        renovateStartTimeDict[roomNumber].Value = DateTime.Now;

        RoomManager room = GetRoom(roomNumber);
        if (room != null) room.CheckRenovatedStatus();
    }

    /// <summary>
    /// Shows the translated introduction with a neutral expression and an empty completion
    /// callback, and only when the dialogue panel can be found.
    /// </summary>
    void WelcomeHeroCat (DialoguePanel.DialogueCharacters character, string introductionTerm) {
        var dialoguePanel = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
        if (dialoguePanel != null) {
            dialoguePanel.ShowDialogue(character, new DialogueComponent { text = Translation.Get(introductionTerm), term = introductionTerm, expression = DialoguePanel.Expressions.Neutral }, delegate { });
        }
    }
#endregion

#region Kitties
    /// <summary>
    /// Does nothing for a null object or one without a KittyController. The given attributes
    /// replace the controller's only when not null. Room is assigned even when null, and in that
    /// case only the agent is enabled.
    /// </summary>
    public void AddCat(GameObject cat, RoomManager node, CustomKittyAttributes attributes = null) {
        if (cat == null) return;

        var controller = cat.GetComponent<KittyController>();
        if (controller == null) return;

        if (attributes != null)
            controller.Attributes = attributes;

        controller.Room = node;
        if (node != null) {
            node.RoomKitties.EnterRoom (controller);
            // Reparenting keeps the world position. The area mask is set before the random
            // position is sampled, so sampling uses this room's mask; the agent stays disabled
            // while the transform moves and is enabled afterwards.
            cat.transform.SetParent (node.transform, true);
            controller.NavMeshAgent.areaMask = node.NavMeshMask;
            controller.NavMeshAgent.enabled = false;
            cat.transform.position = GetRandomPositionInRoomForCat(node, controller);
        }
        
        controller.NavMeshAgent.enabled = true;
    }

    /// <summary>
    /// Offsets the room bounds' center by up to maxDistance on X and Z, then snaps to the nav mesh
    /// within 1 unit using the cat's area mask. For example, center (10,0,4) with offsets (3,-2)
    /// samples near (13,0,2), and if no mesh lies within 1 unit, the center itself is returned.
    /// </summary>
    public Vector3 GetRandomPositionInRoomForCat (RoomManager room, KittyController cat, float maxDistance = 5.0f) {
        Vector3 newPos = room.GetBounds(false).center + new Vector3(UnityEngine.Random.Range(-maxDistance, maxDistance), 0.0f, UnityEngine.Random.Range(-maxDistance, maxDistance));
        NavMeshHit hit;

        if (NavMesh.SamplePosition(newPos, out hit, 1.0f, cat.NavMeshAgent.areaMask)) {
            return hit.position;
        }

        return room.GetBounds(false).center;
    }

    /// <summary>
    /// Uses the given room, or else the room stored in the attributes. It records that room and
    /// placed = true and saves before spawning. Non-common cats are spawned through their
    /// KittyManager rig, and common ones are generated and placed through AddCat. The camera focus
    /// coroutine runs on MasterCamera.
    /// </summary>
    public GameObject AddKitty (CustomKittyAttributes attributes, RoomManager room = null) {
        RoomManager nodeToUse = room != null ? room : Instance.GetRoom(attributes.roomNumber);
        attributes.roomNumber = nodeToUse.RoomNumber;
        attributes.placed = true;
        
        PlayerKitties.Instance.SaveCats(false);

        if (attributes.rarity != KittyController.Rarity.Common) {
            var kitty = KittyManager.Instance.GetKittyItem(attributes.catId);
            var newKitty = kitty.AddKittyRig(room);

            if (newKitty != null) {
                MasterCamera.Instance.StartCoroutine(SetCamNode(newKitty));
            }
            
            return newKitty;
        }

        var loadedKitty = KittyGenerator.Instance.LoadKitty(attributes);

        // add cat as a gameobject
        AddCat(loadedKitty, nodeToUse, attributes);

        if (loadedKitty != null) {
            MasterCamera.Instance.StartCoroutine(SetCamNode(loadedKitty));
        }

        return loadedKitty;
    }

    /// <summary>
    /// Waits one frame end so the spawned cat exists in the scene before the kitty camera looks up
    /// its controller among the children.
    /// </summary>
    IEnumerator SetCamNode(GameObject newKitty) {
        if (newKitty == null) {
            yield break;
        }

        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterKittyCam(newKitty.GetComponentInChildren<KittyController>());
    }

    /// <summary>
    /// If the camera is following this cat, it returns to the room first. The cat then leaves its
    /// room's list before its object is destroyed, so the controller's Room must be set.
    /// </summary>
    public void RemoveCat (KittyController kittyController, bool instant = false) {
        if (kittyController == null) return;

        if (MasterCamera.Instance.CurrentKittyCamKitty == kittyController) {
            MasterCamera.Instance.ReturnToRoom(instant);
        }

        kittyController.Room.RoomKitties.LeaveRoom(kittyController);
        Destroy(kittyController.gameObject);
    }

    /// <summary>
    /// False for a null cat, for a room outside roomsRenovated, or when the room's total equals or
    /// exceeds TotalNumberOfCats. For example, 4 cats in a room for 4 gives false.
    /// </summary>
    public bool RoomAvailableToAddCat(CustomKittyAttributes kitty, RoomManager room) {
        if (kitty == null) return false;

        if (!RoomsRenovated.Contains(room)) return false;

        int totalKittiesInRoom = room.GetTotalKittiesFromRoom();
        if (totalKittiesInRoom >= room.RoomKitties.TotalNumberOfCats) return false;

        return true;
    }
#endregion

#region Rooms
    /// <summary>
    /// Builds a new list from the RoomManagers under roomTransform. GetComponentsInChildren without
    /// includeInactive returns only active objects, so inactive rooms are left out.
    /// </summary>
    public List<RoomManager> AllRooms () {
        List<RoomManager> nodes = new List<RoomManager>();

        foreach (var node in roomTransform.GetComponentsInChildren<RoomManager>()) {
            nodes.Add(node);
        }

        return nodes;
    }
    
    /// <summary>
    /// Each room is tested with IsRoomLocked, which looks the room up again by number.
    /// </summary>
    public List<RoomManager> AllUnlockedRooms () {
        List<RoomManager> nodes = new List<RoomManager>();

        foreach (var node in AllRooms()) {
            if (!IsRoomLocked(node.RoomNumber)) {
                nodes.Add(node);
            }
        }

        return nodes;
    }

    /// <summary>
    /// Returns the first active room whose number equals the key with an ordinal comparison, or
    /// null when none matches.
    /// </summary>
    public RoomManager GetRoom (string key) {
        return roomTransform.GetComponentsInChildren<RoomManager>().FirstOrDefault(x => x.RoomNumber.Equals(key));
    }

    public KittyController FindJudeInTutorialRoom () {
        return tutorialRoom != null ? tutorialRoom.Jude : null;
    }

    /// <summary>
    /// Only rooms in roomsRenovated are searched, and cats without attributes are skipped.
    /// </summary>
    public GameObject FindCatInRooms (string catId) {
        foreach (var room in roomsRenovated) {
            foreach (var cat in room.RoomKitties.KittiesInRoom) {
                if (cat.Attributes != null && cat.Attributes.catId == catId) { return cat.gameObject; }
            }
        }

        return null;
    }

    /// <summary>
    /// Compares the count of cats in KittiesInRoom with the room's capacity; a missing room gives
    /// false.
    /// </summary>
    public bool CanAddKitty (string roomNumber) {
        RoomManager node = GetRoom(roomNumber);

        if (node == null) {
            return false;
        }
        return node.RoomKitties.KittiesInRoom.Count < node.RoomKitties.TotalNumberOfCats;
    }

    /// <summary>
    /// A missing room counts as locked, and meeting the cat-level requirements unlocks a room
    /// outright. Otherwise AllLevelData is walked in order, so it must run in ascending level
    /// order. For example, at player level 5, a room unlocked at level 4 is found before the level
    /// 6 entry and is unlocked, while one at level 7 hits level 6 first and stays locked.
    /// </summary>
    public bool IsRoomLocked (string roomNumber) {
        RoomManager node = GetRoom(roomNumber);
        if (node == null) {
            return true;
        }

        bool canUnlockRoomWithCatLevels = false;

        if (node.catLevelUnlock.Count > 0) {
            canUnlockRoomWithCatLevels = node.CanUnlockRoomWithCatLevels();
        }

        if (canUnlockRoomWithCatLevels)
            return false;

        foreach (PlayerLevel.LevelData data in PlayerLevel.Instance.AllLevelData) {
            if (data.level > PlayerLevel.Instance.Level) {
                return true;
            }

            if (data.roomUnlock == roomNumber) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Needs both a matching active room and the saved renovated flag.
    /// </summary>
    public bool IsRoomRenovated (string roomNumber) {
        RoomManager node = GetRoom(roomNumber);
        if (node == null) {
            return false;
        }

        return GetRenovatedRoom(roomNumber);
    }

    void RevealCatsForRoom (bool reveal, RoomManager room) {
        List<KittyController> kitties = new List<KittyController>();
        kitties = room.RoomKitties.KittiesInRoom;

        foreach (var kitty in kitties) {
            if (reveal) {
                kitty.ShowCat();
            } else {
                kitty.HideCat();
            }
        }
    }

    /// <summary>
    /// Hides cats in every room except the given one, whose cats keep their current visibility.
    /// Passing null hides them all.
    /// </summary>
    public void HideAllCats (RoomManager room = null) {
        foreach (var node in AllRooms()) {
            if (room != null && room == node) continue;
            RevealCatsForRoom (false, node);
        }
    }

    /// <summary>
    /// Unlike HideAllCats, this also shows the given room's cats explicitly.
    /// </summary>
    public void HideCatsOutsideRoom (RoomManager room) {
        HideAllCats(room);
        RevealCatsForRoom (true, room);
    }
    
    public RoomManager FindRoomWithCat(string catID) {
        foreach(var room in roomsRenovated) {
            if(room.IsCatInRoom(catID)) {
                return room;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Switches renderers for each loaded, non-null item without unloading it. A null room is
    /// ignored.
    /// </summary>
    void RevealFurnitureForRoom (RoomManager room, bool reveal) {
        List<FurnitureItem> items = new List<FurnitureItem>();

        if (room == null) { return; }

        items = room.RoomFurniture.LoadedItems;

        foreach (var item in items) {
            if (item != null) {
                item.SetRenderersActive(reveal);
            }
        }
    }

    public void HideAllFurniture(bool setLastRevealedRoomToNull = false) {
        foreach (var node in AllRooms()) {
            RevealFurnitureForRoom(node, false);
        }

        if (setLastRevealedRoomToNull)
            lastRevealedRoom = null;
    }

    /// <summary>
    /// Acts only when the room differs from lastRevealedRoom, so repeated calls for the same room
    /// do nothing.
    /// </summary>
    public void HideFurnitureOutsideRoom (RoomManager room) {
        if (lastRevealedRoom != room) {
            HideAllFurniture();
            RevealFurnitureForRoom (room, true);
            lastRevealedRoom = room;
        }
    }
    
    public void RemoveTransparency () {
        foreach (var node in AllRooms()) {
            foreach(var item in node.RoomFurniture.LoadedItems) {
                item.SetTransparent(false);
            }
        }
    }

    public void DisableAllInfoPanels () {
        foreach (var node in AllRooms()) {
            RevealInfoPanelForRoom (node, false);
        }
    }

    /// <summary>
    /// Revealing calls FadePanel(1.0f) and enables the treat button only when the room has cats and
    /// checkForBuffs is positive; otherwise the button keeps its previous state. Hiding calls
    /// FadePanel(0.5f) and always disables the button.
    /// </summary>
    void RevealInfoPanelForRoom (RoomManager room, bool reveal) {
        if (room == null) { return; }

        if (reveal) {
            room.RoomInfoPanel.FadePanel(1.0f);

            // Check for treats on the cats.
            if (room.RoomKitties.KittiesInRoom.Count > 0 && room.RoomInfoPanel.checkForBuffs() > 0) {
                room.RoomInfoPanel.TreatButton.Interactable = true;
            }
        } else {
            room.RoomInfoPanel.FadePanel(0.5f);
            room.RoomInfoPanel.TreatButton.Interactable = false;
        }
    }

    public void DisableInfoPanelsOutsideRoom (RoomManager room) {
        DisableAllInfoPanels();
        RevealInfoPanelForRoom (room, true);
    }
#endregion
    
#region Visiting Cats
    /// <summary>
    /// Where is deferred and reruns against CatCollection on every enumeration. CheckVisitingCats
    /// therefore snapshots it with ToList before any removal.
    /// </summary>
    public IEnumerable<CustomKittyAttributes> GetVisitingCats() {
        return PlayerKitties.Instance.CatCollection.Where(x => x != null && x.isVisiting);
    }

    /// <summary>
    /// Removes each visiting cat once VisitingCatDuration minutes have passed since its
    /// visitingStart, lifting its UI locks first.
    /// </summary>
    public void CheckVisitingCats() {
        var visitingCats = GetVisitingCats().ToList();
        if (visitingCats == null) return;

        CustomKittyAttributes visitingKitty;
        DateTime visitingTime;

        // Iterating backwards so that removing cats doesn't disturb the iteration.
        for (var i = visitingCats.Count - 1; i >= 0; i--) {
            visitingKitty = visitingCats[i];
            if (visitingKitty == null) continue;
            
            visitingTime = (DateTime)visitingKitty.visitingStart;

            if ((DateTime.Now - visitingTime).TotalMinutes >= PlayerDataManager.Instance.House.VisitingCatDuration) {
                KittySpawner.Instance.LiftVisitingKittyUILocks(visitingKitty);
                RemoveVisitingCat(visitingKitty);
            }
        }
    }

    /// <summary>
    /// Unlocks the camera, then clears isVisiting on the collection entry with the same catId and
    /// removes it. Nothing is removed when no entry matches.
    /// </summary>
    void RemoveVisitingCat(CustomKittyAttributes kitty) {
        MasterCamera.Instance.LockCamera = false;

        CustomKittyAttributes attributes = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == kitty.catId);
        if(attributes != null) {
            attributes.isVisiting = false;
            PlayerKitties.Instance.RemoveCatFromCollection(attributes);
        }
    }

    /// <summary>
    /// Walks from the end, so the indices still to be visited stay valid if removing a cat shrinks
    /// the collection.
    /// </summary>
    void RemoveVisitingCats () {
        CustomKittyAttributes kitty;
        for (var i = PlayerKitties.Instance.CatCollection.Count - 1; i >= 0; i--) {
            kitty = PlayerKitties.Instance.CatCollection[i];
            if (kitty == null) continue;

            if (kitty.isVisiting) {
                Debug.LogFormat("___ REMOVING KITTY: {0}", kitty.GeneratedOrUserDefinedName);
                PlayerKitties.Instance.RemoveCatFromCollection(kitty);
            }
        }
    }

#endregion

#region Room Selector
    /// <summary>
    /// Takes the cat out of the scene and marks it unplaced before opening the selector. Confirming
    /// places it in the chosen room, and cancelling puts it back in the room stored in its
    /// attributes.
    /// </summary>
    public void RoomSelection(CustomKittyAttributes kitty) {
        MasterCamera.Instance.ReturnToPan();
        RemoveKitty(kitty);

        SelectRoom(kitty,
            delegate (RoomManager room) {
                AddKitty(kitty, room);
            },
            delegate {
                AddKitty(kitty, GetRoom(kitty.roomNumber));
            }
        );
    }

    /// <summary>
    /// Sets the panel up for this cat, wires its collection button to open the cat collection, and
    /// sets the confirm and cancel delegates.
    /// </summary>
    public void SelectRoom (CustomKittyAttributes kitty, RoomSelectorPanel.OnConfirmDelegate confirmDelegate, RoomSelectorPanel.OnCancelDelegate cancelDelegate = null) {
        var selectorPanel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>();

        if (selectorPanel != null) {
            selectorPanel.ConfigureWithCollection(kitty);
            selectorPanel.SetCollectionDelegate(
                delegate {
                    var collectionPanel = Singleton<PanelManager>.Instance.GetPanel<InventoryCatCollectionPanel>();
                    if (collectionPanel != null) collectionPanel.ConfigureWithType(InventoryCatCollectionPanel.CollectionType.Collection);
                }
            );
            selectorPanel.SetConfirmDelegate(confirmDelegate, cancelDelegate);
        }
    }

    /// <summary>
    /// The unplaced state is saved even when no scene object is found for the cat.
    /// </summary>
    public void RemoveKitty (CustomKittyAttributes kitty) {
        if (kitty != null) {
            var catObject = FindCatInRooms(kitty.catId);
            var cat = catObject != null ? catObject.GetComponent<KittyController>() : null;

            kitty.placed = false;
            PlayerKitties.Instance.SaveCats(false);

            if (cat != null) RemoveCat(cat);
        }
    }

    public void SwapFurnitureRoomSelection (FurnitureItem item, RoomSelectorPanel.OnConfirmDelegate onConfirm, RoomSelectorPanel.OnCancelDelegate onCancel) {
        MKLog.Log ("ROOM SELECTION FOR ITEM: " + item);
        MasterCamera.Instance.ReturnToPan();

        var selectorPanel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>();

        if (selectorPanel != null) {
            selectorPanel.ConfigureWithShop(item.Data);
            selectorPanel.SetConfirmDelegate(onConfirm, onCancel);
        }
    }

    /// <summary>
    /// Must run as a coroutine. It waits two frame ends before and after entering the furniture
    /// camera, then clears any completion delegate, starts placement and hides the store and
    /// inventory panels.
    /// </summary>
    public IEnumerator PlaceFurnitureItem (RoomManager room, ShopFurnitureItem item) {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterFurnitureCam(room);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        ItemPlacement.Instance.SetCompletionDelegate(null);
        ItemPlacement.Instance.PlaceFurnitureItem(item);

        Singleton<PanelManager>.Instance.HidePanel(typeof(StorePanel));
        Singleton<PanelManager>.Instance.HidePanel(typeof(InventoryPanel));
    }
#endregion

    /// <summary>
    /// Drops all visiting cats from the collection when the app quits.
    /// </summary>
    void OnApplicationQuit () {
        RemoveVisitingCats();
    }

    /// <summary>
    /// Resuming from pause and regaining focus both enter PassiveRewardsState, so an event that
    /// fires both changes the state twice.
    /// </summary>
    void OnApplicationPause (bool paused) {
        if (!paused) {
            StateMachine.ChangeState(new PassiveRewardsState());
        }
    }

    void OnApplicationFocus (bool focus) {
        if (focus) {
            StateMachine.ChangeState(new PassiveRewardsState());
        }
    }

    /// <summary>
    /// Clearing Instance here means code that reads it after this object is destroyed gets null.
    /// </summary>
    void OnDestroy () {
        Instance = null;
    }

    public delegate void FoundDelegate ();

    /// <summary>
    /// Called with the number of a room that has just been renovated for the first time.
    /// </summary>
    public delegate void RoomRenovatedDelegate(string roomID);
}
