/*
 * Tracks cats sent out exploring, saves them to player prefs, and turns each return into a reward
 * panel. Cats enter through AddExploringCat with a return time. While the house is in the
 * exploration or visiting state, Update resets found-counters whose cooldown has passed. Once the
 * screen has stayed idle long enough, it also completes every cat whose return time is due.
 * Completion puts the cat back in its room and, when rewards are allowed, configures an
 * ExplorationPanel with either forced rewards or a randomised set of cat, furniture, hat, XP, gem,
 * hardware, candy, coin or chest rewards. Persisted counters and dates cap how many cats and
 * furniture can be found until a cooldown resets them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TorvaRa;
using System.Text;

/// <summary>
/// Scene-level singleton; other code reaches it through Instance, which is set in Awake, so callers
/// need Awake to have run first.
/// </summary>
public class ExplorationManager : MonoBehaviour {
	/// <summary>
	/// Player-prefs key under which the exploring list is stored as JSON by SaveExploringCats and
	/// read back by LoadExploringCats.
	/// </summary>
	private const string prefsKey = "ExplorationManager_Collection";
	/// <summary>
	/// Player-prefs flag backing HardwareRewardsEnabled; once true it is never cleared by this
	/// class.
	/// </summary>
	private const string hardwareRewardsEnabledKey = "ExplorationManager_HardwareRewardsEnabled";
	[Header("Collections")]
	[SerializeField] private List<CustomKittyAttributes> exploringCats;
	private List<IReward<PlayerReward>> rewards;
	[SerializeField] private int sessionLengthInMins;

	[Header("Randomised Rewards")]
	[SerializeField] private RandomisedRewardData hardwareRewardData;
	[SerializeField] private RandomisedRewardData gemRewardData;

	[Header("Quest Boosts")]
	[SerializeField] private QuestOddsBoost hardwareQuestBoost;
	[SerializeField] private QuestOddsBoost furnitureQuestBoost;

	/// <summary>
	/// Rewards that replace the randomised roll for the next completed exploration;
	/// RemoveExploringCat clears it after handing it to a panel.
	/// </summary>
	private List<IReward<PlayerReward>> forcedRewards;

	/// <summary>
	/// Signature shared by the start and end events: the cat and the location it went to or came
	/// back from.
	/// </summary>
	public delegate void ExplorationDelegate(CustomKittyAttributes kitty, LocationItem location);
	/// <summary>
	/// Raised by AddExploringCat after the cat has been saved as exploring.
	/// </summary>
	public event ExplorationDelegate onCatExplorationStart;
	/// <summary>
	/// Raised by RemoveExploringCat after the cat is back home, and only when its location object
	/// is not null.
	/// </summary>
	public event ExplorationDelegate onCatExplorationEnd;

	public static ExplorationManager Instance { get; private set; }

	public List<CustomKittyAttributes> ExploringCats { get { return exploringCats; } }
    /// <summary>
    /// Builds a new list on every access by looking up each exploring cat's location name and
    /// keeping those whose location is an island, so callers can modify the result without touching
    /// exploringCats.
    /// </summary>
    public List<CustomKittyAttributes> ExploringMysteryIslandCats
    {
        get
        {
            List<CustomKittyAttributes> list = new List<CustomKittyAttributes>();
            foreach(CustomKittyAttributes cat in exploringCats)
            {
                LocationItem location = LocationManager.Instance.GetLocationWithName(cat.location);
                if(location != null && location as IslandLocationItem != null)
                {
                    list.Add(cat);
                }
            }

            return list;
        }
    }

	/// <summary>
	/// Lure pairing fed to location.CalculateChance when candy drop rates are chosen.
	/// </summary>
	public LocationItem.LureCombo LureCombo { get; set; }
	/// <summary>
	/// Lure odds read by GetChestTypeFromIslandLure; that method overwrites this when called with
	/// checkLure set, otherwise it uses whatever was last stored.
	/// </summary>
	public LuresManager.Lure Lure { get; set; }

	public int SessionLength { get { return sessionLengthInMins; } }
	/// <summary>
	/// Same field that ForceNextRewards sets; a null or empty list means the next return is
	/// randomised.
	/// </summary>
	public List<IReward<PlayerReward>> ForcedExplorationRewards {
		get { return forcedRewards; }
		set { forcedRewards = value; }
	}

	public UnlockSpecialPanel CatUnlockSpecialPanel { get; set; }

	/// <summary>
	/// Reads the persisted flag and, the first time all tutorial groups are complete, writes it as
	/// true so later reads no longer depend on tutorial state.
	/// </summary>
	public static bool HardwareRewardsEnabled {
		get {
			bool rewardsEnabled = MKPlayerPrefs.GetBool (hardwareRewardsEnabledKey, false);
			if (!rewardsEnabled && StoryMomentManager.Instance.AllTutorialGroupsCompleted ()) {
				HardwareRewardsEnabled = true;
				return true;
			}

			return rewardsEnabled;
		}
		// Ignores the assigned value and always stores true, so assigning false has no effect.
		set { MKPlayerPrefs.SetBool (hardwareRewardsEnabledKey, true); }
	}

	/// <summary>
	/// Registers the singleton and creates the persisted counters before Start loads the exploring
	/// list.
	/// </summary>
	private void Awake () {
		// A later duplicate is disabled and destroyed. Instance stays with the first one and no prefs are built
		// for the duplicate.
		if (Instance != null && Instance != this) {
			enabled = false;
			Destroy (this);
			return;
		}

		Instance = this;

		// Each counter is backed by its own player-prefs key, so values survive restarts and start
		// at 0 on a fresh install.
		rareCatsFound = new ObservablePrefInt (rareCatsFoundKey, 0);
		commonCatsFound = new ObservablePrefInt (commonCatsFoundKey, 0);
		furnitureFound = new ObservablePrefInt (furnitureFoundKey, 0);
		hatsFound = new ObservablePrefInt (hatsFoundKey, 0);

		// DateTime.MaxValue means "no cooldown running": now minus MaxValue is negative, so
		// CheckRewardDates never treats that cooldown as elapsed.
		rareCatsFoundDate = new ObservablePrefDateTime (rareCatsFoundDateKey, DateTime.MaxValue);
		commonCatsFoundDate = new ObservablePrefDateTime (commonCatsFoundDateKey, DateTime.MaxValue);
		furnitureFoundDate = new ObservablePrefDateTime (furnitureFoundDateKey, DateTime.MaxValue);
		hatsFoundDate = new ObservablePrefDateTime (hatsFoundDateKey, DateTime.MaxValue);

		repeatExplorationWaitCount = new ObservablePrefInt (repeatExplorationWaitCountKey, 0);

		// The cooldown starts enabled; the debug toggle can switch it off, which makes
		// CheckRewardDates reset the counters every frame.
		toggleCooldown = true;
		DebugMenu.Instance.SetToggle ("ExplorationManager_ResetRewardsCooldown", "Rewards Cooldown", toggleCooldown, value => {
			toggleCooldown = value;
			ToggleRewardsCooldown (value);
		});
	}

	/// <summary>
	/// Loads in Start rather than Awake, so the serialized inspector list is used until then and is
	/// replaced only if saved data exists.
	/// </summary>
	private void Start () {
		LoadExploringCats ();
	}

	private void Update () {
		// During the tutorial moment with this id, the map panel is hidden whenever some other
		// panel than the map, dialogue or daily rewards panel is active.
		if (!StoryMomentManager.Instance.AllTutorialGroupsCompleted() 
            && StoryMomentManager.Instance.CurrentGroup(false) != null 
			&& StoryMomentManager.Instance.CurrentGroup(false).GetCurrentMoment () != null 
			&& StoryMomentManager.Instance.CurrentGroup(false).GetCurrentMoment ().MomentId == "FTURushExplorationTwo"
			&& Singleton<PanelManager>.Instance.GetActivePanel() != Singleton<PanelManager>.Instance.GetPanel<MapPanel>()
			&& Singleton<PanelManager>.Instance.GetActivePanel() != Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>()
			&& Singleton<PanelManager>.Instance.GetActivePanel() != Singleton<PanelManager>.Instance.GetPanel<DailyRewardsPanel>()) {
			Singleton<PanelManager>.Instance.GetPanel<MapPanel>().Hide ();
		}

		// Outside the exploration and visiting states neither cooldowns nor returns are processed,
		// so cats due back wait until one of those states is entered.
		if (!HouseController.Instance.StateMachine.IsState (typeof(ExplorationState)) 
			&& !HouseController.Instance.StateMachine.IsState (typeof(VisitingState))) {
			return;
		}

		// Cooldowns are reset before returns are handled, so a return in the same frame already
		// sees the reset counters.
		CheckRewardDates ();
		CheckDelayedPanelEvent ();
	}

	private void ToggleRewardsCooldown (bool toggle) {
		toggleCooldown = toggle;
	}

	/// <summary>
	/// Keys for the persisted found-counters; changing them orphans existing saved progress.
	/// </summary>
	private const string rareCatsFoundKey = "ExplorationManager_RareCatsFound";
	private const string commonCatsFoundKey = "ExplorationManager_CommonCatsFound";
	private const string furnitureFoundKey = "ExplorationManager_FurnitureFound";
	private const string hatsFoundKey = "ExplorationManager_HatsFound";
	public ObservablePrefInt rareCatsFound;
	public ObservablePrefInt commonCatsFound;
	public ObservablePrefInt furnitureFound;
	public ObservablePrefInt hatsFound;

	private const string rareCatsFoundDateKey = "ExplorationManager_RareCatsFoundDate";
	private const string commonCatsFoundDateKey = "ExplorationManager_CommonCatsFoundDate";
	private const string furnitureFoundDateKey = "ExplorationManager_FurnitureFoundDate";
	private const string hatsFoundDateKey = "ExplorationManager_HatsFoundDate";
	public ObservablePrefDateTime rareCatsFoundDate;
	public ObservablePrefDateTime commonCatsFoundDate;
	public ObservablePrefDateTime furnitureFoundDate;
	public ObservablePrefDateTime hatsFoundDate;

	/// <summary>
	/// Inspector-tuned odds and amount range for gem and hardware rewards.
	/// </summary>
	[Serializable]
	private struct RandomisedRewardData {
		[SerializeField, Range(0f, 100f)] private int percentage;
		[SerializeField] private int min;
		[SerializeField] private int max;

		public int Percentage {
			get { return percentage; }
		}

		/// <summary>
		/// Unity's integer Random.Range excludes max, so min 5 and max 10 yield 5 to 9, and equal
		/// bounds yield min.
		/// </summary>
		public int Value {
			get { return UnityEngine.Random.Range (min, max); }
		}
	}

	/// <summary>
	/// Inspector-tuned quest help: FindBoost raises the overall hardware chance, and
	/// SpecificPercentage is the chance of picking the item an active quest asks for.
	/// </summary>
	[Serializable]
	private struct QuestOddsBoost {
		[SerializeField, Range(0f, 100f), Tooltip("% Boost in chance to find item type on top of normal % chance.")]
		private int findBoost;

		[SerializeField, Range(0f, 100f), Tooltip("% chance of immediately selecting the required item instead of using random selection.")]
		private int specificPercentage;

		public int FindBoost {
			get { return findBoost; }
		}

		public int SpecificPercentage {
			get { return specificPercentage; }
		}
	}

	/// <summary>
	/// Seconds the game has stayed ready without interruption; reaching cleanWaitTimeRequired
	/// triggers one check for due returns.
	/// </summary>
	private float cleanWaitTimePassed = 0f;
	private const float cleanWaitTimeRequired = 0.7f;

	/// <summary>
	/// When false, CheckRewardDates resets every found-counter each frame, which removes the find
	/// limits.
	/// </summary>
	private bool toggleCooldown = false;

	// Used for checking the below conditions. If < = 0 then all's good mate, if > 0 then waaait a few more times before rolling for a bonus.
	public ObservablePrefInt repeatExplorationWaitCount;
	private const string repeatExplorationWaitCountKey = "ExplorationManager_RepeatExplorationWaitCount";

	/// <summary>
	/// True only when no passive collection, panel, pause, edit mode, room selection, kitty camera
	/// or pending anytime story group is in progress, so a reward panel never opens on top of them.
	/// </summary>
	private bool IsReadyToProcess () {
		return !HouseController.Instance.IsCollectingPassiveRewards && 
			Singleton<PanelManager>.Instance.GetActivePanel () == null && 
			Time.timeScale > 0 && 
			ItemPlacement.Instance.CurrentEditMode == ItemPlacement.EditModes.None && 
			!RoomSelectionManager.Instance.IsSelectingRoom && 
			MasterCamera.Instance.CurrentCamType != CameraNode.CameraNodeTypes.Kitty &&
			(!MKPlayerPrefs.HasKey ("Story_Moment_Current_AnyTime_Group") || string.IsNullOrEmpty (MKPlayerPrefs.GetString ("Story_Moment_Current_AnyTime_Group", string.Empty)));
	}

	/// <summary>
	/// Debounces returns: the game must stay ready for 0.7 s of frame time in a row. At 60 fps that
	/// is about 42 frames; any not-ready frame restarts the count.
	/// </summary>
	private void CheckDelayedPanelEvent () {
		if (IsReadyToProcess ()) {
			if (cleanWaitTimePassed >= cleanWaitTimeRequired) {
				DateTime now = DateTime.Now;

				// Due cats are collected first because CompleteCatExploration removes them from
				// exploringCats, and removing inside the foreach would throw.
				List<CustomKittyAttributes> completeList = new List<CustomKittyAttributes> ();

				foreach (CustomKittyAttributes kitty in exploringCats) {
					// A return time equal to or before now counts as due; several cats can
					// complete in the same pass.
					TimeSpan difference = (DateTime)kitty.explorationReturn - now;

					if (difference.TotalSeconds <= 0) {
						completeList.Add (kitty);
					}
				}

				foreach (CustomKittyAttributes kitty in completeList) {
					CompleteCatExploration (kitty);
				}

				// Resets after every check, so the next check needs another full 0.7 s even if no
				// cat was due.
				cleanWaitTimePassed = 0f;
			} else {
				cleanWaitTimePassed += Time.deltaTime;
			}
		} else {
			cleanWaitTimePassed = 0f;
		}
	}

	/// <summary>
	/// Overrides the randomised rewards for the next return only, since RemoveExploringCat clears
	/// forcedRewards once a panel takes them.
	/// </summary>
	public void ForceNextRewards (List<IReward<PlayerReward>> forcedRewards) {
		this.forcedRewards = forcedRewards;
	}

	/// <summary>
	/// A cat whose exploring flag is already off is only dropped from the list, with no rewards and
	/// no story trigger.
	/// </summary>
	public void CompleteCatExploration (CustomKittyAttributes kitty) {
		MKLog.Log ("ReturnExploringCat");

		if (!kitty.exploring) {
			RemoveKittyFromExploringCatsList (kitty);
			return;
		}

		// The story trigger fires after the cat is home, including when RemoveExploringCat
		// returned early.
		RemoveExploringCat (kitty);
		StoryMomentManager.Instance.TriggerMomentOnCurrentGroup (StoryMomentManager.MomentTriggers.ExplorationComplete, false);
	}

	/// <summary>
	/// Brings a cat home: unlocks its island, removes it from the list, updates the owned copy,
	/// places a rig in its room and, if allowed, opens the reward panel.
	/// </summary>
	public void RemoveExploringCat (CustomKittyAttributes kitty, bool allowRewards = true) {
		if (kitty == null) {
			return;
		}

		LocationItem location = kitty.locationObject;
		// The island lock state is set before the list check, so it changes even when the cat was
		// not in the list.
		if (location as IslandLocationItem != null) {
			LocationManager.Instance.SetIslandLockState (location.Id, true);
		}
			
		// Stops here for a cat not in the list, so a repeated call can't grant rewards twice.
		if (!RemoveKittyFromExploringCatsList (kitty)) {
			return;
		}

		// The owned copy is matched by catId, so it may be a different object from kitty; it is
		// the one that gets saved.
		CustomKittyAttributes owned = PlayerKitties.Instance.CatCollection.FirstOrDefault (x => x.catId == kitty.catId);
		if (owned != null) {
			owned.exploring = false;
			owned.placed = true;
			owned.location = null;
			PlayerKitties.Instance.SaveCats (false);
		}
			
		RoomManager room = HouseController.Instance.GetRoom (kitty.roomNumber);
		if (room != null) {
			// If the cat is already in its room, the method stops here, with no rewards panel and
			// no end event.
			bool alreadyExists = room.RoomKitties.KittiesInRoom.FirstOrDefault (x => x.Attributes.catId == kitty.catId) != null;
			if (alreadyExists) {
				Debug.LogFormat ("Already added to room {0}, ignoring attempt", kitty.roomNumber);
				return;
			}
		}

		// Reuses an existing kitty item if one is loaded; otherwise a new kitty is generated from
		// the attributes and added to the room.
		KittyItem item = KittyManager.Instance.GetKittyItem (kitty.catId);
		if (item != null) {
			item.AddKittyRig (HouseController.Instance.GetRoom (kitty.roomNumber), false);
		} else {
			HouseController.Instance.AddCat (KittyGenerator.Instance.LoadKitty (kitty, false), HouseController.Instance.GetRoom (kitty.roomNumber), null);
		}

		if (allowRewards) {
			bool overHourExploration = false;

			// Trip length comes from the stored start and return times, not the real time spent
			// away: 90 minutes sets the flag, 59 does not.
			double explorationDifference = ((DateTime)kitty.explorationReturn - (DateTime)kitty.explorationStart).TotalMinutes;
			if (explorationDifference >= 60) {
				overHourExploration = true;
			}

			if (location != null) {
				MKLog.Log ("Instantiating explorationPanel");

				// A fresh panel instance is made for each return from the panel manager's template
				// and parented under its scalar parent.
				ExplorationPanel explorationPanel = Instantiate(Singleton<PanelManager>.Instance.GetPanel<ExplorationPanel>(), Singleton<PanelManager>.Instance.ScalarParent);
				if (explorationPanel != null) {
					// Forced rewards are used as given and skip every random roll and counter
					// update.
					if (forcedRewards != null && forcedRewards.Count > 0) {
						MKLog.Log ("Configuring with forced rewards.");

						explorationPanel.Configure (location, kitty, forcedRewards);
					} else {
						MKLog.Log ("Configuring with randomized rewards");

						explorationPanel.Configure (location, kitty, RandomisedRewards (kitty, location, overHourExploration));
					}

					// Cleared only when a panel was created, so forced rewards carry over to the
					// next return if instantiation gave null.
					forcedRewards = null;
				}
			}
		}

		if (location != null && onCatExplorationEnd != null) {
			onCatExplorationEnd.Invoke (kitty, location);
		}
	}

	/// <summary>
	/// Returns whether the cat was in the list; the list is saved right after a removal so a
	/// restart won't bring the cat back.
	/// </summary>
	private bool RemoveKittyFromExploringCatsList (CustomKittyAttributes kitty) {
		if (kitty == null) {
			return false;
		}

		if (exploringCats.Contains (kitty)) {
			exploringCats.Remove (kitty);

			SaveExploringCats ();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Resets the rare-cat, common-cat and furniture counters once a limit was reached and its
	/// cooldown hours have passed; hats are not handled here.
	/// </summary>
	private void CheckRewardDates () {
        DateTime now = DateTime.Now;

		// With precedence applied this reads (cooldown on and count reached and hours passed) or
		// cooldown off. For example, with a find count of 3 and a duration of 24, a count of 3
		// whose date is 25 hours old resets to 0.
		if (toggleCooldown && (rareCatsFound >= PlayerDataManager.Instance.Exploration.RareCatFindCount &&
			(now - rareCatsFoundDate).TotalHours >= PlayerDataManager.Instance.Exploration.RareCatFindDuration) || !toggleCooldown) {
			rareCatsFound.Value = 0;
			rareCatsFoundDate.Value = DateTime.MaxValue;
		}

		if (toggleCooldown && (commonCatsFound >= PlayerDataManager.Instance.Exploration.CommonCatFindCount &&
			(now - commonCatsFoundDate).TotalHours >= PlayerDataManager.Instance.Exploration.CommonCatFindDuration) || !toggleCooldown) {
			commonCatsFound.Value = 0;
			commonCatsFoundDate.Value = DateTime.MaxValue;
		}

		if (toggleCooldown && (furnitureFound >= PlayerDataManager.Instance.Exploration.FurnitureFindCount &&
			(now - furnitureFoundDate).TotalHours >= PlayerDataManager.Instance.Exploration.FurnitureFindDuration) || !toggleCooldown) {
			furnitureFound.Value = 0;
			furnitureFoundDate.Value = DateTime.MaxValue;
		}
	}

	/// <summary>
	/// Returns an empty list rather than null when no event is running or no location is given, so
	/// callers can iterate directly.
	/// </summary>
	private List<IReward<PlayerReward>> GetSpecialEventRewardsOfType (PlayerReward.Reward reward, LocationItem location) {
		SpecialEvent specialEvent = SpecialEventManager.Instance.GetCurrentEvent ();
		if (specialEvent == null || location == null) {
			return new List<IReward<PlayerReward>> ();
		}

		return specialEvent.GetRewardsOfType (reward, SpecialEventManager.RewardGiverType.Exploration, location);
	}

	/// <summary>
	/// Grants at most one event cat the player doesn't own yet, trying rewards in list order until
	/// one roll succeeds.
	/// </summary>
	private List<IReward<PlayerReward>> GetSpecialEventCatRewards (LocationItem location, float totalChanceBoost) {
		List<IReward<PlayerReward>> rewards = GetSpecialEventRewardsOfType (PlayerReward.Reward.Cat, location);
		List<IReward<PlayerReward>> catRewards = new List<IReward<PlayerReward>> ();

		// The foreach casts each entry to SpecialEventReward, so the list must hold only that
		// type.
		foreach (SpecialEventReward reward in rewards) {
			if (reward.Type != PlayerReward.Reward.Cat) {
				continue;
			}

			if (PlayerKitties.Instance.ContainsKitty ((reward.RewardItem as KittyItem).Attributes)) {
				continue;
			}

			CatReward specialEventReward = SpecialEventManager.GenerateCatReward (reward);
			if (specialEventReward == null) {
				Debug.Log ("Unable to generate Cat Reward from Special Reward");
				continue;
			}

			// The boost scales the base chance: a chance of 0.1 with a boost of 0.5 gives 0.15,
			// and anything at or above 1 always succeeds.
			float chance = specialEventReward.Chance + (specialEventReward.Chance * totalChanceBoost);
			float roll = UnityEngine.Random.Range (0f, 1f);

			// The float Random.Range includes both ends, so a roll of exactly 0 passes even a
			// chance of 0.
			if (roll <= chance) {
				catRewards.Add (specialEventReward);
				return catRewards;
			}
		}

		return catRewards;
	}

	/// <summary>
	/// Same first-success roll as the cat version, without an ownership check; the won item is
	/// marked owned here, before any panel shows it.
	/// </summary>
	private List<IReward<PlayerReward>> GetSpecialEventFurnitureRewards (LocationItem location, float totalChanceBoost) {
		List<IReward<PlayerReward>> rewards = GetSpecialEventRewardsOfType (PlayerReward.Reward.Furniture, location);
		List<IReward<PlayerReward>> furnitureRewards = new List<IReward<PlayerReward>> ();

		foreach (SpecialEventReward reward in rewards) {
			if (reward.Type != PlayerReward.Reward.Furniture) {
				continue;
			}

			FurnitureReward specialEventReward = SpecialEventManager.GenerateFurnitureReward (reward);
			if (specialEventReward == null) {
				Debug.Log ("Unable to generate Furniture Reward from Special Reward");
				continue;
			}

			float chance = specialEventReward.Chance + (specialEventReward.Chance * totalChanceBoost);
			float roll = UnityEngine.Random.Range (0f, 1f);

			if (roll <= chance) {
				furnitureRewards.Add (specialEventReward);
				ItemManager.Instance.SetItemOwned (specialEventReward.ShopItem, 1, false);
				return furnitureRewards;
			}
		}

		return furnitureRewards;
	}

	/// <summary>
	/// Same first-success roll, but a hat also needs the player's level to be at least its minimum,
	/// and it is unlocked here immediately.
	/// </summary>
	private List<IReward<PlayerReward>> GetSpecialEventHatRewards(LocationItem location, float totalChanceBoost) {
		List<IReward<PlayerReward>> rewards = GetSpecialEventRewardsOfType (PlayerReward.Reward.Hat, location);
		List<IReward<PlayerReward>> hatRewards = new List<IReward<PlayerReward>> ();

		foreach (SpecialEventReward reward in rewards) {
			if (reward.Type != PlayerReward.Reward.Hat) {
				continue;
			}

			HatReward specialEventReward = SpecialEventManager.GenerateHatReward (reward);
			if (specialEventReward == null) {
				Debug.Log ("Unable to generate Hat Reward from Special Reward");
				continue;
			}

			float chance = specialEventReward.Chance + (specialEventReward.Chance * totalChanceBoost);
			float roll = UnityEngine.Random.Range (0f, 1f);

			if (PlayerLevel.Instance.Level >= specialEventReward.HatItem.MinimumLevel && roll <= chance) {
				hatRewards.Add (specialEventReward);
				HatManager.Instance.SetHatUnlocked (specialEventReward.HatItem);
				return hatRewards;
			}
		}

		return hatRewards;
	}

	/// <summary>
	/// Rolls the location's unfound cats and returns at most one, counting it toward the rare-cat
	/// limit.
	/// </summary>
	private List<IReward<PlayerReward>> GetCatRewards (CustomKittyAttributes kitty, LocationItem location, float totalChanceBoost) {
        Debug.LogFormat("GetCatRewards() totalChanceBoost: {0}", totalChanceBoost);

        // Luck applies only while the cat's treat or hat is incomplete and the multiplier is above
        // 1. A boost of 0.4 with luck 3 gives 1.2, which is clamped to 1.
        if (!kitty.IsTreatComplete() || !kitty.IsHatComplete())
        {
            if (kitty.luckMultiplier > 1f)
            {
                totalChanceBoost = Mathf.Clamp01(totalChanceBoost * kitty.luckMultiplier);
            }
        }
        Debug.LogFormat("LUCK GetCatRewards() totalChanceBoost: {0}", totalChanceBoost);

		List<IReward<PlayerReward>> catRewards = new List<IReward<PlayerReward>> ();

		// With integer counts this is found >= total, so a total of 2 blocks a third rare cat
		// until CheckRewardDates resets the counter.
		if (rareCatsFound > PlayerDataManager.Instance.Exploration.RareCatFindTotal - 1) {
			MKLog.Log ("Rare cat found limit reached");
			return catRewards;
		}

		if (location != null) {
			foreach (CatReward reward in location.LocationKittiesUnfound) {
				// The parent is assigned to every reward that is tried, including ones that fail
				// their roll.
				reward.Parent = Singleton<PanelManager>.Instance.ScalarParent;

				float chance = reward.Chance + (reward.Chance * totalChanceBoost);
				float roll = UnityEngine.Random.Range (0f, 1f);

				if (roll <= chance) {
					catRewards.Add (reward);
					rareCatsFound.Value += 1;
					rareCatsFoundDate.Value = DateTime.Now;
				}

				// Stops at the first success, so cats later in the list are only rolled when
				// earlier ones fail.
				if (catRewards.Count > 0) {
					break;
				}
			}
		}

		return catRewards;
	}

	/// <summary>
	/// Fallback cat used by RandomisedRewards when no rare cat was won; returns null when the roll
	/// fails or the common limit is reached.
	/// </summary>
	private CatReward GetCommonCatReward () {
		// Integer Range(0, 100) yields 0 to 99, so the odds are 15 in 100 above level 8 and 40 in
		// 100 otherwise.
		bool canGetCommon = UnityEngine.Random.Range (0, 100) < (PlayerLevel.Instance.Level.Value > 8 ? 15 : 40);

		MKLog.Log ("Common cat rewards");

		if (canGetCommon && commonCatsFound < PlayerDataManager.Instance.Exploration.CommonCatFindTotal) {
			CatReward reward = new CatReward (new PlayerReward (PlayerReward.Reward.Cat, 0, "Exploration"));
			reward.Parent = Singleton<PanelManager>.Instance.ScalarParent;
			reward.IsCommon = true;

			commonCatsFound.Value += 1;
			// The cooldown date is set only when the count hits the total exactly, so the cooldown
			// starts once the last allowed common cat is found.
			if (commonCatsFound == PlayerDataManager.Instance.Exploration.CommonCatFindTotal) {
				commonCatsFoundDate.Value = DateTime.Now;
			}

			return reward;
		} else {
			MKLog.Log ("Common cat found limit reached");
		}

		return null;
	}

	/// <summary>
	/// The chance is the inspector percentage, raised by the quest boost and capped at 100 while a
	/// hardware request quest is active.
	/// </summary>
	private HardwareReward GetHardwareReward (LocationItem location) {
		int chance = hardwareRewardData.Percentage;

		HardwareRequestQuestFactory.HardwareRequestQuest hardwareQuest = KittyQuestManager.Instance.GetFirstActiveQuestOfType<HardwareRequestQuestFactory.HardwareRequestQuest>();
		if (hardwareQuest != null) {
			chance = Mathf.Min(chance + hardwareQuestBoost.FindBoost, 100);
		}

		if (UnityEngine.Random.Range (0, 100) <= chance) {
			MaterialItem item = null;

			// A second roll decides whether the quest's requested item is given instead of a
			// random one.
			if (hardwareQuest != null && UnityEngine.Random.Range (0, 100) <= hardwareQuestBoost.SpecificPercentage) {
				item = HardwareManager.Instance.GetHardwareItemWithName (hardwareQuest.HardwareName);
			}

			// Falls back to a random item from all hardware when there is no quest, the specific
			// roll failed, or the name lookup found nothing.
			if (item == null) {
				item = HardwareManager.Instance.AllHardware.RandomItem ();
			}

			return new HardwareReward (new PlayerReward (PlayerReward.Reward.Hardware, hardwareRewardData.Value, "Exploration"), item, location);
		}

		return null;
	}

	/// <summary>
	/// Returns null when the chance roll fails; otherwise it returns a level-based amount scaled by
	/// three multipliers.
	/// </summary>
	private CoinReward GetCoinReward (CustomKittyAttributes kitty) {
		if (UnityEngine.Random.Range (0, 100) <= PlayerDataManager.Instance.Exploration.CoinRewardChance) {
			MKLog.Log ("Player successfull rolled to receive a coin reward", "yellow");

			MinMaxPair<int> minMaxCoins = new MinMaxPair<int> (PlayerDataManager.Instance.Exploration.GetMinCoinsForLevel (PlayerLevel.Instance.Level.Value), PlayerDataManager.Instance.Exploration.GetMaxCoinsForLevel (PlayerLevel.Instance.Level.Value));

			float luresMultiplier = GetCoinBonusRollMultiplier ();

            // lures are a chance modifier
			float luresChanceModifier = kitty.LuresChanceModifier;

			// treats are a coin modifier
			float treatMultiplier = kitty.coinMultiplier;

			// The maximum is exclusive here, so a min of 10 and a max of 20 give 10 to 19.
			int amount = UnityEngine.Random.Range (minMaxCoins.min, minMaxCoins.max);
			MKLog.Log ("Min coin: " + minMaxCoins.min + ". Max coin: " + minMaxCoins.max + ". Random: " + amount, "yellow");

			MKLog.Log ("coinBonusMultiplier: " + luresMultiplier + ". luresMultiplier: " + luresChanceModifier + ". treatMultiplier: " + treatMultiplier, "yellow");

			// Each multiplier adds its own extra on top of the base. With an amount of 100, a
			// bonus of 2, a lure of 1.2 and a treat of 1.5, the extras are 100, 20 and 50, for 270
			// in total.
			float luresMultiplierAddition = ((amount * luresMultiplier) - amount);
			float luresChanceModifierAddition = ((amount * luresChanceModifier) - amount);
			float treatMultiplierAddition = ((amount * treatMultiplier) - amount);
			MKLog.Log ("coinMultiplierAddition: " + luresMultiplierAddition + ". luresMultiplierAddition: " + luresChanceModifierAddition + ". treatsMultiplierAddition: " + treatMultiplierAddition, "yellow");

			// Extras are summed rather than multiplied together, and a multiplier below 1
			// subtracts from the total.
			float totalAmount = amount + luresMultiplierAddition + luresChanceModifierAddition + treatMultiplierAddition;
			MKLog.Log ("Total Coin Reward: " + Mathf.FloorToInt (totalAmount), "yellow");

			return new CoinReward (new PlayerReward (PlayerReward.Reward.Coins, Mathf.FloorToInt (totalAmount), "Exploration"));
		}
		MKLog.Log("Player FAILED rolled to receive a coin reward", "yellow");
		return null;
	}

	/// <summary>
	/// Returns 1 while the wait counter is above 0, using up one wait per call; otherwise it rolls
	/// every configured bonus.
	/// </summary>
	private float GetCoinBonusRollMultiplier () {
		float finalMultiplier = 1f;

		// Each call counts as one return, so with a wait of 3, the next three coin rolls get no
		// bonus and the fourth may.
		if (repeatExplorationWaitCount > 0) {
			repeatExplorationWaitCount.Value -= 1;
			MKLog.Log ("Player must wait " + repeatExplorationWaitCount + " more explore returns before receiving another bonus", "yellow");
		} else {
			// Every entry is rolled; a later success overwrites an earlier one, so the last
			// successful entry in list order wins.
			foreach (RepeatExplorationCoinBonus explorationDataEntry in PlayerDataManager.Instance.Exploration.RandomExplorationCoinBonuses) {
				float randomChance = UnityEngine.Random.Range (0f, 1f);

				MKLog.Log ("Random roll for " + explorationDataEntry.Multiplier + "x: " + randomChance, "yellow");

				if (randomChance <= explorationDataEntry.GetChanceForLevel (PlayerLevel.Instance.Level)) {
					finalMultiplier = explorationDataEntry.Multiplier;
					MKLog.Log ("Successful roll for " + explorationDataEntry.Multiplier + "x bonus", "yellow");
					// Each success restarts the wait at the configured minimum.
					repeatExplorationWaitCount.Value = PlayerDataManager.Instance.Exploration.RandomExplorationCoinBonusMinimumWait;
				}
			}

			if (finalMultiplier == 1f) {
				MKLog.Log ("Unsucessful bonus rolls", "yellow");
			}
		}

		return finalMultiplier;
	}

	/// <summary>
	/// Can return up to two furniture items: one from an active furniture quest and one from the
	/// general roll.
	/// </summary>
	private List<IReward<PlayerReward>> GetFurnitureRewards (LocationItem location, float totalChanceBoost, CustomKittyAttributes kitty) {
		MKLog.Log ("GetFurnitureRewards");

		List<IReward<PlayerReward>> rewards = new List<IReward<PlayerReward>> ();

		MKLog.Log ("GetFurnitureRewards: Quest check");

		AcquireFurnitureQuestFactory.AcquireFurnitureQuest furnitureQuest = KittyQuestManager.Instance.GetFirstActiveQuestOfType<AcquireFurnitureQuestFactory.AcquireFurnitureQuest>();
		// The quest reward is offered only if this location's furniture list contains the quest's
		// item id.
		if (furnitureQuest != null && location != null) {
			FurnitureReward reward = location.LocationFurniture.FirstOrDefault (x => x.ShopItem.ItemId == furnitureQuest.FurnitureID);

			if (reward != null && UnityEngine.Random.Range (0, 100) <= furnitureQuestBoost.SpecificPercentage) {
				reward.Parent = Singleton<PanelManager>.Instance.ScalarParent;
				reward.FoundExploring = true;

				rewards.Add (reward);
				ItemManager.Instance.SetItemOwned (reward.ShopItem, 1, false);

				furnitureFound.Value += 1;
				// The date starts updating from the second find onward; CheckRewardDates uses it
				// for the furniture cooldown.
				if (furnitureFound > 1) {
					furnitureFoundDate.Value = DateTime.Now;
				}
			}
		}

		MKLog.Log ("GetFurnitureRewards: Quest check complete.");

		// The quest reward above is still returned when the limit is reached; only the general
		// roll is skipped.
		if (furnitureFound > PlayerDataManager.Instance.Exploration.FurnitureFindTotal - 1) {
			MKLog.Log ("Furniture found limit reached");
			return rewards;
		}

		// The general find needs its own chance roll before the rarity roll happens.
		if (location != null && UnityEngine.Random.Range (0f, 1f) <= PlayerDataManager.Instance.Exploration.FurnitureRewardChance) {
			List<FurnitureReward> availableRewardsByRarity;

			// Picks a band: a roll up to the low chance gives the rarest items, up to 0.286 gives
			// the middle band, and anything higher gives the most common items.
			float roll = UnityEngine.Random.Range (0f, 1f);
			if (roll <= PlayerDataManager.Instance.Exploration.FurnitureLowFindChance) {
				availableRewardsByRarity = location.LocationFurniture.Where (x => x.Chance <= PlayerDataManager.Instance.Exploration.FurnitureLowFindChance).ToList ();
			} else if (roll <= 0.286f) {
				availableRewardsByRarity = location.LocationFurniture.Where (x => x.Chance > PlayerDataManager.Instance.Exploration.FurnitureLowFindChance 
					&& x.Chance <= PlayerDataManager.Instance.Exploration.FurnitureMediumFindChance).ToList ();
			} else {
				availableRewardsByRarity = location.LocationFurniture.Where (x => x.Chance > PlayerDataManager.Instance.Exploration.FurnitureMediumFindChance).ToList ();
			}

			// An empty band gives no general furniture this time, even though the find chance
			// passed.
			if (availableRewardsByRarity.Count == 0) {
				return rewards;
			}
		
			// The random pick may be the same item the quest path already added.
			FurnitureReward reward = availableRewardsByRarity.RandomItem ();

			reward.Parent = Singleton<PanelManager>.Instance.ScalarParent;
			reward.FoundExploring = true;
			rewards.Add (reward);

			ItemManager.Instance.SetItemOwned (reward.ShopItem, 1, false);

			furnitureFound.Value += 1;
			if (furnitureFound > 1) {
				furnitureFoundDate.Value = DateTime.Now;
			}
		}

		return rewards;
	}

	/// <summary>
	/// Uses the location's lure chance, times 100 and divided by 8 then truncated, to pick candy
	/// odds. It then maps a random value to the small, medium or large drop range using cumulative
	/// thresholds.
	/// </summary>
	private MinMaxPair<int> GetDropRatesFromCandyLure (LocationItem location = null) {
		float luresRandom = UnityEngine.Random.Range (0, 1f);
		CandyLure lure = CandyManager.Instance.GetChancesForCandyLure ((int)(location.CalculateChance (LureCombo, true) * 100f / 8f));
		// With a small chance of 0.5 and a medium chance of 0.3, values below 0.5 give small,
		// below 0.8 give medium, and the rest give large.
		if (luresRandom < lure.smallLureChance) {
			return new MinMaxPair<int> (PlayerDataManager.Instance.Exploration.MinSmallCandyDropRate, PlayerDataManager.Instance.Exploration.MaxSmallCandyDropRate);
		}
		if (luresRandom < lure.smallLureChance + lure.mediumLureChance) {
			return new MinMaxPair<int> (PlayerDataManager.Instance.Exploration.MinMediumCandyDropRate, PlayerDataManager.Instance.Exploration.MaxMediumCandyDropRate);
		}
		return new MinMaxPair<int> (PlayerDataManager.Instance.Exploration.MinLargeCandyDropRate, PlayerDataManager.Instance.Exploration.MaxLargeCandyDropRate);
	}

	/// <summary>
	/// Always returns one candy reward for a non-null location; the total boost is not used.
	/// </summary>
	public List<IReward<PlayerReward>> GetCandyRewards (LocationItem location, float totalChanceBoost) {
		List<IReward<PlayerReward>> rewards = new List<IReward<PlayerReward>> ();
		if (location == null) {
			return rewards;
		}
		MinMaxPair<int> dropRates = GetDropRatesFromCandyLure (location);
		// The +1 makes the configured maximum reachable with the exclusive integer Range.
		int amount = UnityEngine.Random.Range (dropRates.min, dropRates.max + 1);
		CandyReward candyReward = new CandyReward (new PlayerReward (PlayerReward.Reward.Candy, amount, "Exploration"), amount);
		rewards.Add (candyReward);
		return rewards;
	}

	/// <summary>
	/// Cumulative thresholds, as with candy: below the small chance gives Small, below small plus
	/// medium gives Medium, and otherwise Large.
	/// </summary>
	public KittyChestsManager.KittyChestType GetChestTypeFromIslandLure (LocationItem location = null, bool checkLure = false) {
		float luresRandom = UnityEngine.Random.Range (0, 1f);
		// checkLure replaces the Lure property with the odds for this location's island lure
		// before rolling.
		if (checkLure) {
			Lure = LuresManager.Instance.LureChances [PlayerLures.Instance.GetLure (location.Id).island];
		}
		if (luresRandom < Lure.smallLureChance) {
			return KittyChestsManager.KittyChestType.Small;
		}
		if (luresRandom < Lure.smallLureChance + Lure.mediumLureChance) {
			return KittyChestsManager.KittyChestType.Medium;
		}
		return KittyChestsManager.KittyChestType.Large;
	}

	/// <summary>
	/// Island returns always yield one chest, which is recorded as found right away and shown on
	/// the map panel's chest cells.
	/// </summary>
	private List<IReward<PlayerReward>> GetChestRewards (LocationItem location, float totalChanceBoost) {
		List<IReward<PlayerReward>> rewards = new List<IReward<PlayerReward>> ();
		if (location != null) {
			KittyChestsManager.KittyChestType chestType = GetChestTypeFromIslandLure (location, true);
			ChestReward chestReward = new ChestReward (new PlayerReward (PlayerReward.Reward.Chest, 0, "Exploration"), chestType, true);
			rewards.Add (chestReward);
			KittyChestsManager.Instance.UpdateChest (new KittyChestsManager.KittyChestItem {
				chestType = chestType,
				foundState = KittyChestsManager.ChestFoundStates.Found
			});
			Singleton<PanelManager>.Instance.GetPanel<MapPanel> ().UpdateChestCells ();
		}
		return rewards;
	}

	/// <summary>
	/// Rolls location hats only after the key for the completed LuckySpin moment exists, and
	/// returns at most one hat.
	/// </summary>
	private List<IReward<PlayerReward>> GetHatRewards (LocationItem location, float totalChanceBoost, CustomKittyAttributes kitty) {
		MKLog.Log ("GetHatRewards");

		List<IReward<PlayerReward>> hatRewards = new List<IReward<PlayerReward>> ();

		if (!MKPlayerPrefs.HasKey ("Completed_Moments_LuckySpin")) {
			return hatRewards;
		}

		if (location != null) {
			foreach (HatReward reward in location.LocationHats) {
				// Entries without a hat item are skipped and don't get a parent assigned.
				if (reward.HatItem == null) {
					continue;
				}

				reward.Parent = Singleton<PanelManager>.Instance.ScalarParent;
				reward.FoundExploring = true;

				float chance = reward.Chance + (reward.Chance * totalChanceBoost);
				float roll = UnityEngine.Random.Range (0f, 1f);

				// The level gate comes before the roll result, so an under-level player never wins
				// that hat whatever the roll.
				if (PlayerLevel.Instance.Level >= reward.HatItem.MinimumLevel && roll <= chance) {
					hatRewards.Add (reward);
					HatManager.Instance.SetHatUnlocked (reward.HatItem);

					hatsFound.Value += 1;
					if (hatsFound > 1) {
						hatsFoundDate.Value = DateTime.Now;
					}
				}

				// Stops at the first hat won, so the list order decides priority.
				if (hatRewards.Count > 0) {
					break;
				}
			}
		}

		return hatRewards;
	}

	/// <summary>
	/// XP is a level-based amount with an exclusive maximum, scaled by the cat's multiplier and
	/// rounded to the nearest whole number.
	/// </summary>
	private XPReward GetXPReward (CustomKittyAttributes kitty) {
		MinMaxPair<int> minMaxXP = new MinMaxPair<int> (PlayerDataManager.Instance.Exploration.GetMinXPForLevel (PlayerLevel.Instance.Level.Value), PlayerDataManager.Instance.Exploration.GetMaxXPForLevel (PlayerLevel.Instance.Level.Value));

		int amount = UnityEngine.Random.Range (minMaxXP.min, minMaxXP.max);
		// For example, 45 times 1.5 is 67.5, which rounds to 68.
		int totalAmount = Mathf.RoundToInt (amount * kitty.xpMultiplier);

		MKLog.Log ("Min xp: " + minMaxXP.min + ". Max xp: " + minMaxXP.max + ". Random: " + amount, "yellow");

		MKLog.Log ("kitty.xpMultiplier: " + kitty.xpMultiplier, "yellow");

		MKLog.Log ("Total XP Reward: " + Mathf.FloorToInt (totalAmount), "yellow");

		return new XPReward (new PlayerReward (PlayerReward.Reward.XP, totalAmount, "Exploration"));
	}

	/// <summary>
	/// Builds the non-forced reward list: a chest alone for islands, otherwise the find rewards
	/// plus XP, a gem and hardware, trimmed, then candy and coins.
	/// </summary>
	private List<IReward<PlayerReward>> RandomisedRewards (CustomKittyAttributes kitty, LocationItem location, bool timerChance = false) {
		List<IReward<PlayerReward>> rewards = new List<IReward<PlayerReward>> ();

        // lures are a chance modifier
        float totalChange = ((location == null ? 0.5f : location.MaximumChanceBonusPercentage)) * kitty.LuresChanceModifier;

		// Island locations return before any counter update, so island trips never use up cat,
		// furniture or hat limits.
		if (location as IslandLocationItem != null) {
			rewards.AddRange (GetChestRewards (location, totalChange));
			return rewards;
		}
	
		// All reward types share the same boost, computed once above from the location bonus and
		// the cat's lures.
		List<IReward<PlayerReward>> catRewards = GetCatRewards (kitty, location, totalChange);
		rewards.AddRange (catRewards);

		// The common cat is tried only when no rare cat was won, so at most one cat comes from
		// these two steps.
		if (catRewards.Count == 0) {
			CatReward commonCatReward = GetCommonCatReward ();
			if (commonCatReward != null) {
				rewards.Add (commonCatReward);
			}
		}

		rewards.AddRange (GetFurnitureRewards (location, totalChange, kitty));
		rewards.AddRange (GetHatRewards (location, totalChange, kitty));

		// XP is always added, so the list holds at least one entry before trimming.
		rewards.Add (GetXPReward (kitty));

		// Percentage check against an integer from 0 to 99, using the gem data set in the
		// inspector.
		if (UnityEngine.Random.Range (0, 100) <= gemRewardData.Percentage) {
			rewards.Add (new GemReward (new PlayerReward (PlayerReward.Reward.Gems, gemRewardData.Value, "Exploration")));
		}

		if (HardwareRewardsEnabled) {
			HardwareReward hardwareReward = GetHardwareReward (location);
			if (hardwareReward != null) {
				rewards.Add (hardwareReward);
			}
		}

		// For example, a cat, XP, a gem and hardware give 1 granted item, so two are kept: the cat
		// and one of the other three at random.
		if (rewards.Count > 2) {
			System.Random rnd = new System.Random();
			// Find counters, owned items and unlocked hats were already updated inside the Get*
			// calls, so cats, furniture and hats go first and are never cut; the rest fill up to two.
			Func<IReward<PlayerReward>, bool> isGranted = x => x is CatReward || x is FurnitureReward || x is HatReward;
			// If three granted items exist, all three are kept and every other reward is dropped.
			int granted = rewards.Count (isGranted);
			rewards = rewards.OrderBy(x => isGranted(x) ? 0 : 1).ThenBy(x => rnd.Next()).Take(Mathf.Max(2, granted)).ToList();
		}

		// Candy is added after the trim, so it is never cut; it needs a started event and a high
		// enough player level.
		SpecialEvent specialEvent = SpecialEventManager.Instance.GetCurrentEvent ();
		if (specialEvent != null && PlayerLevel.Instance.Level.Value >= specialEvent.MinimumLevel && SpecialEventManager.IsSpecialEventStarted(specialEvent)) {
			rewards.AddRange (GetCandyRewards (location, totalChange));
		}

		// Coins are also added after the trim, so a return can exceed two rewards even after
		// trimming.
		CoinReward coinReward = GetCoinReward (kitty);
		if (coinReward != null) {
			rewards.Add (coinReward);
		}

		return rewards;
	}

	/// <summary>
	/// Returns an empty list when special events can't be shown or none is current; otherwise it
	/// returns the event's forced rewards for the location, converted.
	/// </summary>
	private List<IReward<PlayerReward>> GetSpecialEventForcedRewardsForLocation (LocationItem location) {
		List<IReward<PlayerReward>> rewards = new List<IReward<PlayerReward>> ();
		if (!SpecialEventManager.Instance.CanShowSpecialEvents ()) {
			return rewards;
		}

		SpecialEvent specialEvent = SpecialEventManager.Instance.GetCurrentEvent ();
		if (specialEvent == null) {
			return rewards;
		}

		rewards = specialEvent.GetForcedRewards (location, true);
		rewards = SpecialEventManager.ConvertFromSpecialEventRewards (rewards);
		return rewards;
	}

	/// <summary>
	/// Adds a percentage rounded up: an amount of 10 with a multiplier of 25 gives 10 plus
	/// ceil(2.5), which is 13.
	/// </summary>
	private int AdjustedMultiplier (int amount, float multiplier) {
		return amount + Mathf.CeilToInt (amount * (multiplier / 100f));
	}

	/// <summary>
	/// Matches on the cat's stored roomNumber string; it returns a new list.
	/// </summary>
	public List<CustomKittyAttributes> GetExploringCatsFromRoom (string roomNumber) {
		return exploringCats.Where (x => x.roomNumber.Equals (roomNumber)).ToList ();
	}

	/// <summary>
	/// Ignores a cat already in the list; otherwise it sets the return time, marks the cat as
	/// exploring and saves both lists.
	/// </summary>
	public void AddExploringCat (CustomKittyAttributes kitty, LocationItem location, float forcedExplorationDuration = 0) {
		if (exploringCats.Contains (kitty)) {
			return;
		}

		DateTime explorationReturn;
		// The same visit-time value is read as minutes for islands but as seconds for other
		// locations.
		if (location as IslandLocationItem != null) {
			explorationReturn = DateTime.Now.AddMinutes (location.GetRandomVisitTime ());
		} else {
			explorationReturn = DateTime.Now.AddSeconds (location.GetRandomVisitTime ());
		}

		// A positive forced duration, in minutes, overrides the random visit time.
		if (forcedExplorationDuration > 0) {
			explorationReturn = DateTime.Now.AddMinutes (forcedExplorationDuration);
		}

		// The cat is taken out of its room before being marked as exploring, and both saves happen
		// before the start event so listeners see the stored state.
		kitty.placed = false;
		kitty.SetExploring (true, (JsonDateTime)explorationReturn, location);

		exploringCats.Add (kitty);

		PlayerKitties.Instance.SaveCats (false);
		SaveExploringCats ();

		if (onCatExplorationStart != null) {
			onCatExplorationStart.Invoke (kitty, location);
		}
	}

	/// <summary>
	/// Replaces the list only when saved data exists; otherwise the serialized inspector list is
	/// kept.
	/// </summary>
	private void LoadExploringCats () {
		if (!MKPlayerPrefs.HasKey (prefsKey)) {
			return;
		}

		string rawExploringCats = MKPlayerPrefs.GetString (prefsKey, string.Empty);
		exploringCats = new List<CustomKittyAttributes> (JsonHelper.FromJson<CustomKittyAttributes> (rawExploringCats));
	}

	/// <summary>
	/// Writes the whole list every time and forces a prefs save, so each add or remove is saved at
	/// once.
	/// </summary>
	private void SaveExploringCats () {
		string output = JsonHelper.ToJson (exploringCats.ToArray ());
		MKPlayerPrefs.SetString (prefsKey, output);
		MKPlayerPrefs.Save (true);
	}

	/// <summary>
	/// Compares each cat's location string with the location's Id and skips cats with no location.
	/// </summary>
	public List<CustomKittyAttributes> GetExploringCatsForLocation (LocationItem location) {
		return exploringCats.Where (x => x.location != null && x.location == location.Id).ToList ();
	}

	/// <summary>
	/// One bonus tier with a multiplier and a per-level-band chance, read by
	/// GetCoinBonusRollMultiplier.
	/// </summary>
	[Serializable]
	public struct RepeatExplorationCoinBonus {
		[SerializeField]
		private int multiplier;

		[SerializeField, Range (0f, 1f)]
		private float chanceOneToTen;
		[SerializeField, Range (0f, 1f)]
		private float chanceElevenToTwenty;
		[SerializeField, Range (0f, 1f)]
		private float chanceTwentyOneToForty;
		[SerializeField, Range (0f, 1f)]
		private float chanceFortyOneToSixty;
		[SerializeField, Range (0f, 1f)]
		private float chanceSixtyOneToEighty;
		[SerializeField, Range (0f, 1f)]
		private float chanceEightyPlus;

		public int Multiplier {
			get { return multiplier; }
		}

		/// <summary>
		/// Bands are inclusive at the top: level 35 reads the twenty-one to forty chance, level 81
		/// the eighty-plus chance, and any level of 10 or less, including 0, reads the first band.
		/// </summary>
		public float GetChanceForLevel (int level) {
			if (level <= 10) {
				return chanceOneToTen;
			} else if (level <= 20) {
				return chanceElevenToTwenty;
			} else if (level <= 40) {
				return chanceTwentyOneToForty;
			} else if (level <= 60) {
				return chanceFortyOneToSixty;
			} else if (level <= 80) {
				return chanceSixtyOneToEighty;
			} else {
				return chanceEightyPlus;
			}
		}
	}
}
