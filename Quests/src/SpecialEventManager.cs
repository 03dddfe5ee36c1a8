/*
 * Keeps a serialized list of SpecialEvent assets, picks the current one from server time or a
 * debug override, and turns event rewards into currency, XP, cats, hats and furniture.
 * GetCurrentEvent is the hub: theme lookup, reward generation, introduction checks and CheckEvents
 * all start from it. CheckEvents drives the UI flow, showing the ended panel for a started but
 * uncompleted event that is no longer current, then offering the introduction of the current one.
 * Server dates come from MKConfig.GetConfig and are pushed into every event, with a 10-second
 * in-flight window and a separate back-off for per-key date lookups. Completion state lives only
 * as key presence in MKPlayerPrefs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TorvaRa;
using TorvaRa.Networking;

public class SpecialEventManager : BetterSingleton<SpecialEventManager>
{
	/// <summary>
	/// The cached panel is looked up lazily. While the cache is null and a PanelManager exists,
	/// each read retries GetPanel. It stays null until PanelManager is available.
	/// </summary>
	private EventEndedPanel eventEndedPanel = null;
	EventEndedPanel EventEndedPanel
	{
		get
		{
			if (eventEndedPanel == null && Singleton<PanelManager>.Instance != null)
			{
				eventEndedPanel = Singleton<PanelManager>.Instance.GetPanel<EventEndedPanel>();
			}
			return eventEndedPanel;
		}
	}

	/// <summary>
	/// Cached the same way as the ended panel. CheckEvents only reads it to see whether the splash
	/// is on screen.
	/// </summary>
	private SplashPanel splashPanel = null;
	SplashPanel SplashPanel
	{
		get
		{
			if (splashPanel == null && Singleton<PanelManager>.Instance != null)
			{
				splashPanel = Singleton<PanelManager>.Instance.GetPanel<SplashPanel>();
			}
			return splashPanel;
		}
	}

	/// <summary>
	/// Holds the asset name of an event forced from the debug menu. When it is non-empty and
	/// matches an event, GetCurrentEvent returns that event whatever its dates.
	/// </summary>
	string currentDebugEventTitle = String.Empty;

	/// <summary>
	/// Events are filtered by this value in GetEventsOfCategory and IsEventActive. GetCurrencyName
	/// also maps it to a currency string.
	/// </summary>
	public enum EventCategory
	{
		None,

		// Events created need to be unique per category

		Halloween,
		Christmas,
		Easter,
		LunarNewYear,
		ReleaseDayAnniversary,
		Summer,
		InternationalCatDay
	}

	/// <summary>
	/// A second instance destroys its own GameObject and returns before Register, so only the first
	/// instance is registered.
	/// </summary>
	void Awake()
	{
		if (Instance != null)
		{
			GameObject.Destroy(gameObject);
			return;
		}

		Instance = this;
		Register();

		// The toggle is created only if an event is current during Awake, and it starts from that
		// event's EditorDate. The callback re-queries GetCurrentEvent, so it writes to whichever
		// event is current when the toggle is flipped.
		if(GetCurrentEvent() != null)
		{
			DebugMenu.Instance.SetToggle("LocalTimeToggle" , "ForceLocalTime", GetCurrentEvent().EditorDate, (bool value) =>
			{
				if(GetCurrentEvent() != null)
				{
					GetCurrentEvent().EditorDate = value;
				}
			});
		}
	}

	/// <summary>
	/// Cache for the current event's theme. LoadCurrentTheme refreshes it on every CurrentTheme
	/// read.
	/// </summary>
	SpecialEventTheme currentTheme = null;
	public SpecialEventTheme CurrentTheme
	{
		get
		{
			LoadCurrentTheme();
			return currentTheme;
		}
	}

	/// <summary>
	/// The current event (compared by reference) goes through the cached CurrentTheme. Any other
	/// event loads its theme from Resources again on each call.
	/// </summary>
	public static SpecialEventTheme GetTheme(SpecialEvent specialEvent)
	{
		if(specialEvent == null)
		{
			return null;
		}

		if(specialEvent == Instance.GetCurrentEvent())
		{
			return Instance.CurrentTheme;
		}

		return GetSpecialEventTheme(specialEvent);
	}

	/// <summary>
	/// Only Christmas maps to "CandyCane". None, every other listed category and any unlisted value
	/// give "Candy".
	/// </summary>
	public static string GetCurrencyName(SpecialEventManager.EventCategory eventCategory)
	{
		switch(eventCategory)
		{
			case SpecialEventManager.EventCategory.None:
			case SpecialEventManager.EventCategory.Halloween:
			{
				return "Candy";
			}
			case SpecialEventManager.EventCategory.Christmas:
			{
				return "CandyCane";
			}
			case SpecialEventManager.EventCategory.Easter:
			case SpecialEventManager.EventCategory.LunarNewYear:
			case SpecialEventManager.EventCategory.ReleaseDayAnniversary:
			case SpecialEventManager.EventCategory.Summer:
			case SpecialEventManager.EventCategory.InternationalCatDay:
			default:
				{
					return "Candy";
				}
		}
	}

	public static string GetCurrencyName(SpecialEvent specialEvent)
	{
		if(specialEvent == null)
		{
			// A null event is treated as category None, which yields "Candy".
			return GetCurrencyName(SpecialEventManager.EventCategory.None);
		}

		return GetCurrencyName(specialEvent.EventCategory);
	}

	public static SpecialEventManager Instance
	{
		get;
		private set;
	}

	/// <summary>
	/// Filled in the inspector and may hold null entries. Initialize calls CleanList to drop them
	/// before any lookup runs.
	/// </summary>
	[SerializeField]
	List<SpecialEvent> specialEvents = null;
	List<SpecialEvent> SpecialEvents
	{
		get
		{
			if (specialEvents == null)
			{
				specialEvents = new List<SpecialEvent>();
			}

			return specialEvents;
		}
	}

	/// <summary>
	/// Dereferences the PanelManager instance directly, unlike the panel getters above, which check
	/// it for null first.
	/// </summary>
	static Transform ScalarParent
	{
		get
		{
			return Singleton<PanelManager>.Instance.ScalarParent;
		}
	}

	/// <summary>
	/// serverConfigRequestDateTime is stamped when a config request goes out and cleared by the
	/// callback or after secondsBetweenRequests. The failure stamp uses DateTime.MaxValue to mean
	/// no recorded failure, and it works with the attempt counter to back off GetServerDateTime.
	/// </summary>
	DateTime? serverConfigRequestDateTime = null;
	int secondsBetweenRequests = 10;
	DateTime lastFailedServerCheckSpecialEventDates = DateTime.MaxValue;
	int lastFailedServerCheckSpecialEventDatesDelayInSeconds = 10;
	int failedServerCheckSpecialEventDatesAttempts = 0;
	int failedServerCheckSpecialEventDatesMaxAttempts = 5;

	/// <summary>
	/// True while a config request is in flight and younger than secondsBetweenRequests. The getter
	/// also clears a stale stamp. For example, with a request at t = 0 s, a read at t = 5 s returns
	/// true, while a read at t = 11 s clears the stamp and returns false, allowing a new request.
	/// </summary>
	bool RequestedServerDates
	{
		get
		{
			if(serverConfigRequestDateTime != null)
			{
				if(serverConfigRequestDateTime+new TimeSpan(0,0,secondsBetweenRequests) < DateTime.Now)
				{
					serverConfigRequestDateTime = null;
				}
			}
			return serverConfigRequestDateTime != null;
		}
	}

	/// <summary>
	/// CleanList runs first so the Halloween check and later lookups never see null entries. The
	/// debug Enable action only takes effect when CanShowSpecialEvents is true, which needs an
	/// event already current plus the level and FTU conditions. Otherwise a debug dialogue is
	/// attempted instead. The server dates request is sent last.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();

		CleanList();

		Debug.LogError((IsHalloween() ? string.Empty : "Not ")+"Halloween");

		DebugMenu.Instance.SetFunction("SpecialEventManager_ForceEvent_Halloween2018_Enable", "Enable Halloween 2018", () =>
		{
			if(CanShowSpecialEvents()){
				currentDebugEventTitle = "Halloween2018";
				DebugMenu.Instance.Close();
			}
			else
			{
				ShowSpecialEventsNotAvailableDebugDialogue();
			}
		});
		DebugMenu.Instance.SetFunction("SpecialEventManager_ForceEvent_Halloween2018_Disable", "Disable Halloween 2018", () =>
		{
			if(CanShowSpecialEvents()){
				currentDebugEventTitle = string.Empty;
				DebugMenu.Instance.Close();
			}
		});


		RequestServerDates();
	}

	/// <summary>
	/// Dereferences GetCurrentEvent() without a null check, so callers check first:
	/// CanShowSpecialEvents returns false on null, and CheckEvents tests currentEvent before
	/// CanSpecialEventBeIntroduced. For example, with MinimumLevel 5 and player level 5, the result
	/// is true once the FTU groups are complete.
	/// </summary>
	public bool CanIntroduceSpecialEvent()
	{
			return (PlayerLevel.Instance.Level.Value >= GetCurrentEvent().MinimumLevel) && (StoryMomentManager.Instance.HasCompletedFtuGroups);
	}

	private void ShowSpecialEventsNotAvailableDebugDialogue()
	{
		// The dialogue is shown only in free play or after the FTU. Otherwise the message only
		// goes to the error log.
		if(StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU())
		{
			DialoguePanel dialoguePanel = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
			dialoguePanel.ShowDialogue(DialoguePanel.DialogueCharacters.Nosfurratu, new DialogueComponent(){ expression = DialoguePanel.Expressions.Neutral,  text = "DEBUG: Special Events not available at this part of teh tutorial", term = string.Empty });
		}
		else
		{
			UnityEngine.Debug.LogError("Unable to show dialogue at the moment");
		}
	}

	public bool CanShowSpecialEvents()
	{
		if(GetCurrentEvent() == null)
		{
			return false;
		}

		return CanIntroduceSpecialEvent();
	}

	void CleanList()
	{
		// Replaces the field with a new list holding the same non-null events in their original
		// order.
		IEnumerable<SpecialEvent> removedNullSpecialEvents = SpecialEvents.Where(x => x != null); // new set of specialEvents without any nulls
		specialEvents = removedNullSpecialEvents.ToList(); // save to new set of specialEvents without any nulls
	}

	static DateTime GetServerTime()
	{
		return Utils.Date.GetServerTime();
	}

	public static TimeSpan SpecialEventTimeRemaining(SpecialEvent specialEvent)
	{
		DateTime serverDateTime = GetServerTime();
		return SpecialEventTimeRemaining(specialEvent, serverDateTime);
	}

	/// <summary>
	/// A null event gives a zero TimeSpan. After EndDate the result turns negative. For example,
	/// with EndDate 18:00, a time of 17:30 gives 30 minutes and 18:15 gives minus 15 minutes.
	/// </summary>
	public static TimeSpan SpecialEventTimeRemaining(SpecialEvent specialEvent, DateTime dateTime)
	{
		if(specialEvent == null)
		{
			return new TimeSpan();
		}

		return specialEvent.EndDate - dateTime;
	}

	private bool IsHalloween()
	{
		return IsEventActive(EventCategory.Halloween);
	}

	/// <summary>
	/// Checks the category against the current server time. Completion is not considered, because
	/// EventIsActive compares dates only.
	/// </summary>
	public bool IsEventActive(EventCategory eventCategory)
	{
		DateTime serverDateTime = GetServerTime();
		return IsEventActive(eventCategory, serverDateTime);
	}

	public List<SpecialEvent> GetEventsOfCategory(EventCategory eventCategory)
	{
		// Keeps list order and does no sorting. The callers' "sortedEvents" is just this filtered
		// list.
		IEnumerable<SpecialEvent> halloweenEvents = SpecialEvents.Where(specialEvent => specialEvent.EventCategory == eventCategory);

		return halloweenEvents.ToList();
	}
	/// <summary>
	/// None takes the first match in list order. Index returns null when searchIndex is outside
	/// 0..Count-1. Earliest picks the smallest StartDate and Latest the largest EndDate, and ties
	/// keep the earlier list entry. For example, with starts at day 3 and day 1, Earliest returns
	/// the day 1 event. Returns null when the category has no events.
	/// </summary>
	public SpecialEvent GetEventForCategory(EventCategory eventCategory, EventCategorySearchCategory searchCategory, int searchIndex = 0)
	{
		List<SpecialEvent> sortedEvents = GetEventsOfCategory(eventCategory);

		if(sortedEvents.Count < 1)
		{
			return null;
		}

		SpecialEvent chosenEvent = null;

		switch(searchCategory)
		{
			case EventCategorySearchCategory.None:
				{
					chosenEvent = sortedEvents[0];
					break;
				}
			case EventCategorySearchCategory.Index:
				{
					if(searchIndex >= 0 && searchIndex < sortedEvents.Count)
					{
						chosenEvent = sortedEvents[searchIndex];
					}
					break;
				}
			case EventCategorySearchCategory.Earliest:
				{
					foreach(SpecialEvent sortedEvent in sortedEvents)
					{
						if(sortedEvent == null)
						{
							continue;
						}

						if(chosenEvent == null || chosenEvent.StartDate > sortedEvent.StartDate)
						{
							chosenEvent = sortedEvent;
						}
					}
					break;
				}
			case EventCategorySearchCategory.Latest:
				{
					foreach(SpecialEvent sortedEvent in sortedEvents)
					{
						if(sortedEvent == null)
						{
							continue;
						}

						if(chosenEvent == null || chosenEvent.EndDate < sortedEvent.EndDate)
						{
							chosenEvent = sortedEvent;
						}
					}
					break;
				}
		}

		return chosenEvent;
	}

	public enum EventCategorySearchCategory
	{
		None,
		Index,
		Earliest,
		Latest
	}

	public enum EventCategorySearchAtCategory
	{
		None,
		Closest,
		Last,
		Next
	}

	/// <summary>
	/// With None this returns the first event of the category whose IsActiveAt(dateTime) is true,
	/// or null. The other search kinds only log and return null.
	/// </summary>
	private SpecialEvent GetEventForCategoryAt(EventCategory eventCategory, EventCategorySearchAtCategory searchCategory, DateTime dateTime)
	{
		List<SpecialEvent> sortedEvents = GetEventsOfCategory(eventCategory);

		if(sortedEvents.Count < 1)
		{
			return null;
		}

		SpecialEvent chosenEvent = null;

		switch(searchCategory)
		{
			case EventCategorySearchAtCategory.None:
				{
					return sortedEvents.FirstOrDefault(x => x.IsActiveAt(dateTime));
				}
			case EventCategorySearchAtCategory.Closest:
			case EventCategorySearchAtCategory.Last:
			case EventCategorySearchAtCategory.Next:
				{
					Debug.LogError("Not Yet Implemented");
					break;
				}
			default:
				{
					Debug.LogError("UnknownSearch");
					break;
				}
		}

		return chosenEvent;
	}


	/// <summary>
	/// True as soon as any non-null event of the category passes EventIsActive at dateTime, checked
	/// in list order.
	/// </summary>
	public bool IsEventActive(EventCategory eventCategory, DateTime dateTime)
	{
		IEnumerable<SpecialEvent> halloweenEvents = SpecialEvents.Where(specialEvent => specialEvent.EventCategory == eventCategory);

		foreach(SpecialEvent halloweenEvent in halloweenEvents.ToList())
		{
			if(halloweenEvent == null)
			{
				continue;
			}

			if(EventIsActive(halloweenEvent, dateTime))
			{
				return true;
			}
		}

		return false;
	}

	public static bool EventIsActive(SpecialEvent specialEvent)
	{
		DateTime dateTime = GetServerTime();
		return EventIsActive(specialEvent, dateTime);
	}

	/// <summary>
	/// Both ends are inclusive, so a time exactly equal to EndDate still counts as active. The
	/// event must not be null, since it is dereferenced.
	/// </summary>
	public static bool EventIsActive(SpecialEvent specialEvent, DateTime dateTime)
	{
		return dateTime >= specialEvent.StartDate && dateTime <= specialEvent.EndDate;
	}

	private SpecialEvent SearchForCurrentEvent(bool ignoreCompleted = false)
	{
		DateTime serverDateTime = GetServerTime();

		return SearchForEventAt(serverDateTime, ignoreCompleted);
	}

	private List<SpecialEvent> SearchForCurrentEvents(bool ignoreCompleted = false)
	{
		DateTime serverDateTime = GetServerTime();

		return SearchForEventsAt(serverDateTime, ignoreCompleted);
	}

	/// <summary>
	/// A null entry logs an error and counts as inactive. With ignoreCompleted, an event that is
	/// active by IsActiveAt but IsComplete is reported as inactive.
	/// </summary>
	private static bool SpecialEventIsActive(SpecialEvent specialEvent, DateTime dateTime, bool ignoreCompleted = false)
	{
		if(specialEvent == null)
		{
			Debug.LogError("special event is null therefore not active");
			return false;
		}

		bool isActive = specialEvent.IsActiveAt(dateTime);
		if(isActive && ignoreCompleted)
		{
			return !specialEvent.IsComplete();
		}

		return isActive;
	}

	public SpecialEvent GetUncompletedEvent()
	{
		// Looks only at started and completed flags, not dates. It can therefore return an event
		// whose window has passed, which CheckEvents relies on to show the ended panel.
		return SpecialEvents.FirstOrDefault(SpecialEventStartedButNotCompleted);
	}

	public List<SpecialEvent> GetUncompletedEvents()
	{
		return SpecialEvents.Where(SpecialEventStartedButNotCompleted).ToList();
	}

	private static bool SpecialEventStartedButNotCompleted(SpecialEvent specialEvent)
	{
		return specialEvent.IsStarted() && !specialEvent.IsComplete();
	}

	/// <summary>
	/// When several events overlap, list order decides which one wins.
	/// </summary>
	SpecialEvent SearchForEventAt(DateTime dateTime, bool ignoreCompleted = false)
	{
		return SpecialEvents.FirstOrDefault(x => SpecialEventIsActive(x, dateTime, ignoreCompleted));
	}

	private List<SpecialEvent> SearchForEventsAt(DateTime dateTime, bool ignoreCompleted = false)
	{
		return SpecialEvents.Where(x => SpecialEventIsActive(x, dateTime, ignoreCompleted)).ToList();
	}

	public SpecialEvent GetSpecialEvent(string name)
	{
		// Matches on the asset name exactly and returns the first match, or null.
		return SpecialEvents.FirstOrDefault(x => x.name == name);
	}

	/// <summary>
	/// The debug override takes priority. If the title matches no event, the date search is used
	/// instead, skipping completed events. Each call scans the list and reads server time, and many
	/// members call it repeatedly.
	/// </summary>
	public SpecialEvent GetCurrentEvent()
	{
		SpecialEvent currentEvent = null;

		if(!string.IsNullOrEmpty(currentDebugEventTitle))
		{
			currentEvent = GetDebugEvent(currentDebugEventTitle);
		}

		if(currentEvent != null)
		{
			return currentEvent;
		}

		return SearchForCurrentEvent(true);
	}

	SpecialEvent GetDebugEvent(string debugEvent)
	{
		if(!string.IsNullOrEmpty(debugEvent))
		{
			SpecialEvent specialEvent = GetSpecialEvent(debugEvent);

			if(specialEvent != null)
			{
				return specialEvent;
			}
		}

		return null;
	}

	/// <summary>
	/// Coins and gems are credited through PlayerCurrency as Soft with source "Reward_" plus the
	/// reward source. For example, source "Exploration" gives "Reward_Exploration". Chest grants
	/// nothing here. Cat, furniture and hat rewards go to their own helpers.
	/// </summary>
	public static void ApplyReward(SpecialEventReward specialEventReward)
	{
		// Gets reward amount to apply to player
		PlayerReward playerReward = specialEventReward.GetReward();

		switch (specialEventReward.Type)
		{
			case PlayerReward.Reward.Coins:
				{
					PlayerCurrency.Instance.AddCoins(playerReward.amount, PlayerCurrency.CurrencyTypes.Soft, "Reward_" + playerReward.source);
					break;
				}
			case PlayerReward.Reward.Gems:
				{
					PlayerCurrency.Instance.AddGems(playerReward.amount, PlayerCurrency.CurrencyTypes.Soft, "Reward_" + playerReward.source);
					break;
				}
			case PlayerReward.Reward.XP:
				{
					PlayerLevel.Instance.AddXP(playerReward.amount, PlayerLevel.XPSources.XPReward);
					break;
				}
			case PlayerReward.Reward.Cat:
				{
					ApplyCatReward(specialEventReward);
					break;
				}
			case PlayerReward.Reward.Furniture:
				{
					ApplyFurnitureReward(specialEventReward);
					break;
				}
			case PlayerReward.Reward.Hat:
				{
					ApplyHatReward(specialEventReward);
					break;
				}
			case PlayerReward.Reward.Chest:
				{
					break;
				}
		}
	}

	/// <summary>
	/// The reward is applied before any effects. The particle count scales with the amount, and
	/// only coins, gems and XP spawn a storm.
	/// </summary>
	public static void ApplyWithParticles(SpecialEventReward specialEventReward, Vector3 originScreenPos)
	{
		// Give Rewards
		ApplyReward(specialEventReward);
		// Up amount for particles
		PlayerReward playerReward = specialEventReward.GetReward();

		// Create our particle effects
		switch (specialEventReward.Type)
		{
			case PlayerReward.Reward.Coins:
				{
					Singleton<ParticleStorms>.Instance.SpawnCoinStorm(
						screenPos: originScreenPos,
						particleCount: ParticleStorms.GetParticleCoutForRewardSize(playerReward.amount));
					break;
				}
			case PlayerReward.Reward.Gems:
				{
					Singleton<ParticleStorms>.Instance.SpawnGemStorm(
						screenPos: originScreenPos,
						particleCount: ParticleStorms.GetParticleCoutForRewardSize(playerReward.amount));
					break;
				}
			case PlayerReward.Reward.XP:
				{
					Singleton<ParticleStorms>.Instance.SpawnXPStorm(
						screenPos: originScreenPos,
						particleCount: ParticleStorms.GetParticleCoutForRewardSize(playerReward.amount));
					break;
				}
			case PlayerReward.Reward.Cat:
				{
					break;
				}
			case PlayerReward.Reward.Furniture:
				{
					break;
				}
			case PlayerReward.Reward.Hat:
				{
					break;
				}
			case PlayerReward.Reward.Chest:
				{
					break;
				}
		}
	}

	public delegate void SpecialEventRewardDelegate(SpecialEventReward specialEventReward);
	/// <summary>
	/// The delegate, when given, runs after the reward is applied and receives the same reward
	/// object.
	/// </summary>
	public static void ApplyWithDelegate(SpecialEventReward specialEventReward, SpecialEventRewardDelegate specialEventRewardDelegate = null)
	{
		ApplyReward(specialEventReward);

		if(specialEventRewardDelegate != null)
		{
			specialEventRewardDelegate(specialEventReward);
		}
	}

	/// <summary>
	/// First works out whether there is room for a cat. It uses the last visited room, or the
	/// default room, and if that room is full it looks for another. haveSpace becomes false when
	/// there is none or it is not Ready. A null RewardItem means a freshly generated cat. A cat the
	/// player already owns, matched by catId, ends the method with nothing shown.
	/// </summary>
	private static void ApplyCatReward(SpecialEventReward specialEventReward)
	{
		// Get the Cat
		KittyItem kittyItem = (KittyItem)specialEventReward.RewardItem;

		CustomKittyAttributes specialEventCustomKittyAttributes = null;
		bool haveSpace = true; RoomManager roomManager = HouseController.Instance.LastVisitedRoom ?? HouseController.Instance.DefaultRoom;
		if (roomManager.IsFullRoom)
		{
		roomManager = KittySpawner.Instance.FindNextRoomWithAvailableSpace();
		if (roomManager == null || roomManager.RenovateInfo.CurrentStatus != RenovateInfo.RenovateStatus.Ready)
		{
		haveSpace = false;
		}
		}

		bool noItemForCat = kittyItem == null;
		if (noItemForCat)
		{
			Array values = Enum.GetValues(typeof(KittyController.Gender));
			// Random.Range with ints excludes the upper bound, so every index from 0 to Length-1,
			// and therefore every gender value, can be picked.
			KittyController.Gender genderForCat = (KittyController.Gender)values.GetValue(UnityEngine.Random.Range(0, values.Length));

			specialEventCustomKittyAttributes = KittyGenerator.Instance.GenerateNewKittyAttributes(genderForCat);
		}
		else
		{
			CustomKittyAttributes alreadyHasCat = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == kittyItem.Attributes.catId);
			if (alreadyHasCat != null)
			{
				return;
			}
		}

		if (noItemForCat && specialEventCustomKittyAttributes == null)
		{
			Debug.Log("not cats to give");
			return;
		}
		// Display Cat Panel
		UnlockSpecialPanel panel = GameObject.Instantiate(
			Singleton<PanelManager>.Instance.GetPanel<UnlockSpecialPanel>(),
			ScalarParent
		);
		if (noItemForCat)
		{
			panel.ConfigureKitty(specialEventCustomKittyAttributes, haveSpace);
		}
		else
		{
			panel.ConfigureKitty(kittyItem, haveSpace, false);
		}
		panel.Show();
		// Have ExplorationManager refer to it

		ExplorationManager.Instance.CatUnlockSpecialPanel = panel;

	}

	/// <summary>
	/// Returns the current event's Identifier when the event passes the implicit bool check,
	/// otherwise null.
	/// </summary>
	static string GetCurrentEventName()
	{
		SpecialEvent currentEvent = Instance.GetCurrentEvent();
		if (currentEvent)
		{
			return currentEvent.Identifier;
		}

		return null;
	}


	/// <summary>
	/// Besides the log lines, the unlock panel is shown only when the reward source compares equal
	/// to "Exploration". Rewards from any other source do nothing in this method.
	/// </summary>
	private static void ApplyFurnitureReward(SpecialEventReward specialEventReward)
	{
		// Get the FurnitureItem
		ShopItem furnaitureShopItem = (ShopItem)specialEventReward.RewardItem;

		Debug.Log("test........");
		Debug.Log(furnaitureShopItem.ItemName);
		Debug.Log("test........");

		if (CompareSource(specialEventReward, "Exploration"))
		{
			// Display the Furniture Panel
			UnlockSpecialPanel panel = GameObject.Instantiate(
				Singleton<PanelManager>.Instance.GetPanel<UnlockSpecialPanel>(),
				ScalarParent
			);
			if (panel != null)
			{
				panel.ConfigureShopItem(furnaitureShopItem, canPlace: true);
				panel.Show();
			}
		}
	}

	/// <summary>
	/// Same flow as the furniture reward: the panel appears only for the "Exploration" source.
	/// </summary>
	private static void ApplyHatReward(SpecialEventReward specialEventReward)
	{
		// Get the Hat
		ShopHatItem hatShopItem = (ShopHatItem)specialEventReward.RewardItem;

		if (CompareSource(specialEventReward, "Exploration"))
		{
			// Display the Hat Panel
			UnlockSpecialPanel panel = GameObject.Instantiate(
				Singleton<PanelManager>.Instance.GetPanel<UnlockSpecialPanel>(),
				ScalarParent
			);
			if (panel != null)
			{
				panel.ConfigureHatItem(hatShopItem);
				panel.Show();
			}
		}
	}

	/// <summary>
	/// Uses string.Compare's default culture-sensitive, case-sensitive comparison. A null source
	/// never equals a non-null one, including the empty default.
	/// </summary>
	private static bool CompareSource(SpecialEventReward specialEventReward, string source = "")
	{
		return string.Compare(specialEventReward.GetReward().source, source) == 0;
	}

	public static List<IReward<PlayerReward>> GetRewardsOfType(List<IReward<PlayerReward>> rewards, PlayerReward.Reward type)
	{
		return rewards.Where(x => x.GetReward().type == type).ToList();
	}

	/// <summary>
	/// Skips null givers and givers whose SpecialEventReward is null. The remaining rewards keep
	/// the givers' order.
	/// </summary>
	public static List<IReward<PlayerReward>> GetPlayerRewardsFromRewardGivers(List<SpecialEventRewardGiver> rewardGivers)
	{
		List<IReward<PlayerReward>> rewards = new List<IReward<PlayerReward>>();

		foreach(SpecialEventRewardGiver specialEventRewardGiver in rewardGivers)
		{
			if(specialEventRewardGiver != null)
			{
				SpecialEventReward specialEventReward = specialEventRewardGiver.SpecialEventReward;

				if(specialEventReward != null)
				{
					rewards.Add(specialEventReward);
				}
			}
		}

		return rewards;
	}

	public enum RewardGiverType
	{
		None,
		Exploration,
		Purchase
	}

	/// <summary>
	/// Only Exploration narrows the list by giver type. None and Purchase keep every non-null
	/// giver. The rewardGiver filter also applies only for Exploration, and there it must be a
	/// LocationItem for the cast, compared with ==.
	/// </summary>
	public static List<IReward<PlayerReward>> GetRewardsForGiver(List<SpecialEventRewardGiver> rewardGivers, RewardGiverType giverType = RewardGiverType.None, ScriptableObject rewardGiver = null)
	{
		List<SpecialEventRewardGiver> sortedRewardGivers = rewardGivers.Where(x => x != null).ToList();

		// sort by type
		switch(giverType)
		{
			case RewardGiverType.Exploration:
			{
				sortedRewardGivers = sortedRewardGivers.Where(x => x.Type == giverType).ToList();
				break;
			}
		}

		if(rewardGiver != null)
		{
			// sort by value
			switch(giverType)
			{
				case RewardGiverType.Exploration:
				{
					sortedRewardGivers = sortedRewardGivers.Where(x => x.RewardGiver == (LocationItem)rewardGiver).ToList();

					break;
				}
			}
		}

		return GetPlayerRewardsFromRewardGivers(sortedRewardGivers);
	}

	/// <summary>
	/// Returns the first event in list order whose HasReward accepts the reward, or null.
	/// </summary>
	public SpecialEvent GetEventForGiver(SpecialEventReward specialEventReward)
	{
		for(int i = 0; i < SpecialEvents.Count; i++)
		{
			SpecialEvent specialEvent = SpecialEvents[i];

			if(specialEvent.HasReward(specialEventReward))
			{
				return specialEvent;
			}
		}

		return null;
	}

	/// <summary>
	/// First filters by giver type and giver, then by reward type. For example, with Exploration, a
	/// location and Hat, the result is the hat rewards from givers at that location.
	/// </summary>
	public static List<IReward<PlayerReward>> GetRewardsOfType(List<SpecialEventRewardGiver> rewardGivers, PlayerReward.Reward type, RewardGiverType giverType = RewardGiverType.None, ScriptableObject rewardGiver = null)
	{
		List<IReward<PlayerReward>> rewardsForSourceAndGiver = GetRewardsForGiver(rewardGivers, giverType, rewardGiver);

		return GetRewardsOfType(rewardsForSourceAndGiver, type);
	}

	/// <summary>
	/// Returns null when the reward is null, when there is no current event, or when the current
	/// event has no giver for this reward. Only rewards belonging to the current event convert. The
	/// PlayerReward is rebuilt through CopyPlayerReward, and shopItem is null if RewardItem is not
	/// a ShopItem.
	/// </summary>
	public static FurnitureReward GenerateFurnitureReward(SpecialEventReward specialEventReward)
	{
		if(specialEventReward == null)
		{
			return null;
		}

		SpecialEvent specialEvent = Instance.GetCurrentEvent();

		if(specialEvent == null)
		{
			return null;
		}

		SpecialEventRewardGiver specialEventRewardGiver = specialEvent.GetRewardGiver(specialEventReward);

		if(specialEventRewardGiver == null)
		{
			return null;
		}

		return new FurnitureReward(
			reward: CopyPlayerReward(specialEventReward),
			shopItem: specialEventReward.RewardItem as ShopItem,
			foundExploring: specialEventRewardGiver.Type == RewardGiverType.Exploration
		)
		{
			Parent = ScalarParent,
			Chance = specialEventRewardGiver.Chance
		};
	}

	/// <summary>
	/// Same rules as the furniture conversion, using ShopHatItem for the item.
	/// </summary>
	public static HatReward GenerateHatReward(SpecialEventReward specialEventReward)
	{
		if(specialEventReward == null)
		{
			return null;
		}

		SpecialEvent specialEvent = Instance.GetCurrentEvent();

		if(specialEvent == null)
		{
			return null;
		}

		SpecialEventRewardGiver specialEventRewardGiver = specialEvent.GetRewardGiver(specialEventReward);
		
		if(specialEventRewardGiver == null)
		{
			return null;
		}

		return new HatReward(
			reward: CopyPlayerReward(specialEventReward),
			hatItem: specialEventReward.RewardItem as ShopHatItem,
			foundExploring: specialEventRewardGiver.Type == RewardGiverType.Exploration
		)
		{
			Parent = ScalarParent,
			Chance = specialEventRewardGiver.Chance
		};
	}

	/// <summary>
	/// Same null rules as the other conversions. The parent goes through the constructor, and no
	/// foundExploring flag is set.
	/// </summary>
	public static CatReward GenerateCatReward(SpecialEventReward specialEventReward)
	{
		if (specialEventReward == null)
		{
			return null;
		}

		SpecialEvent specialEvent = Instance.GetCurrentEvent();

		if (specialEvent == null)
		{
			return null;
		}

		SpecialEventRewardGiver specialEventRewardGiver = specialEvent.GetRewardGiver(specialEventReward);

		if (specialEventRewardGiver == null)
		{
			return null;
		}

		return new CatReward(
			reward: CopyPlayerReward(specialEventReward),
			kittyItem: specialEventReward.RewardItem as KittyItem,
			specialUnlockPanelParent: ScalarParent
		)
		{

			Chance = specialEventRewardGiver.Chance
		};
	}

	/// <summary>
	/// The output has one entry per input in the same order. Entries that are not
	/// SpecialEventReward pass through unchanged. Cat, hat and furniture entries are converted and
	/// become null if generation fails. Other types keep the original object after a log line.
	/// </summary>
	public static List<IReward<PlayerReward>> ConvertFromSpecialEventRewards(List<IReward<PlayerReward>> specialEventRewards)
	{
		List<IReward<PlayerReward>> playerRewards = new List<IReward<PlayerReward>>();
		
		foreach(IReward<PlayerReward> specialEventReward in specialEventRewards)
		{
			IReward<PlayerReward> playerReward = specialEventReward;

			if(specialEventReward is SpecialEventReward)
			{
				SpecialEventReward specialEvent =  specialEventReward as SpecialEventReward;

				switch(specialEvent.Type)
				{
					case PlayerReward.Reward.Cat:
					{
						playerReward = GenerateCatReward(specialEvent);
						break;
					}
					case PlayerReward.Reward.Hat:
					{
						playerReward = GenerateHatReward(specialEvent);
						break;
					}
					case PlayerReward.Reward.Furniture:
					{
						playerReward = GenerateFurnitureReward(specialEvent);
						break;
					}
					case PlayerReward.Reward.Coins:
					case PlayerReward.Reward.Gems:
					case PlayerReward.Reward.Chest:
					default:
					{
						Debug.Log("Casting Not Yet Implemented");
						break;
					}
				}
			}

			playerRewards.Add(playerReward);
		}

		return playerRewards;
	}

	/// <summary>
	/// Builds a new PlayerReward from the type, amount and source, so the returned object is not
	/// the one GetReward handed out.
	/// </summary>
	private static PlayerReward CopyPlayerReward(SpecialEventReward specialEventReward)
	{
		PlayerReward specialEventPlayerReward = specialEventReward.GetReward();

		return new PlayerReward(specialEventPlayerReward.type, specialEventPlayerReward.amount, specialEventPlayerReward.source);
	}

	/// <summary>
	/// The key is built from the asset name. For example, name "Halloween2018" gives
	/// "Completed_SpecialEvent_Halloween2018". A null event gives an empty string, which the
	/// callers treat as not set.
	/// </summary>
	public static string GenerateSpecialEventCompleteKey(SpecialEvent specialEvent)
	{
		if(specialEvent == null)
		{
			Debug.LogError("Event is null and can not be completed");
			return string.Empty;
		}

		return string.Format("Completed_SpecialEvent_{0}", specialEvent.name);
	}

	/// <summary>
	/// Built from AnyTimeMomentTrigger rather than the asset name.
	/// </summary>
	public static string GenerateSpecialEventStoryMomentKey(SpecialEvent specialEvent)
	{
		if(specialEvent == null)
		{
			Debug.LogError("Event is null and can not be completed");
			return string.Empty;
		}

		return string.Format("Completed_Moments_{0}", specialEvent.AnyTimeMomentTrigger);
	}

	/// <summary>
	/// Checks the same key as IsSpecialEventStoryMomentComplete, so the two always return the same
	/// result.
	/// </summary>
	public static bool IsSpecialEventStarted(SpecialEvent specialEvent)
	{
		string key = GenerateSpecialEventStoryMomentKey(specialEvent);

		if(string.IsNullOrEmpty(key))
		{
			return false;
		}

		return TorvaRa.MKPlayerPrefs.HasKey(key);
	}

	public static bool IsSpecialEventComplete(SpecialEvent specialEvent)
	{
		string key = GenerateSpecialEventCompleteKey(specialEvent);

		if(string.IsNullOrEmpty(key))
		{
			return false;
		}

		// Only the presence of the key matters, not its stored value.
		return TorvaRa.MKPlayerPrefs.HasKey(key);
	}

	public static bool IsSpecialEventStoryMomentComplete(SpecialEvent specialEvent)
	{
		string key = GenerateSpecialEventStoryMomentKey(specialEvent);

		if(string.IsNullOrEmpty(key))
		{
			return false;
		}

		return TorvaRa.MKPlayerPrefs.HasKey(key);
	}

	/// <summary>
	/// Writes the completion key and saves to disk at once, so IsSpecialEventComplete sees it on
	/// later runs.
	/// </summary>
	public static void CompleteSpecialEvent(SpecialEvent specialEvent)
	{
		if(specialEvent == null)
		{
			Debug.LogError("Unable to complete event");
			return;
		}

		string key = GenerateSpecialEventCompleteKey(specialEvent);

		if(string.IsNullOrEmpty(key))
		{
			Debug.LogError("Unable to generate complete event key");
			return;
		}

		TorvaRa.MKPlayerPrefs.SetBool(key, true);
		TorvaRa.MKPlayerPrefs.Save(saveToDisk: true);
	}

	private void ResetLastFailedServerCheckSpecialEventDates()
	{
		failedServerCheckSpecialEventDatesAttempts = 0;
		lastFailedServerCheckSpecialEventDates = DateTime.MaxValue;
	}
	private void SetLastFailedServerCheckSpecialEventDates()
	{
		failedServerCheckSpecialEventDatesAttempts += 1;
		lastFailedServerCheckSpecialEventDates = System.DateTime.Now;
	}

	/// <summary>
	/// An empty key or an active back-off returns null without asking. A failed lookup bumps the
	/// attempt count and stamps the time, and a success clears both.
	/// </summary>
	private DateTime? GetServerDateTime(string key)
	{
		if(string.IsNullOrEmpty(key))
		{
			return null;
		}

		if(CurrentlyDelayingServerCheck())
		{
			return null;
		}

		DateTime? serverDateTime = Utils.Date.ServerDateTime(key);

		if(serverDateTime == null)
		{
			SetLastFailedServerCheckSpecialEventDates();
			return null;
		}

		ResetLastFailedServerCheckSpecialEventDates();

		return serverDateTime;
	}

	/// <summary>
	/// Elapsed time since the last failure stamp, measured against Utils.Date.GetServerTime().
	/// </summary>
	private TimeSpan TimeSinceLastFailedServerCheckSpecialEventDates()
	{
		return Utils.Date.GetServerTime() - lastFailedServerCheckSpecialEventDates;
	}

	/// <summary>
	/// Delays for lastFailedServerCheckSpecialEventDatesDelayInSeconds after a failure. For
	/// example, after a failure at t, a call at t+4 s is delayed and one at t+11 s goes through.
	/// Once attempts reach the maximum of 5, this always returns false, so lookups are no longer
	/// delayed until a success resets the count.
	/// </summary>
	private bool CurrentlyDelayingServerCheck()
	{
		if(failedServerCheckSpecialEventDatesAttempts >= failedServerCheckSpecialEventDatesMaxAttempts)
		{
			return false;
		}

		return (lastFailedServerCheckSpecialEventDates < DateTime.MaxValue && TimeSinceLastFailedServerCheckSpecialEventDates() < new TimeSpan(0,0,lastFailedServerCheckSpecialEventDatesDelayInSeconds));
	}

	/// <summary>
	/// The key is "&lt;name&gt;_EventStartDate". Results are subject to the same back-off as the
	/// end date lookup.
	/// </summary>
	public static DateTime? GetSpecialEventStartDateTimeFromServer(SpecialEvent specialEvent)
	{
		string key = GenerateSpecialEventStartDateKey(specialEvent);
		if(string.IsNullOrEmpty(key))
		{
			return null;
		}
		return Instance.GetServerDateTime(key);
	}

	private static string GenerateSpecialEventStartDateKey(SpecialEvent specialEvent)
	{
		if(specialEvent == null)
		{
			Debug.LogError("Event is null and can not get server start date key");
			return string.Empty;
		}
		return string.Format("{0}_EventStartDate", specialEvent.name);
	}

	public static DateTime? GetSpecialEventEndDateTimeFromServer(SpecialEvent specialEvent)
	{
		string key = GenerateSpecialEventEndDateKey(specialEvent);

		if(string.IsNullOrEmpty(key))
		{
			return null;
		}

		return Instance.GetServerDateTime(key);
	}

	private static string GenerateSpecialEventEndDateKey(SpecialEvent specialEvent)
	{
		if(specialEvent == null)
		{
			Debug.LogError("Event is null and can not get server end date key");
			return string.Empty;
		}

		return string.Format("{0}_EventEndDate", specialEvent.name);
	}

	/// <summary>
	/// Ignored while an earlier request is still in its in-flight window. The stamp is set before
	/// GetConfig, so a callback that runs immediately still clears it afterwards.
	/// </summary>
	public void RequestServerDates()
	{
		if(RequestedServerDates)
		{
			return;
		}

		serverConfigRequestDateTime = DateTime.Now;

		MKConfig.GetConfig(RequestServerDatesCallback);
	}

	/// <summary>
	/// Pushes the config into every non-null event. Clearing the stamp then allows a new request
	/// straight away.
	/// </summary>
	private void RequestServerDatesCallback(TorvaRa.Networking.MKConfig.ConfigData configData)
	{
		SpecialEvent specialEvent = null;

		for (int i = 0; i < SpecialEvents.Count; i++)
		{
			specialEvent = SpecialEvents[i];

			if(specialEvent != null)
			{
				specialEvent.UpdateWithServerDates(configData);
			}
		}

		serverConfigRequestDateTime = null;
	}

	/// <summary>
	/// RewardItem must be of the type that matches the reward type, because it is cast directly.
	/// Hat sprites are resolved through HatManager by ItemId. Any other type, or a null item, gives
	/// null.
	/// </summary>
	public static Sprite GetSpecialEventRewardSprite(SpecialEventReward reward)
	{
		Sprite rewardSprite = null;

		if(reward.RewardItem == null)
		{
			return null;
		}

		switch(reward.GetReward().type)
		{
			case PlayerReward.Reward.Cat:
			{
				rewardSprite = ((KittyItem)reward.RewardItem).GetThumbnailSprite();
				break;
			}
			case PlayerReward.Reward.Furniture:
			{
				rewardSprite = ((ShopItem)reward.RewardItem).SpriteThumbnail;
				break;
			}
			case PlayerReward.Reward.Hat:
			{
				rewardSprite = HatManager.Instance.GetHatWithId(((ShopHatItem)reward.RewardItem).ItemId).SpriteThumbnail;
				break;
			}
			default:
			{
				break;
			}
		}

		return rewardSprite;
	}

	/// <summary>
	/// Checks ownership in the matching manager. Types other than cat, furniture and hat, or a null
	/// item, report false.
	/// </summary>
	public static bool SpecialEventRewardWasCollected(SpecialEventReward reward)
	{
		bool rewardCollected = false;

		if(reward.RewardItem == null)
		{
			return false;
		}

		switch(reward.GetReward().type)
		{
			case PlayerReward.Reward.Cat:
			{
				rewardCollected = PlayerKitties.Instance.ContainsKittyId(((KittyItem)reward.RewardItem).Attributes.catId);
				break;
			}
			case PlayerReward.Reward.Furniture:
			{
				rewardCollected = ItemManager.Instance.GetItemOwned(((ShopItem)reward.RewardItem).ItemId);
				break;
			}
			case PlayerReward.Reward.Hat:
			{
				rewardCollected = HatManager.Instance.IsHatUnlocked((ShopHatItem)reward.RewardItem);
				break;
			}
			default:
			{
				break;
			}
		}

		return rewardCollected;
	}

	/// <summary>
	/// The level and FTU test goes through CanIntroduceSpecialEvent, which reads GetCurrentEvent
	/// rather than the argument. The argument itself only has to be not yet started.
	/// </summary>
	private bool CanSpecialEventBeIntroduced(SpecialEvent specialEvent)
	{
		if(specialEvent == null)
		{
			return false;
		}

		return Instance.CanIntroduceSpecialEvent() && !specialEvent.IsStarted();
	}

	public delegate bool OnSpecialEventIntroducted(SpecialEvent specialEvent);
	public delegate bool OnSpecialEventConcluded(SpecialEvent specialEvent);

	/// <summary>
	/// Returns true when an event flow is showing or was just triggered, and false when there is
	/// nothing to do. The order is: wait for the ended panel, then end a stale uncompleted event,
	/// then wait for the splash, then introduce. For example, if event A was started and not
	/// completed but event B is now current, A gets the ended panel. The callbacks' bool results
	/// are ignored.
	/// </summary>
	public bool CheckEvents(OnSpecialEventIntroducted onSpecialEventIntroduced = null, OnSpecialEventConcluded onSpecialEventConcluded = null)
	{
		SpecialEvent currentEvent = GetCurrentEvent();
		SpecialEvent uncompletedEvent = Instance.GetUncompletedEvent();

		if(PanelIsActiveInHieracrhy(EventEndedPanel))
		{
			// ignore until event ended panel completes
			return true;
		}
		if (uncompletedEvent != null && uncompletedEvent != currentEvent)
		{
			EventEndedPanel.Configure(uncompletedEvent);
			EventEndedPanel.Show();

			if (onSpecialEventConcluded != null)
			{
				onSpecialEventConcluded(uncompletedEvent);
			}

			return true;
		}
		if(PanelIsActiveInHieracrhy(SplashPanel))
		{
			// ignore until event started panel completes
			return true;
		}
		if (currentEvent != null && CanSpecialEventBeIntroduced(currentEvent))
		{
			if (onSpecialEventIntroduced != null)
			{
				onSpecialEventIntroduced(currentEvent);
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// A null panel counts as not active.
	/// </summary>
	private static bool PanelIsActiveInHieracrhy(Panel panel)
	{
		return panel != null && panel.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Loads "SpecialEvents/Themes/" plus ThemeName from Resources. An empty ThemeName, or no asset
	/// at that path, gives null.
	/// </summary>
	public static SpecialEventTheme GetSpecialEventTheme(SpecialEvent specialEvent)
	{
		if(specialEvent == null)
		{
			return null;
		}

		SpecialEventTheme specialEventTheme = null;

		if(!string.IsNullOrEmpty(specialEvent.ThemeName))
		{
			specialEventTheme = Resources.Load<SpecialEventTheme>("SpecialEvents/Themes/" + specialEvent.ThemeName);
		}
		else
		{
			specialEventTheme = null;
		}

		return specialEventTheme;
	}

	/// <summary>
	/// Reloads only when the cached theme's name differs from the event's ThemeName, so a null
	/// result is looked up again on each read. With no current event the previous theme stays
	/// cached and is still returned.
	/// </summary>
	private void LoadCurrentTheme()
	{
		SpecialEvent currentEvent = GetCurrentEvent();
		if(currentEvent != null)
		{
			if(currentTheme == null || (currentTheme != null && currentTheme.name != currentEvent.ThemeName))
			{
				currentTheme = GetSpecialEventTheme(currentEvent);
			}
		}
	}
}
