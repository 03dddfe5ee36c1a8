using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorvaRa;
using UnityEngine;

/// <summary>
/// Plays the story moments. The tutorial groups run in order until all are complete; a triggered
/// group (Mystery Island, hats) runs once after its group trigger fires; an anytime moment plays
/// once when its trigger fires. In a group each moment waits for its trigger (None plays as soon as
/// the moment before it ends). Progress is kept in MKPlayerPrefs, so a group resumes after a
/// restart; a group or anytime trigger with no moments counts as complete at once.
/// </summary>
public class StoryMomentManager : Singleton<StoryMomentManager>
{
    public enum MomentTriggers
    {
        None, PlayerLevelUp, ReachLevelSix, LoopDismissed, NotificationsPanelShown,
        FurniturePlacementStarted, FurniturePlaced, KittyRenamed, GiveTreat, GoToVisitingCat,
        AddVisitingCatToHouse, AddVisitingCatToCollection, AddCollectionCatToHouse, AddSpecialCatToHouse,
        RenovatePopupShown, RoomRenovateStarted, RoomRenovated, KittyExplorationShown, ExplorationComplete, ViewKeepsake,
        MI1_Introduction, MI2_LureIntro, MI5_AssignCards, MI6_LevelUp, H1_Introduction
    }

    public enum AnytimeMomentTriggers { None, Level6, Candy, GiveawayGeneric, Halloween, Christmas }

    public enum MomentGroupTriggers { None, MysteryIsland, IntroduceHats }

    [Serializable]
    public class MomentGroup
    {
        [SerializeField]
        private string name;
        [SerializeField]
        private List<StoryMoment> moments = new List<StoryMoment>();

        public string Name { get { return name; } }

        private string ProgressKey { get { return "Story_Moment_Group_Progress_" + name; } }

        public StoryMoment GetCurrentMoment()
        {
            int index = MKPlayerPrefs.GetInt(ProgressKey);
            return index < moments.Count ? moments[index] : null;
        }

        /// <summary>
        /// Moves to the next moment; true when the group has none left.
        /// </summary>
        public bool Advance()
        {
            int index = MKPlayerPrefs.GetInt(ProgressKey) + 1;
            MKPlayerPrefs.SetInt(ProgressKey, index);
            return index >= moments.Count;
        }
    }

    // Tutorial groups and anytime moments are marked done under the first prefix, triggered groups
    // under the second; the map, exploration and special events read these keys too.
    private const string CompletedMomentsKey = "Completed_Moments_";
    private const string CompletedGroupsKey = "Completed_Moment_Groups_";
    private const string CurrentAnytimeGroupKey = "Story_Moment_Current_AnyTime_Group";

    [SerializeField]
    private List<MomentGroup> tutorialGroups = new List<MomentGroup>();
    [SerializeField, Tooltip("Each named after its MomentGroupTriggers value.")]
    private List<MomentGroup> triggeredGroups = new List<MomentGroup>();
    [SerializeField]
    private List<StoryMoment> anytimeMoments = new List<StoryMoment>();
    [SerializeField]
    private ObjectMomentCamera objectMomentCamera;

    private StoryMoment playing;

    public ObjectMomentCamera ObjectMomentCamera { get { return objectMomentCamera; } }
    public bool HasCompletedFtuGroups { get { return AllTutorialGroupsCompleted(); } }
    public bool HasCompletedLuckySpin { get { return MKPlayerPrefs.HasKey(CompletedMomentsKey + "LuckySpin"); } }
    public bool HasCompletedMysteryIsland { get { return MKPlayerPrefs.HasKey(CompletedGroupsKey + MomentGroupTriggers.MysteryIsland); } }

    IEnumerator Start()
    {
        // The tutorial resumes once the house has loaded.
        yield return new WaitUntil(() => !HouseController.Instance.StateMachine.IsState(typeof(LoadingState)));
        MomentGroup group = CurrentGroup(false);
        if (group != null && !TryPlay(group, MomentTriggers.None))
        {
            ShowReminder(group.GetCurrentMoment());
        }
    }

    /// <summary>
    /// The current tutorial group, or with anytime the triggered group in progress; null if none.
    /// </summary>
    public MomentGroup CurrentGroup(bool anytime)
    {
        if (anytime)
        {
            string name = MKPlayerPrefs.GetString(CurrentAnytimeGroupKey, string.Empty);
            return string.IsNullOrEmpty(name) ? null : triggeredGroups.FirstOrDefault(x => x.Name == name);
        }
        return tutorialGroups.FirstOrDefault(x => !MKPlayerPrefs.HasKey(CompletedMomentsKey + x.Name) && x.GetCurrentMoment() != null);
    }

    public bool AllTutorialGroupsCompleted()
    {
        return CurrentGroup(false) == null;
    }

    /// <summary>
    /// True when the tutorial is done, or waits on a moment that lets the player play freely.
    /// </summary>
    public bool IsFreePlayMomentOrCompletedFTU()
    {
        MomentGroup group = CurrentGroup(false);
        StoryMoment moment = group != null ? group.GetCurrentMoment() : null;
        return group == null || (playing == null && moment != null && moment.FreePlay);
    }

    /// <summary>
    /// Starts a triggered group unless it is done or another one is in progress.
    /// </summary>
    public void TriggerGroup(MomentGroupTriggers groupTrigger)
    {
        string name = groupTrigger.ToString();
        if (CurrentGroup(true) != null || MKPlayerPrefs.HasKey(CompletedGroupsKey + name))
        {
            return;
        }

        if (triggeredGroups.Exists(x => x.Name == name && x.GetCurrentMoment() != null))
        {
            MKPlayerPrefs.SetString(CurrentAnytimeGroupKey, name);
        }
        else
        {
            MKPlayerPrefs.SetBool(CompletedGroupsKey + name, true);
        }
        MKPlayerPrefs.Save();
    }

    /// <summary>
    /// Plays the waiting moment of a triggered group in progress; false when none could play, so
    /// the caller fires the group's trigger again.
    /// </summary>
    public bool ContinueCurrentGroup()
    {
        MomentGroup group = CurrentGroup(true);
        if (group == null)
        {
            return false;
        }

        return TryPlay(group, MomentTriggers.None);
    }

    /// <summary>
    /// Plays the current moment of the tutorial group (or, with anytimeGroup, the triggered group)
    /// if it waits for this trigger; the other group is tried when that one does not.
    /// </summary>
    public void TriggerMomentOnCurrentGroup(MomentTriggers trigger, bool anytimeGroup = false)
    {
        if (!TryPlay(CurrentGroup(anytimeGroup), trigger))
        {
            TryPlay(CurrentGroup(!anytimeGroup), trigger);
        }
    }

    public void TriggerMomentOnAnytimeGroup(AnytimeMomentTriggers trigger)
    {
        string key = CompletedMomentsKey + trigger;
        if (playing != null || MKPlayerPrefs.HasKey(key))
        {
            return;
        }

        StoryMoment moment = anytimeMoments.FirstOrDefault(x => x.AnytimeTrigger == trigger);
        Action complete = () =>
        {
            MKPlayerPrefs.SetBool(key, true);
            MKPlayerPrefs.Save();
        };

        if (moment == null)
        {
            complete();
        }
        else
        {
            Play(moment, complete);
        }
    }

    bool TryPlay(MomentGroup group, MomentTriggers trigger)
    {
        StoryMoment moment = group != null ? group.GetCurrentMoment() : null;
        if (playing != null || moment == null || moment.Trigger != trigger)
        {
            return false;
        }

        if (!string.IsNullOrEmpty(moment.ReminderTerm))
        {
            Singleton<PanelManager>.Instance.GetPanel<QuestPopupPanel>().SetStoryMomentReminder(string.Empty);
        }
        Play(moment, () => MomentEnded(group));
        return true;
    }

    void Play(StoryMoment moment, Action onComplete)
    {
        MKLog.Log("Playing story moment " + moment.MomentId, "cyan");
        playing = moment;
        moment.Play(() =>
        {
            playing = null;
            onComplete();
        });
    }

    void MomentEnded(MomentGroup group)
    {
        if (group.Advance())
        {
            if (tutorialGroups.Contains(group))
            {
                MKPlayerPrefs.SetBool(CompletedMomentsKey + group.Name, true);
            }
            else
            {
                MKPlayerPrefs.SetBool(CompletedGroupsKey + group.Name, true);
                MKPlayerPrefs.DeleteKey(CurrentAnytimeGroupKey);
            }
        }
        else if (!TryPlay(group, MomentTriggers.None))
        {
            ShowReminder(group.GetCurrentMoment());
        }
        MKPlayerPrefs.Save();
    }

    /// <summary>
    /// While a moment waits for its trigger, its reminder shows over the quests.
    /// </summary>
    void ShowReminder(StoryMoment moment)
    {
        if (moment != null && !string.IsNullOrEmpty(moment.ReminderTerm))
        {
            Singleton<PanelManager>.Instance.GetPanel<QuestPopupPanel>().SetStoryMomentReminder(Translation.Get(moment.ReminderTerm));
        }
    }
}
