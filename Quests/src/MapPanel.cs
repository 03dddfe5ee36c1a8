/*
 * Drives the world map screen: it shows the location map, the treasure chest HUD, the mystery
 * island view, event widgets and the tutorial steps that limit what the player can tap. OnShow
 * builds the screen's state in order. It sets the mystery island button from saved story progress,
 * caches the child MapLocation components and zooms to a configured location. It can also play an
 * unlocked character's intro, set up the chest HUD and subscribe to panel-shown events. Update
 * then polls every frame for the exploration badge, chest resets, the chest timer, blinking
 * lights, the events panel and the candy bar. The Force* tutorial methods lock most input until
 * ReturnToNormal undoes them, and OnHide clears the per-visit state.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorvaRa;
using UnityEngine.Analytics;

public class MapPanel : Panel
{
	/// <summary>
	/// Callback type for a one-shot action that runs when the mystery island view is opened.
	/// </summary>
	public delegate void MysteryIslandDelegate();

    /// <summary>
    /// Set through SetMysteryIslandDelegate. OnMysteryIsland invokes it and then sets it to null,
    /// so each registration runs at most once.
    /// </summary>
    private MapPanel.MysteryIslandDelegate mysteryIslandDelegate;

	[SerializeField]
	private MapManager mapManager;

	// Buttons
	[SerializeField]
	private KittyButton catButton;

	[SerializeField]
	private KittyButton homeButton;

	[SerializeField]
	private KittyButton mysteryIslandButton;

    [SerializeField]
    private Transform mysteryIslandNotification;

    [SerializeField]
    private TextMeshProUGUI mysteryIslandNotificationCount;

    [SerializeField]
    private KittyButton returnToMapButton;

	[SerializeField]
	private KittyButton visitButton;

    [SerializeField]
    private Canvas canvas;

	[SerializeField]
	private MapVisitCatCell visitCatCell;

    // Sections
    [SerializeField]
    private Transform islandMap;

    [SerializeField]
    private TextMeshProUGUI chestTime;

    [SerializeField]
    private ChestRewardsPopup chestRewardsPopup;

    [SerializeField]
    private UnityEngine.UI.Image chestRewardsBackground;

    [SerializeField]
    private Transform lightsGroup;

    [SerializeField]
    private EventsPanel eventsPanel;

	[SerializeField]
	private FindableItemsPanel findableItemsPanel;

    [SerializeField]
    private Transform zoomedView;

    [SerializeField]
    private GiftBoxProgressBar giftBoxProgressBar;

    [SerializeField]
    private CandyBar candyBar;

    /// <summary>
    /// Target location for the next show. Configure sets it and OnHide clears it. When it is null,
    /// OnShow skips the zoom and may show the gift box bar instead.
    /// </summary>
    private LocationItem location;

    public LocationItem Location
    {
        get
        {
            return this.location;
        }
    }

    public MapManager MapManager
    {
        get
        {
            return this.mapManager;
        }
    }

    public KittyButton MysteryIslandButton
    {
        get
        {
            return this.mysteryIslandButton;
        }
    }

    public Transform IslandMap
    {
        get
        {
            return this.islandMap;
        }
    }

    public EventsPanel EventsPanel
    {
        get
        {
            return this.eventsPanel;
        }
    }

    public FindableItemsPanel FindableItemsPanel
    {
        get
        {
            return this.findableItemsPanel;
        }
    }

    public Transform ZoomedView
    {
        get
        {
            return this.zoomedView;
        }
    }

    public GiftBoxProgressBar GiftBoxProgressBar
    {
        get
        {
            return this.giftBoxProgressBar;
        }
    }

    /// <summary>
    /// Filled lazily with every MapLocation child, inactive ones included, by OnShow or
    /// ForceTapLocation. ForceZoomedView and ReturnToNormal read it.
    /// </summary>
    private MapLocation[] locations;

    private TutorialHand tutorialHand;

	/// <summary>
	/// Set by ShowWithUnlockedCharacter. OnShow reads it and then resets it.
	/// </summary>
	private bool showCharacterIntro;

	/// <summary>
	/// Blink timing for the chest HUD lights: the display interval alternates between 1.0 and 0.5
	/// seconds.
	/// </summary>
	private const float lightOnTime = 1.0f;

	private const float lightOffTime = 0.5f;

	/// <summary>
	/// Starts at the 0.5 second interval, so the first flip happens half a second after the lights
	/// are first allowed.
	/// </summary>
	private float lightDisplayTime = lightOffTime;

	/// <summary>
	/// Unscaled seconds that have passed since the last flip.
	/// </summary>
	private float lightTime;

    /// <summary>
    /// Calling it with no argument clears any pending callback.
    /// </summary>
    public void SetMysteryIslandDelegate(MysteryIslandDelegate mysteryIslandDelegate = null)
    {
        this.mysteryIslandDelegate = mysteryIslandDelegate;
    }

    /// <summary>
    /// The timer, the rewards popup and its background are switched on or off together. When reset
    /// is true, the chest manager is also asked to reset its chests.
    /// </summary>
    public void ShowChestHUD(bool show = true, bool reset = false)
	{
		chestTime.gameObject.SetActive(show);
		chestRewardsPopup.gameObject.SetActive(show);
		chestRewardsBackground.gameObject.SetActive(show);
		if (reset)
		{
			KittyChestsManager.Instance.ResetChests();
		}
	}

    /// <summary>
    /// Returns early if there is no special event manager. Otherwise the events panel is visible
    /// only while there is a current event, and its action opens the candy store panel.
    /// </summary>
    public void ConfigureEventsPanel()
    {
        if (SpecialEventManager.Instance == null)
        {
            return;
        }

        SpecialEvent currentEvent = SpecialEventManager.Instance.GetCurrentEvent();
        eventsPanel.gameObject.SetActive(currentEvent != null);
        if (currentEvent != null)
        {
            this.eventsPanel.ConfigureWithEvent(currentEvent, () =>
            {
                PanelManager.Instance.ShowPanel(typeof(CandyStorePanel));
            });
        }
    }

	/// <summary>
	/// Lights are shown only after the mystery island story group has been completed, while some
	/// unlocked chests are still unfound, and while the number of explored island locations does
	/// not equal the number of those unfound chests.
	/// </summary>
	private bool CanShowChestHUDLights()
	{		
		// If they haven't finished the mystery island moment then don't show the lights
		if (!MKPlayerPrefs.HasKey("Completed_Moment_Groups_MysteryIsland"))
		{
			return false;
		}

		int lockedCount = 0;
		int foundCount = 0;
		foreach (KittyChestsManager.KittyChestItem foundChest in KittyChestsManager.Instance.FoundChests)
		{
			if (foundChest.foundState == KittyChestsManager.ChestFoundStates.Locked)
			{
				lockedCount++;
			}

			if (foundChest.foundState == KittyChestsManager.ChestFoundStates.Found)
			{
				foundCount++;
			}
		}

		// If we've found all the unlocked chests then don't show the lights
		if (foundCount == KittyChestsManager.Instance.FoundChests.Count - lockedCount)
		{
			return false;
		}

		// If we've explored all the chests then don't show the lights
		int exploredCount = 0;
		// An island location counts as explored when exactly one kitty is at it. The map location
		// lookup result is used directly, so each island location needs a matching MapLocation.
		foreach (LocationItem mapSection in LocationManager.Instance.IslandLocations)
		{
			MapLocation mapLocation = MapManager.Instance.GetMapLocationFromLocationItem(mapSection);
			if (mapLocation.KittiesAtLocation.Count == 1)
			{
				exploredCount++;
			}
		}

		// Example: with 5 chests, 1 locked and 2 found, 2 remain. If exactly 2 island locations
		// each hold one kitty, this returns false and the lights stay off. With 1 such location,
		// it returns true.
		if (exploredCount == KittyChestsManager.Instance.FoundChests.Count - lockedCount - foundCount)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Called every frame while lights are allowed. Once the accumulated time reaches the current
	/// interval, each light image under lightsGroup is toggled, the interval swaps between 0.5 and
	/// 1.0 seconds, and the timer restarts at zero.
	/// </summary>
	private void ToggleLights()
	{
		lightTime += Time.unscaledDeltaTime;
		
		UnityEngine.UI.Image[] lights = lightsGroup.GetComponentsInChildren<UnityEngine.UI.Image>(true);
		foreach (var light in lights)
		{
			if (lightTime >= lightDisplayTime)
			{
				light.gameObject.SetActive(light.gameObject.activeInHierarchy ? false : true);
			}
		}

		if (lightTime >= lightDisplayTime)
		{
			lightDisplayTime = lightDisplayTime == lightOnTime ? lightOffTime: lightOnTime;
			lightTime = 0;
		}
	}

	/// <summary>
	/// Restores the HUD buttons and clears the explorer kitty. It then runs the map manager's
	/// return-to-house callback once and hides the panel, which triggers OnHide.
	/// </summary>
	public void CloseMap()
	{
        PanelManager.Instance.GetPanel<HUDPanel>().ShowButtons();

        MapManager.Instance.CurrentExplorerKitty = null;

        if (MapManager.Instance.returnToHouseDelegate != null)
        {
            MapManager.Instance.returnToHouseDelegate();
        }
        // The callback is cleared after it runs so that a later close does not repeat it.
        MapManager.Instance.returnToHouseDelegate = null;
        Hide();
	}

    /// <summary>
    /// The badge is visible only while at least one cat is exploring the mystery island. For
    /// example, 3 exploring cats show the text "3", and 0 hides the badge.
    /// </summary>
    public void ShowMapExplorationCount()
    {
        int exploringCatCount = ExplorationManager.Instance.ExploringMysteryIslandCats.Count;
        mysteryIslandNotification.gameObject.SetActive(exploringCatCount > 0);
        if (exploringCatCount > 0)
        {
            mysteryIslandNotificationCount.text = string.Format("{0}", exploringCatCount);
        }
    }

	/// <summary>
	/// The location is stored before Show so that OnShow can zoom to it.
	/// </summary>
	public void Configure(LocationItem location)
	{
		this.location = location;
		Show();
	}

	/// <summary>
	/// Sets the stored map character date to DateTime.MaxValue and raises the intro flag, so the
	/// next OnShow plays the unlocked location's introduction dialogue.
	/// </summary>
	public void ShowWithUnlockedCharacter()
	{
		PlayerInventory.Instance.ShowMapCharacterDate.Value = DateTime.MaxValue;
        showCharacterIntro = true;
		Show();
	}

	void Update()
	{
        ShowMapExplorationCount();
        
		if (Input.GetKeyDown(KeyCode.A))
		{
			DialoguePanel dialoguePanel = PanelManager.Instance.GetPanel<DialoguePanel>();
			dialoguePanel.ShowDialogue(DialoguePanel.DialogueCharacters.AbeeraAlKhalifa, new DialogueComponent { expression = DialoguePanel.Expressions.Neutral, text = "TEST", term = "TEST" });
		}

		// When the chest manager reports that chests can be gathered, the chests are reset and the
		// popup cells are refreshed in the same frame.
		if (KittyChestsManager.Instance.CanGatherChests())
		{
			KittyChestsManager.Instance.ResetChests();
			UpdateChestCells();
		}

		// The reset timer text is rebuilt every frame from the translated prefix and the chest
		// manager's formatted gather time.
		chestTime.text = string.Format("{0} {1}", Translation.Get("Panels/MapPanel/ResetsInText"), KittyChestsManager.Instance.GatherDateTimeFormat());

		if (CanShowChestHUDLights())
		{
			ToggleLights();
		}

        // The events panel receives the current event together with the result of
        // CanShowSpecialEventsPanel.
        SpecialEvent currentEvent = SpecialEventManager.Instance.GetCurrentEvent();
        this.eventsPanel.ConfigureForMapPanel(currentEvent, CanShowSpecialEventsPanel(currentEvent));
        ConfigureCandyBar();
	}

    /// <summary>
    /// The candy bar is shown only when an event exists and has started. The amount is formatted
    /// with "n0", so 12345 displays as "12,345" under an English culture.
    /// </summary>
    public void ConfigureCandyBar()
    {
        SpecialEvent currentEvent = SpecialEventManager.Instance.GetCurrentEvent();

        this.candyBar.gameObject.SetActive(currentEvent != null && currentEvent.IsStarted());

        this.candyBar.CandyAmount.text = string.Format("{0}", CandyManager.Instance.CandyAmount.Value.ToString("n0"));
    }

    /// <summary>
    /// Returns false with no event. Otherwise the panel may show only when the findable items
    /// panel, the island map and the zoomed view are all inactive and the player's level is at
    /// least the configured special event minimum.
    /// </summary>
    private bool CanShowSpecialEventsPanel(SpecialEvent specialEvent)
    {
        if (specialEvent == null)
        {
            return false;
        }

        return !this.findableItemsPanel.gameObject.activeInHierarchy && 
               !this.islandMap.gameObject.activeInHierarchy &&
               !this.zoomedView.gameObject.activeInHierarchy &&
               PlayerLevel.Instance.Level.Value >= PlayerDataManager.Instance.IAP.SpecialEventMinLevel;
    }

	/// <summary>
	/// The mystery island button is allowed once its story group is completed, or while the current
	/// any-time story group is the mystery island group.
	/// </summary>
	private bool AllowMysteryIslandButtonInteraction()
	{
		if (MKPlayerPrefs.HasKey("Completed_Moment_Groups_MysteryIsland"))
		{
			return true;
		}
		else if (MKPlayerPrefs.GetString("Story_Moment_Current_AnyTime_Group", string.Empty) == "MysteryIsland")
		{
			// We are currently on the mystery moment
			return true;
		}

		return false;
	}

	protected override void OnShow()
	{
		base.OnShow();
		mysteryIslandButton.Interactable = AllowMysteryIslandButtonInteraction();

	    // The children are searched only once. Later shows reuse the cached array.
	    if (locations == null)
	    {
	        locations = this.GetComponentsInChildren<MapLocation>(true);
	    }

		PanelManager.Instance.GetPanel<HUDPanel>().ShowKittyVisitTimer(false);
		PanelManager.Instance.GetPanel<HUDPanel>().ShowMapPanel();

		if (location != null)
		{
			MapManager.Instance.ZoomToLocation(MapManager.Instance.GetMapLocationFromLocationItem(location), false);
		}

        if (this.showCharacterIntro)
		{
			LocationItem unlockedLocationItem = PlayerLevel.Instance.GetUnlockedLocation();
            if (unlockedLocationItem != null)
            {
                // Uses the first character of the unlocked location, so that location needs at
                // least one character. The completion callback does nothing.
                UnlockItem(unlockedLocationItem.Characters[0].IntroductionTerm, () =>
                {
                    
                }, unlockedLocationItem.Characters[0].DialogueCharacter);
			}
		}

		// Reset even when no unlocked location was found, so the intro attempt happens at most
		// once for each ShowWithUnlockedCharacter call.
		showCharacterIntro = false;
		catButton.gameObject.SetActive(false);

		StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.KittyExplorationShown);

		// The visit cell shows the current explorer kitty when there is one and is hidden
		// otherwise.
		if (MapManager.Instance.CurrentExplorerKitty != null)
		{
			visitCatCell.SetCat(MapManager.Instance.CurrentExplorerKitty);
			visitCatCell.gameObject.SetActive(true);
		}
		else
		{
			visitCatCell.gameObject.SetActive(false);
		}
		
		chestTime.text = string.Format("{0} {1}", Translation.Get("Panels/MapPanel/ResetsInText"), KittyChestsManager.Instance.GatherDateTimeFormat());
        chestRewardsPopup.Configure();
        UpdateChestCells();

		// Removing the handler before adding it keeps exactly one subscription, however many times
		// the panel is shown.
		PanelManager.Instance.onPanelShown -= OnPanelShown;
		PanelManager.Instance.onPanelShown += OnPanelShown;

        // Moment of the map week involves treasure chests, don't show the timer for the chest rewards unless we've completed the needed level
        ShowChestHUD((int)PlayerLevel.Instance.Level >= PlayerDataManager.Instance.FTU.LevelToShowMysteryIslandStoryMoment);
        ConfigureEventsPanel();

        // The gift box bar appears only on the general map view (no target location), during a
        // Christmas event, and when the player's level meets the event minimum. HideMysteryIsland
        // repeats this same check.
        if (this.location == null)
        {
            SpecialEvent currentEvent = SpecialEventManager.Instance.GetCurrentEvent();
            if (currentEvent != null && PlayerLevel.Instance.Level.Value >= currentEvent.MinimumLevel && currentEvent.EventCategory == SpecialEventManager.EventCategory.Christmas)
            {
                this.giftBoxProgressBar.gameObject.SetActive(true);
                this.giftBoxProgressBar.Configure();
            }
        }
	}

	/// <summary>
	/// Hides the findable items panel and then re-evaluates the events panel.
	/// </summary>
	public void HideFindableItemsPanel()
	{
		findableItemsPanel.gameObject.SetActive(false);
        ConfigureEventsPanel();
	}

	public void ClearVisitCell()
	{
		visitCatCell.gameObject.SetActive(false);
	}

	/// <summary>
	/// Switches to the island map with its return button and runs the one-shot delegate. It then
	/// triggers the lure intro story moment and hides the events panel and the gift box bar, which
	/// belong to the main map view.
	/// </summary>
	public void OnMysteryIsland()
	{
		islandMap.gameObject.SetActive(true);

        this.returnToMapButton.gameObject.SetActive(true);

        if (this.mysteryIslandDelegate != null)
        {
            this.mysteryIslandDelegate();
        }
        
        this.mysteryIslandDelegate = null;

        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.MI2_LureIntro, true);

        this.eventsPanel.gameObject.SetActive(false);
        this.giftBoxProgressBar.gameObject.SetActive(false);
	}

    /// <summary>
    /// Reverses OnMysteryIsland: hides the island map and return button, restores the events panel
    /// and rechecks the gift box bar.
    /// </summary>
    public void HideMysteryIsland()
    {
        this.islandMap.gameObject.SetActive(false);
        this.returnToMapButton.gameObject.SetActive(false);
        ConfigureEventsPanel();

        if (this.location == null)
        {
            SpecialEvent currentEvent = SpecialEventManager.Instance.GetCurrentEvent();
            if (currentEvent != null && PlayerLevel.Instance.Level.Value >= currentEvent.MinimumLevel && currentEvent.EventCategory == SpecialEventManager.EventCategory.Christmas)
            {
                this.giftBoxProgressBar.gameObject.SetActive(true);
                this.giftBoxProgressBar.Configure();
            }
        }
    }

	public void UpdateChestCells()
	{
		if (chestRewardsPopup != null)
		{
			chestRewardsPopup.UpdateCells();
		}
	}

	/// <summary>
	/// Returns the collection panel from explore mode and restores the visit timer. It clears the
	/// explorer kitty, the zoomed location and the target location, marks locations visited, and
	/// hides the level before the base hide runs.
	/// </summary>
	protected override void OnHide()
	{
        var collectionPanel = PanelManager.Instance.GetPanel<CollectionPanel>();
        if (collectionPanel.explore)
        {
            collectionPanel.BackToCollectionFromExplore();
        }

        PanelManager.Instance.GetPanel<HUDPanel>().ShowKittyVisitTimer();

		// Clear the current kitty
		MapManager.Instance.CurrentExplorerKitty = null;
		MapManager.Instance.ZoomedLocation.CurrentLocation = null;

		// Set any of the sections that are unlocked as unlocked in the house data
		foreach (string sectionID in LocationInventory.Instance.GetItems())
		{
			HouseController.Instance.SetLocationVisited(sectionID, true);
		}

        this.location = null;

		MapManager.Instance.HideLevel();
		base.OnHide();
	}

	/// <summary>
	/// Shows the translated introduction term as dialogue for the given character, with a neutral
	/// expression and the given completion callback.
	/// </summary>
	private void UnlockItem(string introductionTerm, DialoguePanel.DialogueCompleteDelegate completeDelegate, 
		DialoguePanel.DialogueCharacters character = DialoguePanel.DialogueCharacters.RachelGoodall)
	{
        DialoguePanel dialoguePanel = PanelManager.Instance.GetPanel<DialoguePanel>();
		dialoguePanel.ShowDialogue(character, 
		                           new DialogueComponent
		                           {text = Translation.Get(introductionTerm), 
		                           term = introductionTerm, 
		                           expression = DialoguePanel.Expressions.Neutral}, 
		                           completeDelegate, 
		                           false);
	}



	public void CatButtonInteractivity(bool interactable = true)
	{
		catButton.Interactable = interactable;
	}

	/// <summary>
	/// Disables every button. The mystery island button stays interactable only when
	/// excludeMysteryIsland is true. It also locks the zoomed view and all locations.
	/// ReturnToNormal undoes this.
	/// </summary>
	public void LockAll(bool excludeMysteryIsland = false) {
		MKLog.Log("================LOCK ALL");

		catButton.Interactable = false;
		homeButton.Interactable = false;
		visitButton.Interactable = false;
		mysteryIslandButton.Interactable = excludeMysteryIsland;
        returnToMapButton.Interactable = false;
        
		mapManager.ZoomedLocation.LockView = true;
        mapManager.LockLocations(true);
	}

	/// <summary>
	/// Uses the location's position in the cached locations array as the index for the map
	/// manager's index-based calls. A null or unmatched location falls back to index 0. Everything
	/// is then locked except that one location, which pulses and shows a tap hint.
	/// </summary>
	public void ForceTapLocation(LocationItem location = null)
	{
        Debug.LogErrorFormat("Location: " + (location != null ? location.NameText : "null"));

		int forcedIndex = 0;
        if (location != null)
        {
            if (locations == null)
            {
                locations = this.GetComponentsInChildren<MapLocation>(true);
            }

            for (int i = 0; i < locations.Length; i++)
            {
                var mapLoc = locations[i];
                if (mapLoc.LocationItem == location)
                {
                    forcedIndex = i;
                    Debug.LogErrorFormat("Index found: " + forcedIndex);
                    break;
                }
            }
        }

        Debug.LogErrorFormat("Index: " + forcedIndex);

        MKLog.Log("================FORCE TAP LOCATION");
		catButton.Interactable = false;
		homeButton.Interactable = false;
		visitButton.Interactable = false;
        mysteryIslandButton.Interactable = false;
        returnToMapButton.Interactable = false;

		mapManager.ZoomedLocation.LockView = true;
		mapManager.LockLocations(true);

		mapManager.UnlockLocation(forcedIndex);
		mapManager.PulseLocation(forcedIndex, true);
		mapManager.ShowFTUTapAtLocation(forcedIndex);
	}

	/// <summary>
	/// Leaves only the visit button usable and pulsing, and unlocks and pulses location 0. Any
	/// earlier tutorial hand is removed first, so only one hand loops over the visit button,
	/// repeating every 1.5 seconds.
	/// </summary>
	public void ForceVisit() {
		MKLog.Log("================FORCE VISIT");
		catButton.Interactable = false;
		homeButton.Interactable = false;
		mysteryIslandButton.Interactable = false;
        returnToMapButton.Interactable = false;

		visitButton.Interactable = true;
		visitButton.Pulsing = true;
		mapManager.LockLocations(true);
		mapManager.UnlockLocation(0);
		mapManager.PulseLocation(0, true);
		mapManager.ZoomedLocation.LockView = true;

		KillHand();
		tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)visitButton.transform, 0.3f, 1f);
		tutorialHand.LoopDelay = 1.5f;
	}

	/// <summary>
	/// Locks all buttons and locations, then unlocks and pulses location 0, forces the rush state
	/// there and shows the tap hint.
	/// </summary>
	public void ForceRush() {
		MKLog.Log("================FORCE RUSH");

		catButton.Interactable = false;
		homeButton.Interactable = false;
		visitButton.Interactable = false;
        mysteryIslandButton.Interactable = false;
        returnToMapButton.Interactable = false;

		mapManager.ZoomedLocation.LockView = true;
		mapManager.LockLocations(true);

		mapManager.UnlockLocation(0);
		mapManager.PulseLocation(0, true);
		mapManager.ForceRushAtLocation(0, true);
		mapManager.ShowFTUTapAtLocation(0);
	}

    /// <summary>
    /// Marks the given location with a pulse, a soft rush and a tap hint, without locking anything
    /// else.
    /// </summary>
    public void SoftRush(LocationItem location)
    {
        mapManager.PulseLocation(location);
        mapManager.SoftRushAtLocation(location);
        mapManager.ShowFTUTapAtLocation(location);
    }

	/// <summary>
	/// Leaves only the cat button usable and pulsing, with a looping tutorial hand. OnPanelShown
	/// removes the hand once the cat selection panel appears.
	/// </summary>
	public void ForceCatSelect() {
		MKLog.Log("================FORCE CAT SELECT");

		catButton.Interactable = true;
		homeButton.Interactable = false;
		visitButton.Interactable = false;
        mysteryIslandButton.Interactable = false;
        returnToMapButton.Interactable = false;
		catButton.Pulsing = true;
		mapManager.ZoomedLocation.LockView = true;

		KillHand();
		tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)catButton.transform, 0.3f, 1f);
		tutorialHand.LoopDelay = 1.5f;
	}

	/// <summary>
	/// Re-enables every button, stops all pulsing, and unlocks the view and the locations. It also
	/// clears soft rush on each cached location if the cache exists.
	/// </summary>
	public void ReturnToNormal() {
		MKLog.Log("================RETURN TO NORMAL");

		catButton.Interactable = true;
		homeButton.Interactable = true;
		visitButton.Interactable = true;
		visitButton.Pulsing = false;
		catButton.Pulsing = false;
        mysteryIslandButton.Interactable = true;
        mysteryIslandButton.Pulsing = false;
        returnToMapButton.Interactable = true;
        returnToMapButton.Pulsing = false;

		mapManager.ZoomedLocation.LockView = false;

		mapManager.PulseLocation(0, false);
		mapManager.ForceRushAtLocation(0, false);
		mapManager.LockLocations(false);

		if (locations != null)
		{
			foreach (MapLocation loc in locations)
			{
				loc.SoftRush(false);
			}
		}
	}

	/// <summary>
	/// Simulates a tap on the first cached location that matches. Island locations use IslandTapped
	/// and the others use IconTapped. If nothing matches, nothing happens.
	/// </summary>
	public void ForceZoomedView(LocationItem location)
	{
		for (int i = 0; i < locations.Length; i++)
		{
			var mapLoc = locations[i];
			if (mapLoc.LocationItem == location)
			{
				if (mapLoc.LocationItem as IslandLocationItem != null)
				{
					mapLoc.IslandTapped();
				}
				else
				{
					mapLoc.IconTapped();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Releases the current tutorial hand through the paw manager and drops the reference, so a
	/// second call does nothing.
	/// </summary>
	private void KillHand()
	{
		if (tutorialHand != null)
		{
			PawManager.Instance.CleanupHand(tutorialHand);
			tutorialHand = null;
		}
	}

	/// <summary>
	/// Registered in OnShow. Removes the tutorial hand as soon as a cat selection panel is shown.
	/// </summary>
	private void OnPanelShown(Panel panel)
	{
		if (panel as CatSelectionPanel != null)
		{
			KillHand();
		}
	}
	
    /// <summary>
    /// Left empty, so the back action does nothing while the map is open.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
