/*
 * Tracks the player's level and XP, both held in pref-keyed observables, against a serialized
 * per-level table. AddXP raises XP, clamped below the next threshold while XP is locked, and calls
 * CheckLevelProgress. That method raises the level by one once the threshold is met, subtracts the
 * threshold, reports analytics and sets a pending flag. Update polls the flag and, after 0.3
 * seconds of unbroken idle time, shows the level-up panel and fires story or tutorial triggers.
 * Unlock getters read the table entry at index level minus one, while the next threshold comes
 * from index level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using TorvaRa;

public class PlayerLevel : MonoBehaviour
{
	public static PlayerLevel Instance
	{
		get;
		private set;
	}

	private Observable<int> level;
	public Observable<int> Level
	{
		get	{ return level; }
	}

	private Observable<int> xp;
	public Observable<int> XP
	{
		get	{ return xp; }
	}

	public List<LevelData> AllLevelData
	{
		get {return levelData;}
	}

	private bool HasReachedMaxLevel
	{
		// With a table of 10 entries, level 10 counts as maximum, and PointsForNextLevel would
		// then read index 10, which is out of range, and return -1.
		get	{ return (int)level >= levelData.Count; }
	}

	public int MaxLevel
	{
		get { return levelData.Count; }
	}

	public int PointsForCurrentLevel
	{
		// At level 1 this reads index 0; it yields -1 whenever level minus one falls outside the
		// table.
		get { return PointsForLevel((int)level - 1); }
	}

	public int PointsForNextLevel
	{
		get { return PointsForLevel((int)level); }
	}

	public int CoinsReward
	{
		// Indexes the list directly, so the level must lie between 1 and the table size or the
		// indexer throws.
		get { return levelData[(int)level -1].coinReward; }
	}
	
	public int GemsReward
	{
		get { return levelData[(int)level -1].gemReward; }
	}

	public bool LevelUpPanelShown
	{
		get; set;
	}

	const string levelPref = "PlayerManager_Level";
	const string xpPref = "PlayerManager_XP";

	[SerializeField]
	List<LevelData> levelData;

	private void Awake()
	{
		// Only the first instance registers itself and creates the observables; a later one
		// returns with level and xp left unset.
		if (Instance != null)
		{
			return;
		}
		Instance = this;

		// Bound to the pref keys above, with 1 and 0 passed as the initial values.
		level = new ObservablePrefInt(levelPref, 1);
		xp = new ObservablePrefInt(xpPref, 0);
		DebugMenu.Instance.SetFunction("LevelUp", "Level Up", DebugLevelUp);
		
		DebugMenu.Instance.SetFunction("LevelUpToMax", "Level Up To Max", MaxLevelUp);

		// Starts true; a level-up in CheckLevelProgress sets it back to false.
		LevelUpPanelShown = true;
	}

	private void Update()
	{
		CheckDelayedPanelEvent();	
	}

	/// <summary>
	/// True only when nothing else is going on: no passive reward collection, no active panel, time
	/// not paused (timeScale above 0), no item edit mode and no room selection.
	/// </summary>
	public bool NotProcessingAction
	{
		get
		{
			return !HouseController.Instance.IsCollectingPassiveRewards
					&& Singleton<PanelManager>.Instance.GetActivePanel() == null
					&& Time.timeScale > 0
					&& ItemPlacement.Instance.CurrentEditMode == ItemPlacement.EditModes.None
					&& !RoomSelectionManager.Instance.IsSelectingRoom;
		}
	}

	/// <summary>
	/// shouldLevel is set by CheckLevelProgress and consumed here; cleanWaitTimePassed counts
	/// consecutive idle seconds toward the 0.3 s delay.
	/// </summary>
	bool shouldLevel = false;
	float cleanWaitTimePassed = 0;
	const float cleanWaitTimeRequired = .3f;

	private void CheckDelayedPanelEvent()
	{
		if (!shouldLevel)
		{
			return;
		}

		if (NotProcessingAction)
		{				
			// The check runs before adding this frame's time, so at about 60 fps (0.0167 s per
			// frame) roughly 19 idle frames pass before the panel shows; any busy frame resets the
			// count below.
			if ( cleanWaitTimePassed >= cleanWaitTimeRequired)
			{
				shouldLevel = false;
				cleanWaitTimePassed = 0;

				Singleton<PanelManager>.Instance.ShowPanel(typeof(LevelUpPanel), false); 
				StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.PlayerLevelUp);

				// Level already holds the incremented value here, so these checks fire on arriving
				// at levels 3 and 6.
				if (Level.Value == 3)
				{
					FtuTriggerQuestFactory.FtuTriggerQuest.TriggerFTUQuestProgress(FtuTriggerQuestFactory.FTUQuestTrigger.ReachLevelThree);
				}

				if (Level.Value == 6)
				{
					StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.ReachLevelSix);
				}
				return;
			}
			else
			{
				cleanWaitTimePassed += Time.deltaTime;
			}
		}
		else
		{
			cleanWaitTimePassed = 0;
		}
	}

    public enum XPSources
    {
        PassiveReward = 0,
        QuestReward   = 1,
        Debug         = 2,
        XPReward      = 3,
        FurnitureInteraction = 4,
        TutorialForceLevelUp = 5,
    }

    public void AddXP(int xpToAdd, XPSources source, bool overrideLock = false)
    {
        int oldXP = XP.Value;
        // Example: threshold 100, old XP 90, adding 30 gives 120; while XP is locked it is clamped
        // to 99, so no level-up happens.
        int xpTarget = oldXP + xpToAdd;

        if (LockdownManager.Instance.LockXP && !overrideLock)
        {
            xpTarget = Mathf.Clamp(xpTarget, 0, PointsForNextLevel - 1);
        }

        XP.Value = xpTarget;
        // The session records the requested amount, not the clamped difference actually applied.
        PlayerSession.Instance.XPGained(source, xpToAdd);

        // The pre-add XP is passed on so the HUD bar can animate from it.
        CheckLevelProgress(oldXP);
    }

    public void CheckLevelProgress(int currentXP)
    {
        // At the maximum level XP is neither reduced nor reported to the HUD, so it keeps growing.
        if ((int)level >= MaxLevel)
        {
            return;
        }

        // Read before the increment, so the subtraction below uses the threshold of the level
        // being left.
        int levelUpThreshold = PointsForNextLevel;

        bool changeLevel = XP.Value >= levelUpThreshold;

        // Only one level per call: threshold 100 and XP 250 give one level-up and XP 150, even if
        // 150 already meets the next threshold.
        if (changeLevel && !HasReachedMaxLevel)
        {
            Level.Value ++;

			LevelUpPanelShown = false;

            CheckNewlyUnlockedRooms();

            var parameters = new Dictionary<string, object>();
            parameters.Add("new_level_index", level.Value);
            parameters.Add("total_coins", PlayerCurrency.Instance.Coins.Value);
            parameters.Add("total_gems", PlayerCurrency.Instance.Gems.Value);
            parameters.Add("total_furniture_owned", ItemManager.Instance.TotalItemsOwned());
            parameters.Add("total_cats", PlayerKitties.Instance.CatCollection.Count());
            MKAnalytics.ReportKittyEvent("level_up", parameters);
            changeLevel = true;

            shouldLevel = true;
        }

        // XP only drops here when it reached the threshold, which is the same case as a level-up
        // above.
        int newXP = XP.Value - levelUpThreshold;
        if (newXP >= 0)
        {
            XP.Value = newXP;
        }

        Singleton<PanelManager>.Instance.GetPanel<HUDPanel>().UpdateLevelBarProgress(currentXP, XP.Value, changeLevel);
    }

    private void CheckNewlyUnlockedRooms()
    {
        // Matches on each entry's level field rather than its index, so every entry naming the new
        // level and a room is reported.
        foreach (var data in levelData)
        {
            if (data.level == (int)level && !string.IsNullOrEmpty(data.roomUnlock))
            {
                HouseController.Instance.RenovateStartPlayerAgeDict[data.roomUnlock].Value = MKAnalytics.SessionManager.DaysPlayed;
                HouseController.Instance.RenovateStartPlayerSessionsDict[data.roomUnlock].Value = MKAnalytics.SessionManager.SessionCount;

                var parameters = new Dictionary<string, object>();
                parameters.Add("hardware", AnalyticsUtils.DictionaryToJsonString(HardwareManager.Instance.GetHardwareDictionary()));
                parameters.Add("level_index",level.Value);
                parameters.Add("room_name", data.roomUnlock);
                MKAnalytics.ReportKittyEvent("hardware_when_room_unlocked", parameters);
            }
        }
    }

    [Serializable]
    public struct LevelData
    {
        public int level;
        public int pointsNeeded;
        public string roomUnlock;
        public int coinReward;
        public int gemReward;
        public ToyItem toy;
        public LocationItem exploreLocation;
        public KeepsakeItem keepsake;
        public string lureUnlock;
    }

    /// <summary>
    /// Nullable so callers can tell an out-of-range index from a real entry.
    /// </summary>
    public LevelData? DataForLevel(int index)
    {
        if (index >= 0 && index < levelData.Count)
        {
            return levelData[index];
        }

        return null;
    }

    private int PointsForLevel(int index)
    {
        LevelData? data = DataForLevel(index);

        // -1 marks a missing entry, for example the threshold beyond the maximum level.
        return data != null ? data.Value.pointsNeeded : -1;
    }

    public string GetUnlockedRoom()
    {
        int prevLevelPoints = (int)level - 1;
        var data = DataForLevel(prevLevelPoints);

        return data != null ? data.Value.roomUnlock : null;
    }

    public RoomManager GetUnlockedRoomManager()
    {
		return HouseController.Instance.GetRoom(GetUnlockedRoom());
    }

    public LocationItem GetUnlockedLocation()
    {
        int prevLevelPoints = (int)level - 1;
        var data = DataForLevel(prevLevelPoints);

        return data != null ? data.Value.exploreLocation : null;
    }

    public ToyItem GetUnlockedToy()
    {
        int prevLevelPoints = (int)level - 1;
        var data = DataForLevel(prevLevelPoints);

        return data != null ? data.Value.toy : null;
    }

    public KeepsakeItem GetUnlockedKeepsake()
    {
        int prevLevelPoints = (int)level - 1;
        var data = DataForLevel(prevLevelPoints);

        return data != null ? data.Value.keepsake : null;
    }

    public List<string> GetUnlockedLures()
    {
        List<string> locationList = new List<string>();
        // Collects lures from every entry whose level field is at or below the current level, in
        // table order, keeping duplicates.
        List<LevelData> availableLevelData = AllLevelData.Where(x => !string.IsNullOrEmpty(x.lureUnlock) && x.level <= (int)level).ToList();

        foreach (LevelData data in availableLevelData)
        {
            locationList.Add(data.lureUnlock);
        }

        return locationList;
    }

    public int GetLevelForLocation(LocationItem location)
    {
        // Returns the level field of the first entry with this location, or -1 when none matches
        // or the table is null.
        if (levelData != null)
        {
            foreach (LevelData data in levelData)
            {
                if (data.exploreLocation == location)
                {
                    return data.level;
                }
            }
        }

        return -1;
    }

    private void DebugLevelUp()
    {
        // Requires a next-level entry; XP is zeroed and then given exactly that threshold, so
        // AddXP produces one level-up.
        if (!DataForLevel((int)level).HasValue)
        {
            MKLog.Log("Not a valid level to level up to", "green");
            return;
        }

        XP.Value = 0;
        AddXP(DataForLevel((int)Level).Value.pointsNeeded, XPSources.Debug);
        DebugMenu.Instance.Close();
    }

    private void MaxLevelUp()
    {
        // Also requires all tutorial groups to be complete; each loop pass levels up once until
        // MaxLevel, then room statuses are reconfigured.
        if (!DataForLevel((int)level).HasValue || !StoryMomentManager.Instance.AllTutorialGroupsCompleted())
        {
            return;
        }

        while ((int)level < MaxLevel)
        {
            XP.Value = 0;
            AddXP(DataForLevel((int)Level).Value.pointsNeeded, XPSources.Debug);
            DebugMenu.Instance.Close();
        }
        HouseController.Instance.ConfigureRoomStatuses();
    }
}
