/*
 * Holds the player's cat collection, a list of CustomKittyAttributes, and keeps it in step with
 * prefs storage and the cats spawned in the house. The list loads lazily from prefs JSON on first
 * access to CatCollection. LoadCats then repairs the loaded data (duplicates, hero rarity, stale
 * exploring flags, missing cats, zero levels) and spawns a rig or model for each cat that should
 * be in a room. Every addition or removal goes through AddToCatCollection or
 * RemoveCatFromCollection, which save at once; SaveCats refuses to write a list shorter than the
 * last saved count unless told to. Hero and purchased special cats are added through helpers that
 * add the cat, report analytics and may show a dialogue, and the query methods count owned and
 * findable cats by rarity.
 */
using TorvaRa;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerKitties : MonoBehaviour
{
    /// <summary>
    /// Prefs key under which the whole collection is stored as one JSON array.
    /// </summary>
    private const string prefsKey = "PlayerKitties_Collection";

    #region PlayerPrefs
    /// <summary>
    /// Prefs key for the size of the collection at its last successful save, which SaveCats uses as
    /// its lower bound.
    /// </summary>
    private const string collectionCountKey = "PlayerKitties_CollectionCount";
    #endregion

    #region Collection Variables
    /// <summary>
    /// Backing list for CatCollection; it may already hold serialized entries before loading, and
    /// ForceLoadPlayerCats merges those into the loaded list.
    /// </summary>
    [SerializeField] private List<CustomKittyAttributes> catCollection;
    /// <summary>
    /// Set before the first load runs, so any CatCollection access made during that load returns
    /// the list being built instead of loading again.
    /// </summary>
    bool catCollectionInitialized = false;

    /// <summary>
    /// Count of cats at the last save or load; RemoveCatFromCollection and RemoveDuplicateCats
    /// lower it so that a smaller list can still be saved.
    /// </summary>
    private int collectionCount;
    #endregion

    /// <summary>
    /// Checked once by LoadCats, which regenerates every cat's image and then clears it.
    /// </summary>
    public static bool needsImageRegen = false;

    #region Special Prefs Keys
    private const string adoptedPrefsKey = "PlayerKitties_Adopted";
    /// <summary>
    /// Null until LoadAdoptedCats runs, which replaces it with a new list even when nothing is
    /// stored.
    /// </summary>
    public List<CustomKittyAttributes> AdoptedCollection;

    private const string visitingQuestPrefsKey = "PlayerKitties_VisitingQuest";
    /// <summary>
    /// Null until LoadVisitingQuestCats runs; stored under its own prefs key, apart from the main
    /// collection.
    /// </summary>
    public List<CustomKittyAttributes> KittiesOnVisitingQuests;
    #endregion

    private const string specialCatAddedToCollectionText = "You can find your new special cat, {name}, in your cat collection\n<size=100><sprite name=\"CatButton\"></size>";

    private const string catCollectionTestPrefsKey = "TEST_CatCollection";

    // Shared dialogue terms
    string SpecialCatAddedToCollectionTerm => "IAP/PlayerKitties/SpecialCatAddedToCollection";
    /// <summary>
    /// The dialogue text is looked up by translation term on each access; callers fill its {name}
    /// and {catButtonSprite} keywords.
    /// </summary>
    string SpecialCatAddedToCollectionText => Translation.Get( SpecialCatAddedToCollectionTerm);

    /// <summary>
    /// Set by the first Awake only; later instances leave it unchanged.
    /// </summary>
    public static PlayerKitties Instance { get; private set; }

    public List<CustomKittyAttributes> CatCollection
    {
        get
        {
            // The flag is set before ForceLoadPlayerCats because that load reaches CatCollection
            // again through AddJudeCheck and AddToCatCollection; setting it afterwards would
            // recurse.
            if ( ! catCollectionInitialized)
            {
                catCollectionInitialized = true;
                ForceLoadPlayerCats();
            }

            return catCollection;
        }
        // Replaces the list without saving and without touching collectionCount.
        set {catCollection = value;}
    }

    /// <summary>
    /// A cat can explore only when it is not already exploring, is placed, and is not a hero; both
    /// membership checks use List.Contains on CatCollection.
    /// </summary>
    public static bool CatIsAvailableToExplore( CustomKittyAttributes attributes)
    {
        if ( ! Instance.IsExploring( attributes) && Instance.IsPlaced(attributes) &&
            attributes.rarity != KittyController.Rarity.Hero)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a new filtered list on each access.
    /// </summary>
    public List<CustomKittyAttributes> CatsAvailableForExploration =>
        CatCollection.Where(CatIsAvailableToExplore).ToList();

    public delegate void AddFurnitureDelegate();
    /// <summary>
    /// Set by AddChristmasCats to the delegate it was given, which may be null.
    /// </summary>
    public AddFurnitureDelegate addFurnitureDelegate = null;


    /// <summary>
    /// Raised by OnSpecialIAPKittyAdded after the special-offer UI has been updated.
    /// </summary>
    public event System.Action<KittyItem> onSpecialCatAddedToCollection;


    /// <summary>
    /// Created in Awake on the same prefs key that CatCollectionTest checks before generating cats.
    /// </summary>
    public ObservablePrefBool IsCatCollectionTestLoaded { get; set; }

    #region Hero Cats
    /// <summary>
    /// Builds a new list on each access, keeping collection order and leaving out Hero rarity.
    /// </summary>
    public List<CustomKittyAttributes> CollectionWithoutHeroCats
    {
        get
        {
            List<CustomKittyAttributes> result = new List<CustomKittyAttributes>();
            foreach (CustomKittyAttributes kitty in CatCollection)
            {
                if (kitty.rarity != KittyController.Rarity.Hero)
                {
                    result.Add(kitty);
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Builds a new list on each access from cats whose IsInHouse is true; GetHomeCount counts from
    /// it.
    /// </summary>
    public List<CustomKittyAttributes> CatCollectionInHouse
    {
        get
        {
            List<CustomKittyAttributes> result = new List<CustomKittyAttributes>();
            foreach (CustomKittyAttributes kitty in CatCollection)
            {
                if (kitty.IsInHouse)
                {
                    result.Add(kitty);
                }
            }
            return result;
        }
    }

    #endregion Hero Cats
    #region Hero Cat Identifiers
    /// <summary>
    /// Fixed catalogue ids for hero and special cats; RunSpecialToHeroConversionFix and LoadCats
    /// compare against some of them.
    /// </summary>
    public string JudeIdentifier => "S0000";
    public string BootsIdentifier => "S1000";
    public string CustardIdentifier => "S2000";
    public string TacoIdentifier => "S3000";
    public string SirHerbertSherbetIdentifier => "R0004";
    public string TippleIdentifier => "R0011";
    public string KolaIdentifier => "LE005";
    public string NosfurratuIdentifier => "P0001";
    public string JinxyIdentifier => "LE008";
    public string MerlinTheWiseIdentifier => "LE009";
    public string SkellyTheThirdIdentifier => "LE010";
    public string MrsPawsIdentifier => "LE011";
    public string FrostyIdentifier => "LE012";
    public string RudolphIdentifier => "P0002";
    public string SantaPawsIdentifier => "P0003";
    public string SnowyIdentifier => "UR004";
    #endregion

    /// <summary>
    /// Each of these searches the collection on every access and returns null when the player does
    /// not own that cat.
    /// </summary>
    public CustomKittyAttributes Jude => GetCat(JudeIdentifier);
    public CustomKittyAttributes Tipple => GetCat(TippleIdentifier);
    public CustomKittyAttributes Kola => GetCat(KolaIdentifier);
    public CustomKittyAttributes SirHerbertSherbet => GetCat(SirHerbertSherbetIdentifier);
    public CustomKittyAttributes Nosfurratu => GetCat(NosfurratuIdentifier);
    public CustomKittyAttributes Jinxy => GetCat(JinxyIdentifier);
    public CustomKittyAttributes MerlinTheWise => GetCat(MerlinTheWiseIdentifier);
    public CustomKittyAttributes SkellyTheThird => GetCat(SkellyTheThirdIdentifier);
    public CustomKittyAttributes Rudolph => GetCat(RudolphIdentifier);
    public CustomKittyAttributes Frosty => GetCat(FrostyIdentifier);
    public CustomKittyAttributes MrsPaws => GetCat(MrsPawsIdentifier);
    public CustomKittyAttributes SantaPaws => GetCat(SantaPawsIdentifier);

    /// <summary>
    /// The sprite is looked up again on each access.
    /// </summary>
    public Sprite UnknownSilhouette => SpriteLookup.GetResourceSprite("UnfoundCats/Silhouette Unknown");

    public CustomKittyAttributes SelectedKitty { get; set; }

    /// <summary>
    /// Returns the first entry with a matching catId, or null; if duplicates remain, later copies
    /// are never returned.
    /// </summary>
    public CustomKittyAttributes GetCat(string id)
    {
        return CatCollection.FirstOrDefault(x => x.catId == id);
    }


    void Update()
    {
    }

    public void CatCollectionTest( int count)
    {
        // Runs at most once: it returns as soon as the test prefs key exists.
        if (MKPlayerPrefs.HasKey(catCollectionTestPrefsKey))
            return;

        IsCatCollectionTestLoaded.Value = true;
        Debug.LogErrorFormat("CatCollectionTest: loading {0} cats", count);

        CustomKittyAttributes atts;
        RoomManager CurrentRoom = HouseController.Instance.DefaultRoom;
        System.Array values = System.Enum.GetValues(typeof(KittyController.Gender));
        for ( int i = 0; i < count; i ++)
        {
            // Random.Range with integer bounds excludes the maximum, so the index runs from 0 to
            // Length - 1 and each gender can be picked.
            KittyController.Gender random = (KittyController.Gender)values.GetValue(Random.Range(0, values.Length));
            atts = KittyGenerator.Instance.GenerateNewKittyAttributes( random, CurrentRoom.RoomNumber);
            atts.SetVisiting( false);
            atts.roomNumber = CurrentRoom.RoomNumber;
            // Saves once per generated cat rather than once after the loop.
            SaveCats(false);
        }
    }

    #region Cat Collection High Level
    void Awake()
    {
        // A second instance returns here without registering the debug entry or creating the test
        // pref.
        if (Instance != null)
            return;

        Instance = this;

        // Debug menu entry that spawns a cat through KittySpawner and then closes the menu.
        DebugMenu.Instance.SetFunction( "PlayerKitties_AddCat", "Add Cat", delegate()
        {
            KittySpawner.Instance.AddCat(true, true);
            DebugMenu.Instance.Close();
        });

        // debug for cat collection test
        IsCatCollectionTestLoaded = new ObservablePrefBool(catCollectionTestPrefsKey, false);

    }

    public bool ContainsKittyId( string identifier)
    {
        // Matches by catId, unlike ContainsKitty, which tests the entry itself with List.Contains.
        return CatCollection.Where( x => x.catId == identifier).ToList().Count > 0;
    }

    public bool ContainsKitty(CustomKittyAttributes kitty)
    {
        return CatCollection.Contains( kitty);
    }

    public bool IsOwned( CustomKittyAttributes kitty)
    {
        // Both conditions are needed: the flag alone does not show the cat is in this collection.
        return ContainsKitty( kitty) && kitty.owned;
    }

    public bool IsPlaced( CustomKittyAttributes kitty)
    {
        return ContainsKitty( kitty) && kitty.placed;
    }

    public bool IsExploring( CustomKittyAttributes kitty)
    {
        return ContainsKitty( kitty) && kitty.exploring;
    }

    public bool AreAnyKittiesExploring()
    {
        // Null entries are skipped so that a gap in loaded data does not throw.
        foreach( CustomKittyAttributes k in CatCollection)
        {
            if ( k == null)
                continue;

            if (k.exploring)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns owned cats of the given rarity and, when showFindable is set and the rarity is not
    /// Common, adds the catalogue cats of that rarity as well.
    /// </summary>
    public List<CustomKittyAttributes> GetCollectionWithRarity( KittyController.Rarity rarity, bool showFindable = false)
    {
        List<CustomKittyAttributes> result = new List<CustomKittyAttributes>();

        foreach (CustomKittyAttributes k in CatCollection)
        {
            if ( k == null)
                continue;

            if ( k.rarity == rarity)
                result.Add( k);
        }

        // Union keeps the owned entries first and drops catalogue entries that the comparer judges
        // equal, so an owned cat appears once, as the player's copy.
        if ( showFindable)
            if ( rarity != KittyController.Rarity.Common)
                result = result.Union( KittyManager.Instance.GetAttributesFromRarity( rarity), new CustomKittyAttributesComparer()).ToList();

        return result;
    }

    
    /// <summary>
    /// Reads the backing field, not CatCollection, so it does not trigger the lazy load; results
    /// are evaluated only when enumerated.
    /// </summary>
    public IEnumerable<CustomKittyAttributes> GetEnumerableCollectionWithRarity(KittyController.Rarity rarity)
    {
        // Common cats match on rarity alone; every other rarity also needs a catalogue entry with
        // the same catId, so owned cats with no catalogue match are left out.
        return rarity switch
        {
            KittyController.Rarity.Common => catCollection.Where(x => x.rarity == rarity),
            _ => catCollection.Where( x => x.rarity == rarity && KittyManager.Instance.GetAttributesFromRarity( rarity).FirstOrDefault(y => y.catId == x.catId) != null),
        };
    }

    #endregion high level
    #region Hero Cats

    /// <summary>
    /// Does nothing when the cat is already owned or the catalogue has no item for the id;
    /// otherwise it adds the cat as owned and placed.
    /// </summary>
    public void AddHeroCat( string catId, bool createObject = false, string room = null)
    {
        KittyItem kitty = null;
        CustomKittyAttributes attributes = GetKitty( catId);
        if ( attributes == null)
        {
            kitty = KittyManager.Instance.GetKittyItem( catId);
            if ( kitty != null)
            {
                // With no room given, the catalogue item's own room number is used.
                room = room ?? kitty.Attributes.roomNumber;
                AddKittyToCollection(kitty, true, room);
                if (createObject)
                {
                    // Looked up again because AddKittyToCollection stores a new attributes object
                    // built from the catalogue item, and the rig must be built from the stored
                    // one.
                    attributes = GetKitty( catId);
                    GameObject go = KittyGenerator.Instance.LoadKittyRig( attributes);
                    HouseController.Instance.AddCat(go, HouseController.Instance.GetRoom(attributes.roomNumber), attributes);
                }
            }
        }
    }

    private void AddJudeCheck( bool createObject = false)
    {
        // Finds the hero's catalogue id by name and adds that cat only if it is missing; LoadCats
        // and the fresh-save path of ForceLoadPlayerCats both depend on this check.
        AddHeroCat( KittyManager.Instance.GetKittyAttributes( "Jude").catId, createObject);
    }

    public void AddBoots( bool createObject = false) { AddHeroCat( KittyManager.Instance.GetKittyAttributes( "Boots").catId, createObject); }
    public void AddCustard( bool createObject = false) { AddHeroCat( KittyManager.Instance.GetKittyAttributes( "Custard").catId, createObject); }
    public void AddTaco( bool createObject = false) { AddHeroCat( KittyManager.Instance.GetKittyAttributes( "Taco").catId, createObject); }

    /// <summary>
    /// Adding happens later, inside the room selector's callbacks, while the offer UI update and
    /// analytics run at once.
    /// </summary>
    public void AddTipple( string source, string purchaseId)
    {
        AddToHouse(KittyManager.Instance.Tipple);
        OnSpecialIAPKittyAdded( KittyManager.Instance.Tipple);
        var analyticsDict = new Dictionary<string, object>
        {
            { "type", "Cat" },
            { "cat_name", "Tipple" },
            { "source", source },
            { "purchase_id", purchaseId }
        };
        MKAnalytics.ReportKittyEvent("special_offer_tipple_acquired", analyticsDict);

    }

    /// <summary>
    /// Adds the cat straight to the collection without a room choice and, unless ignoreDialogues is
    /// set, shows the added-to-collection dialogue.
    /// </summary>
    public void AddTippleToCollection(string source, string purchaseId, bool ignoreDialogues = false)
    {
        AddKittyToCollection( KittyManager.Instance.Tipple);
        OnSpecialIAPKittyAdded( KittyManager.Instance.Tipple);
        var analyticsDict = new Dictionary<string, object>
        {
            { "type", "Cat" },
            { "cat_name", "Tipple" },
            { "source", source },
            { "purchase_id", purchaseId }
        };
        MKAnalytics.ReportKittyEvent("special_offer_tipple_acquired", analyticsDict);

        if ( ! ignoreDialogues)
        {
            var dialoguePanel = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
            dialoguePanel.ShowDialogue(DialoguePanel.DialogueCharacters.Jude, new DialogueComponent
            {
                expression = DialoguePanel.Expressions.Neutral,
                text = SpecialCatAddedToCollectionText,
                term = SpecialCatAddedToCollectionTerm,
                keywords = new Translation.KeyWordReplacement[] {new () {key = "{name}", value = "Tipple"},
                                                                 new () {key = "{catButtonSprite}", value = "\n<size=100><sprite name=\"CatButton\"></size>"}}
                                                                 
            });
        }
    }

    /// <summary>
    /// Same flow as AddTipple: the room selector adds the cat later, and the offer UI and analytics
    /// run at once.
    /// </summary>
    public void AddKola( string source, string purchaseId)
    {
        AddToHouse(KittyManager.Instance.Kola);
        OnSpecialIAPKittyAdded( KittyManager.Instance.Kola);
        var analyticsDict = new Dictionary<string, object>
        {
            { "type", "Cat" },
            { "cat_name", "Kola" },
            { "source", source },
            { "purchase_id", purchaseId }
        };
        MKAnalytics.ReportKittyEvent("special_offer_kola_acquired", analyticsDict);

    }

    /// <summary>
    /// Same flow as AddTippleToCollection, for Kola.
    /// </summary>
    public void AddKolaToCollection( string source, string purchaseId, bool ignoreDialogues = false)
    {
        AddKittyToCollection( KittyManager.Instance.Kola);
        OnSpecialIAPKittyAdded( KittyManager.Instance.Kola);
        var analyticsDict = new Dictionary<string, object>
        {
            { "type", "Cat" },
            { "cat_name", "Kola" },
            { "source", source },
            { "purchase_id", purchaseId }
        };
        MKAnalytics.ReportKittyEvent("special_offer_kola_acquired", analyticsDict);

        if ( ! ignoreDialogues)
        {
            var dialoguePanel = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
            dialoguePanel.ShowDialogue(DialoguePanel.DialogueCharacters.Jude, new DialogueComponent
            {
                expression = DialoguePanel.Expressions.Neutral,
                text = SpecialCatAddedToCollectionText,
                term = SpecialCatAddedToCollectionTerm,
                keywords = new Translation.KeyWordReplacement[] {new () {key = "{name}", value = "Kola"},
                                                                 new () {key = "{catButtonSprite}", value = "\n<size=100><sprite name=\"CatButton\"></size>"}}
            });
        }
    }

    /// <summary>
    /// With showUnlockPanel, a copy of the UnlockSpecialPanel is created under the scalar parent
    /// and shown, and this method itself does not add the cat; only the else branch goes through
    /// AddToHouse.
    /// </summary>
    public void AddNosfurratu( string source, string purchaseId, bool showUnlockPanel = false)
    {
        if (showUnlockPanel)
        {
            UnlockSpecialPanel unlockPanel = GameObject.Instantiate( Singleton<PanelManager>.Instance.GetPanel<UnlockSpecialPanel>(), 
                Singleton<PanelManager>.Instance.ScalarParent);
            unlockPanel.ConfigureKitty(KittyManager.Instance.Nosfurratu, StoryMomentManager.Instance.AllTutorialGroupsCompleted(), true);
            unlockPanel.Show();
        }
        else
        {
            AddToHouse(KittyManager.Instance.Nosfurratu);
        }
        OnSpecialIAPKittyAdded( KittyManager.Instance.Nosfurratu);
        var analyticsDict = new Dictionary<string, object>
        {
            { "type", "Cat" },
            { "cat_name", "Nosfurratu" },
            { "source", source },
            { "purchase_id", purchaseId }
        };
        MKAnalytics.ReportKittyEvent("special_offer_nosfurratu_acquired", analyticsDict);

    }

    /// <summary>
    /// Same flow as AddTippleToCollection, for Nosfurratu.
    /// </summary>
    public void AddNosfurratuToCollection( string source, string purchaseId, bool ignoreDialogues = false)
    {
        AddKittyToCollection( KittyManager.Instance.Nosfurratu);
        OnSpecialIAPKittyAdded( KittyManager.Instance.Nosfurratu);
        var analyticsDict = new Dictionary<string, object>
        {
            { "type", "Cat" },
            { "cat_name", "Nosfurratu" },
            { "source", source },
            { "purchase_id", purchaseId }
        };
        MKAnalytics.ReportKittyEvent("special_offer_nosfurratu_acquired", analyticsDict);

        if ( ! ignoreDialogues)
        {
            var dialoguePanel = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
            dialoguePanel.ShowDialogue(DialoguePanel.DialogueCharacters.Jude, new DialogueComponent
            {
                expression = DialoguePanel.Expressions.Neutral,
                text = SpecialCatAddedToCollectionText,
                term = SpecialCatAddedToCollectionTerm,
                keywords = new Translation.KeyWordReplacement[]{new () {key = "{name}", value = "Nosfurratu"},
                                                                new () {key = "{catButtonSprite}", value = "\n<size=100><sprite name=\"CatButton\"></size>"}}
            });
        }
    }


    /// <summary>
    /// Adds both cats to the collection, then runs the furniture delegate either when the dialogue
    /// callback fires or at once if the dialogue is skipped.
    /// </summary>
    public void AddChristmasCats( string source, 
                                  string purchaseId, 
                                  bool ignoreDialogues = false, 
                                  AddFurnitureDelegate addFurnitureDelegate = null)
    {
        // The field keeps the delegate, while the callbacks below use the parameter of the same
        // name.
        this.addFurnitureDelegate = addFurnitureDelegate;
        AddKittyToCollection(KittyManager.Instance.Rudolph);
        AddKittyToCollection(KittyManager.Instance.SantaPaws);
        // Only SantaPaws is passed here, so only that item's special-offer panel, banner and event
        // are updated.
        OnSpecialIAPKittyAdded( KittyManager.Instance.SantaPaws);
        var analyticsDict = new Dictionary<string, object>
        {
            { "type", "Cat" },
            { "cat_name", "Rudolph & Santa Paws" },
            { "source", source },
            { "purchase_id", purchaseId }
        };
        MKAnalytics.ReportKittyEvent("special_offer_rudolph_and_santa_paws_acquired", analyticsDict);

        if ( ! ignoreDialogues)
        {
            var dialoguePanel = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
            dialoguePanel.ShowDialogue(DialoguePanel.DialogueCharacters.Jude, new DialogueComponent
            {
                expression = DialoguePanel.Expressions.Neutral,
                text = SpecialCatAddedToCollectionText,
                term = SpecialCatAddedToCollectionTerm,
                keywords = new Translation.KeyWordReplacement[]{new () {key = "{name}", value = "Rudolph & Santa Paws"},
                                                                 new () {key = "{catButtonSprite}", value = "\n<size=100><sprite name=\"CatButton\"></size>"}}
            }, delegate()
            {
                // Here the name refers to the parameter captured by the closure; clearing it means
                // a second callback would not add the furniture again.
                if ( addFurnitureDelegate != null)
                    addFurnitureDelegate();
                
                addFurnitureDelegate = null;
            }
            );

        }
        // Without the dialogue there is no close to wait for, so the furniture is added at once.
        else if ( addFurnitureDelegate != null)
            addFurnitureDelegate();

    }

    /// <summary>
    /// Hides the special cat panel if it shows this cat, ends the HUD banner offer for it, and
    /// raises onSpecialCatAddedToCollection; missing panels are skipped.
    /// </summary>
    private void OnSpecialIAPKittyAdded( KittyItem kitty)
    {
        SpecialCatPanel panel = Singleton<PanelManager>.Instance.GetPanel<SpecialCatPanel>();
        if (panel != null)
        {
            panel.HideIfShowingKitty(kitty);
        }

        HUDPanel hudPanel = Singleton<PanelManager>.Instance.GetPanel<HUDPanel>();
        if (hudPanel != null)
        {
            hudPanel.SpecialDealBanner.OfferExpired(kitty);
        }

        if (onSpecialCatAddedToCollection != null)
        {
            onSpecialCatAddedToCollection(kitty);
        }
    }

    /// <summary>
    /// If no RoomSelectorPanel is found, neither delegate is registered, so nothing that depends on
    /// them runs.
    /// </summary>
    private void SelectRoom(RoomSelectorPanel.OnConfirmDelegate confirmDelegate, RoomSelectorPanel.OnCancelDelegate cancelDelegate = null)
    {
        RoomSelectorPanel roomPanel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>();
        if ( roomPanel != null)
        {
            roomPanel.Configure( false, false);
            roomPanel.SetConfirmDelegate( confirmDelegate, cancelDelegate);
        }
    }
    
    /// <summary>
    /// Does nothing for a null object; otherwise it waits for the end of the current frame before
    /// switching the camera to the cat's KittyController.
    /// </summary>
    private IEnumerator SetCamNode( GameObject newKitty)
    {
        if (newKitty == null)
            yield break;

        yield return new WaitForEndOfFrame();

        MasterCamera.Instance.EnterKittyCam(newKitty.GetComponentInChildren<KittyController>(), false);
    }
    /// <summary>
    /// Opens the room selector; confirming adds the cat and puts its rig in the chosen room,
    /// cancelling only adds it to the collection.
    /// </summary>
    private void AddToHouse( KittyItem kitty)
    {
        if ( kitty == null)
            return;

        // Sets the camera back to pan mode before the room selector opens.
        MasterCamera.Instance.ReturnToPan( false);

        SelectRoom( delegate(RoomManager room)
        {
            AddKittyToCollection( kitty);
            kitty.AddKittyRig( HouseController.Instance.GetRoom( room.RoomNumber), true);
        }, delegate()
        {
            AddKittyToCollection( kitty);
        });

    }

    #endregion

    #region Cat Collection Low Level
    
    /// <summary>
    /// Builds catCollection from prefs; entries already in the list before the load are merged in
    /// afterwards, skipping any whose catId was loaded.
    /// </summary>
    void ForceLoadPlayerCats(bool createObject = false)
    {
        if (catCollection == null)
            catCollection = new List<CustomKittyAttributes>();

        // Without a saved collection only the starting hero is added, and collectionCount stays at
        // its current value.
        if ( ! MKPlayerPrefs.HasKey(prefsKey))
        {
            AddJudeCheck( createObject);
            return;
        }

        // A copy of the entries that existed before the load, since catCollection is replaced
        // below.
        List<CustomKittyAttributes> hardCodedCats = new List<CustomKittyAttributes>( catCollection);
        List<CustomKittyAttributes> importList = null;

        // If the stored string is empty, the list that existed before loading is kept.
        string importPlayerCatCollectionJSON = MKPlayerPrefs.GetString(prefsKey, string.Empty);
        if (!string.IsNullOrEmpty(importPlayerCatCollectionJSON))
        {
            importList = new List<CustomKittyAttributes>( JsonHelper.FromJson<CustomKittyAttributes>(importPlayerCatCollectionJSON));

            if (importList == null)
            {
                Debug.Log("Failed to load Player CatCollection from json");
                return;
            }
            catCollection = importList;
        }

        // With no stored count, the loaded size is used. Setting it before the merge below means
        // the saves made while merging compare against the stored count.
        this.collectionCount = MKPlayerPrefs.GetInt(collectionCountKey, catCollection.Count);

        // Each merge that adds a cat saves at once through AddToCatCollection.
        foreach( CustomKittyAttributes att in hardCodedCats)
        {
            AddToCatCollection( att);
        }
    }

    /// <summary>
    /// Reloads even if the lazy load already ran, then repairs the data and spawns cats into rooms;
    /// dontAddToHouse stops after the image step.
    /// </summary>
    public void LoadCats(bool dontAddToHouse = false)
    {
        // Passing true lets the fresh-save hero be spawned straight into the house.
        ForceLoadPlayerCats( true);

        if ( needsImageRegen)
        {
            foreach( CustomKittyAttributes kittyAttributes in CatCollection)
            {
                if ( kittyAttributes != null)
                {
                    KittyGenerator.Instance.SaveCatImage( kittyAttributes);
                }
            }
            needsImageRegen = false;
        }

        if (dontAddToHouse)
            return;

        // The repair steps run in order: hero check, duplicate removal, hero rarity, exploring
        // flags, the missing-cat check, then levels, all before any cat is spawned.
        AddJudeCheck();

        RemoveDuplicateCats();

        RunSpecialToHeroConversionFix();

        NoLocationCheck();

        // check for kitty missing from save files and re-add. 
        if (StoryMomentManager.Instance.AllTutorialGroupsCompleted() && ! ContainsKittyId( SirHerbertSherbetIdentifier))
        {
            AddKittyToCollection( KittyManager.Instance.GetKittyItem( SirHerbertSherbetIdentifier));
        }

        CheckCatLevels();

        // Spawns only cats with no object in any room, so calling LoadCats again does not
        // duplicate existing ones.
        foreach (CustomKittyAttributes kitty in CatCollection)
        {
            if ( kitty == null)
                continue;

            if ( HouseController.Instance.FindCatInRooms( kitty.catId) != null)
                continue;

            GameObject catGO = null;
            // hero kitties are always in house
            if (kitty.rarity == KittyController.Rarity.Hero)
            {
                // Heroes are spawned whatever their owned, placed or exploring flags say.
                catGO = KittyGenerator.Instance.LoadKittyRig( kitty);
            }
            else if (kitty.owned && kitty.placed && ! kitty.exploring)
            {
                // Cats of any rarity other than Common get a full rig; Common cats are built with
                // LoadKitty.
                if ( kitty.rarity != KittyController.Rarity.Common)
                    catGO = KittyGenerator.Instance.LoadKittyRig( kitty);
                else
                    catGO = KittyGenerator.Instance.LoadKitty( kitty);
            }
            
            if ( catGO != null)
            {
                HouseController.Instance.AddCat(catGO, HouseController.Instance.GetRoom(kitty.roomNumber), kitty);
            }
        }
    }

    /// <summary>
    /// Level 0 is treated as unset and raised to 1; all other levels are left alone.
    /// </summary>
    private void CheckCatLevels()
    {
        foreach( CustomKittyAttributes kitty in catCollection)
        {
            if ( kitty == null)
                continue;

            if ( kitty.level == 0)
            {
                kitty.SetLevel( 1);
            }
        }
    }

    public void DebugLevelUpAllCats()
    {
        foreach( CustomKittyAttributes kitty in catCollection)
        {
            if ( kitty == null)
                continue;

            // Adds one to each non-null cat's level and passes the new value to SetLevel.
            kitty.SetLevel( kitty.level += 1);
        }
    }
    #region Save Data Sync Issues

    /// <summary>
    /// Forces Hero rarity on the four starting cats by id, whatever rarity was saved for them.
    /// </summary>
    private void RunSpecialToHeroConversionFix()
    {
        foreach (CustomKittyAttributes kitty in catCollection)
        {
            if ( kitty == null)
                continue;

            if (kitty.catId == JudeIdentifier || kitty.catId == BootsIdentifier || kitty.catId == CustardIdentifier || kitty.catId == TacoIdentifier)
            {
                kitty.rarity = KittyController.Rarity.Hero;
            }
        }
    }

    /// <summary>
    /// Loads the adopted list and writes it straight back under the same key.
    /// </summary>
    public void LoadAdoptedCats()
    {
        AdoptedCollection = new List<CustomKittyAttributes>();
        if ( ! MKPlayerPrefs.HasKey(adoptedPrefsKey))
            return;

        string playerAdoptedCollectionJSON = MKPlayerPrefs.GetString(adoptedPrefsKey, string.Empty);
        AdoptedCollection = new List<CustomKittyAttributes>( JsonHelper.FromJson<CustomKittyAttributes>(playerAdoptedCollectionJSON));

        SaveAdoptedCats();
    }

    /// <summary>
    /// Loads the visiting-quest list and writes it straight back through Save.
    /// </summary>
    public void LoadVisitingQuestCats()
    {
        KittiesOnVisitingQuests = new List<CustomKittyAttributes>();
        if ( ! MKPlayerPrefs.HasKey(visitingQuestPrefsKey))
            return;

        string playerVisitingCollectionJSON = MKPlayerPrefs.GetString(visitingQuestPrefsKey, string.Empty);
        KittiesOnVisitingQuests = new List<CustomKittyAttributes>( JsonHelper.FromJson<CustomKittyAttributes>(playerVisitingCollectionJSON));

        SaveVisitingQuestCats();
    }

    /// <summary>
    /// Clears exploring on cats that no location's exploring list contains, then removes from
    /// ExplorationManager any exploring cat whose location is null.
    /// </summary>
    private void NoLocationCheck()
    {
        foreach (CustomKittyAttributes kitty in catCollection)
        {
            if ( kitty == null)
                continue;

            if (kitty.exploring)
            {
                bool found = false;
                foreach (LocationItem location in LocationManager.Instance.Locations)
                {
                    if (location == null)
                        continue;
                    
                    foreach(CustomKittyAttributes exploringKitty in ExplorationManager.Instance.GetExploringCatsForLocation(location))
                    {
                        if ( exploringKitty == null)
                            continue;
                        
                        if (exploringKitty.catId == kitty.catId)
                        {
                            found = true;
                        }
                    }
                }
                if (!found)
                {
                    kitty.exploring = false;
                }
            }
        }

        // This second pass runs after the first, so it only sees cats still marked exploring.
        foreach (CustomKittyAttributes kitty in CatCollection)
        {
            if ( kitty == null)
                continue;

            if (kitty.exploring && kitty.location == null)
            {
                ExplorationManager.Instance.RemoveExploringCat(kitty, true);
            }

        }
        
    }

    /// <summary>
    /// Keeps the first entry for each catId. It runs only when the list size equals
    /// collectionCount, so a list whose size differs from the saved count is left untouched.
    /// </summary>
    public void RemoveDuplicateCats()
    {
        if (CatCollection.Count != this.collectionCount)
        {
            return;
        }

        List<CustomKittyAttributes> newCollection = new List<CustomKittyAttributes>();
        foreach (CustomKittyAttributes kitty in CatCollection)
        {
            if ( kitty == null)
                continue;

            // Example: [A, B, A] with collectionCount 3 becomes [A, B] and collectionCount 2.
            var existingKitty = newCollection.FirstOrDefault( x => x.catId == kitty.catId);
            if ( existingKitty == null)
            {
                newCollection.Add( kitty);
            }
        }
        CatCollection = newCollection;
        // Lowering collectionCount lets the next SaveCats write the shorter list.
        collectionCount = newCollection.Count;
    }
    #endregion Save Data Sync Issues

    /// <summary>
    /// Spawns a friend's cats into FriendHouseController; any non-Common cat is given a rig, while
    /// Common cats appear only when owned, placed and not exploring.
    /// </summary>
    public void LoadFriendCats(List<CustomKittyAttributes> friendCatCollection)
    {
        GameObject go;

        foreach (CustomKittyAttributes kitty in friendCatCollection)
        {
            if ( kitty == null)
                continue;
            
            if ( kitty.rarity != KittyController.Rarity.Common)
            {
                go = KittyGenerator.Instance.LoadKittyRig(kitty);
                FriendHouseController.Instance.AddCat(go, FriendHouseController.Instance.GetRoom( kitty.roomNumber), kitty);
            }
            else if (kitty.owned && kitty.placed && ! kitty.exploring)
            {
                go = KittyGenerator.Instance.LoadKitty( kitty, false);
                // Common cats are added with null attributes, unlike the rig path above.
                FriendHouseController.Instance.AddCat(go, FriendHouseController.Instance.GetRoom( kitty.roomNumber), null);
            }
        }
    }
    
    /// <summary>
    /// Writes the collection as JSON along with its count. Unless ignoreClear is set, it refuses a
    /// list shorter than the last saved count: with collectionCount 12 and only 3 cats in memory it
    /// logs the mismatch and saves nothing.
    /// </summary>
    public void SaveCats( bool ignoreClear = false)
    {
        // prevents saves where the whole collection gets cleared for some reason
        if (
                (!ignoreClear &&
                (catCollection.Count < collectionCount))
            )
        {
            MKLog.Log("================================", "red");
            MKLog.Log("CAT COLLECTION MISMATCH DETECTED", "orange");
            MKLog.Log("EXPECTED " + collectionCount + " AND FOUND " + catCollection.Count, "yellow");
            MKLog.Log("DO NOT SAVE CHANGES TO CAT COLLECTION", "green");
            MKLog.Log("================================", "blue");
            return;
        }

        // The count is stored before the list, and both go under their own keys.
        collectionCount = catCollection.Count;
        MKPlayerPrefs.SetInt(collectionCountKey, collectionCount);

        string playerCatCollectionJSON = JsonHelper.ToJson(catCollection.ToArray());
        MKPlayerPrefs.SetString(prefsKey, playerCatCollectionJSON);

        MKPlayerPrefs.Save(true);
    }

    public void SaveAdoptedCats()
    {
        // Writes the adopted list without the count check used for the main collection.
        string playerAdoptedCollectionJSON = JsonHelper.ToJson(AdoptedCollection.ToArray());
        MKPlayerPrefs.SetString(adoptedPrefsKey, playerAdoptedCollectionJSON);

        MKPlayerPrefs.Save(true);
    }

    public void SaveVisitingQuestCats()
    {
        Save( visitingQuestPrefsKey, KittiesOnVisitingQuests);
    }

    /// <summary>
    /// This parameter hides the class's prefsKey constant within this method.
    /// </summary>
    private void Save( string prefsKey, List<CustomKittyAttributes> kitties)
    {
        string playerCatCollectionJSON = JsonHelper.ToJson(kitties.ToArray());
        MKPlayerPrefs.SetString(prefsKey, playerCatCollectionJSON);

        MKPlayerPrefs.Save(true);
    }

    /// <summary>
    /// Adds a new attributes object built from the item's attributes. With addToHouse set, it marks
    /// the stored entry owned and placed in roomNumber, then saves its image and saves again.
    /// </summary>
    public void AddKittyToCollection( KittyItem kitty, bool addToHouse = false, string roomNumber = "")
    {
        if ( kitty == null)
            return;

        CustomKittyAttributes newKitty = AddToCatCollection( new CustomKittyAttributes( kitty.Attributes));
        // AddToCatCollection returns null only for null attributes or a null collection.
        if ( newKitty == null)
        {
            Debug.Log("Unable to add cat to collection");
            return;
        }
        MKLog.Log( "ADD KITTY TO COLLECTION: " + newKitty.Name, "yellow");
        // If the cat was already owned, these flags change the existing entry, because
        // AddToCatCollection returned it.
        if ( addToHouse)
        {
            newKitty.owned = true;
            newKitty.placed = true;
            newKitty.roomNumber = roomNumber;
        }
        KittyGenerator.Instance.SaveCatImage( newKitty);

        // The save inside AddToCatCollection ran before the flags were set, so this second save is
        // the one that stores them.
        SaveCats(false);
    }

    /// <summary>
    /// Returns the stored entry: the new one after adding and saving, or the existing one with the
    /// same catId, in which case nothing is added or saved.
    /// </summary>
    public CustomKittyAttributes AddToCatCollection(CustomKittyAttributes attributes)
    {
        if ( attributes == null)
        {
            Debug.Log("invalid cat attributes. unable to add to cat collection");
            return null;
        }

        if ( CatCollection == null)
        {
            Debug.Log( string.Format("Cat Collection not configured. unable to add: {0}", attributes.catId));
            return null;
        }
        
        // only allow one copy of each cat in collection
        CustomKittyAttributes alreadyExistingCat = this.CatCollection.Where( x => x.catId == attributes.catId).FirstOrDefault();
        if ( alreadyExistingCat != null)
        {
            return alreadyExistingCat;
        }

        // The list grows before SaveCats runs, so the count check passes whenever the list was at
        // least as long as collectionCount.
        CatCollection.Add( attributes);
        SaveCats(false);
        return attributes;
    }
    
    public CustomKittyAttributes GetKitty( string catId)
    {
        return CatCollection.Where( x => x.catId == catId).FirstOrDefault();
    }

    /// <summary>
    /// Removes by id without the instant flag; an unknown id gives null and does nothing.
    /// </summary>
    public void RemoveCatFromCollection( string catId)
    {
        RemoveCatFromCollection( GetKitty( catId), false);
    }

    public void RemoveCatFromCollection( CustomKittyAttributes kitty, bool instant = false)
    {
        if ( kitty != null)
        {
            // The cat is taken out of exploration before it leaves the collection.
            if (kitty.exploring)
            {
                ExplorationManager.Instance.RemoveExploringCat( kitty);
            }

            if (catCollection.Remove(kitty))
            {
                // The count is lowered before saving so that SaveCats accepts the shorter list.
                collectionCount--;
                
                // The house object is found by catId and removed only if present.
                GameObject go = HouseController.Instance.FindCatInRooms( kitty.catId);
                if ( go != null)
                {
                    HouseController.Instance.RemoveCat( go.GetComponent<KittyController>(), instant);
                }

                SaveCats(false);
            }

        }
    }

    /// <summary>
    /// With saveClear false the list is emptied only in memory, and later SaveCats(false) calls are
    /// refused while it stays shorter than collectionCount.
    /// </summary>
    public void ClearAllCatsInCollection( bool saveClear)
    {
        CatCollection.Clear();
        if (saveClear)
        {
            MKPlayerPrefs.DeleteKey( prefsKey);
            // Passing true skips the count check, so the empty list is written and collectionCount
            // becomes 0.
            SaveCats( saveClear);
        }
    }
    #endregion cat collection
    #region Queries
    /// <summary>
    /// Keeps entries of the given rarity that also have a catalogue entry with the same catId.
    /// </summary>
    private List<CustomKittyAttributes> GetFilteredList(List<CustomKittyAttributes> list, KittyController.Rarity rarity)
    {
        return list.Where(x => x.rarity == rarity && KittyManager.Instance.GetAttributesFromRarity( rarity).FirstOrDefault(y => y.catId == x.catId) != null).ToList();
    }

    /// <summary>
    /// Common cats are counted on rarity alone; other rarities must also match the catalogue, as in
    /// GetCollectionCount.
    /// </summary>
    public int GetHomeCount(KittyController.Rarity rarity)
    {
        if ( rarity == KittyController.Rarity.Common)
            return CatCollectionInHouse.Where(x => x.rarity == rarity).ToList().Count;

        return GetFilteredList(CatCollectionInHouse, rarity).Count;
    }

    public int GetCollectionCount(KittyController.Rarity rarity)
    {
        if ( rarity == KittyController.Rarity.Common)
            return CatCollection.Where(x => x.rarity == rarity).ToList().Count;

        return GetFilteredList(CatCollection, rarity).Count;
    }

    /// <summary>
    /// Counts catalogue cats of a rarity that the player does not own; Common and Hero always give
    /// 0.
    /// </summary>
    public int GetFindableCount( KittyController.Rarity rarity)
    {
        if ( rarity == KittyController.Rarity.Common || rarity == KittyController.Rarity.Hero)
            return 0;

        List<CustomKittyAttributes> ownedCats = new List<CustomKittyAttributes>();
        foreach (CustomKittyAttributes kitty in CatCollection)
        {
            if (kitty == null)
                continue;

            if ( kitty.rarity != rarity)
                continue;

            // Example: the catalogue lists 8 cats of this rarity and the player owns 3 of them, so
            // ownedCats holds 3 and the method returns 5.
            if ( KittyManager.Instance.GetAttributesFromRarity( rarity).FirstOrDefault(x => x.catId == kitty.catId) != null)
            {
                ownedCats.Add( kitty);
            }
        }
        // Owned cats are copies of their catalogue entries, so they are matched by catId.
        List<CustomKittyAttributes> findable = KittyManager.Instance.GetAttributesFromRarity( rarity).Except( ownedCats, new CustomKittyAttributesComparer()).ToList();

        return findable.Count;
    }


    public enum CatTraits
    {
        Gender,
        Interests,
        Personality,
        FavouriteFood,
        FavouriteToy,
    }

    /// <summary>
    /// Maps a trait to the cat's matching text; a value outside the enum returns null.
    /// </summary>
    public string GetBioDetails( CustomKittyAttributes kitty, CatTraits index)
    {
        switch( index)
        {
            case CatTraits.Gender: return kitty.GenderText;
            case CatTraits.Interests: return kitty.Interests;
            case CatTraits.Personality: return kitty.Personalities;
            case CatTraits.FavouriteFood: return kitty.FavouriteFoods;
            case CatTraits.FavouriteToy: return  kitty.favouriteToys;
            default: return null;
        }
    }

    /// <summary>
    /// Returns the traits in enum order, leaving out those in omit; a null omit gives all five, and
    /// omitting Gender gives the other four.
    /// </summary>
    public List<CatTraits> GetCatTraits( List<CatTraits> omit = null)
    {
        List<CatTraits> result = new List<CatTraits>();

        foreach( CatTraits cat in System.Enum.GetValues(typeof(CatTraits)))
        {
            if ( omit != null && omit.Contains(cat))
                continue;
            
            result.Add( cat);
        }

        return result;
    }

    #endregion
}
