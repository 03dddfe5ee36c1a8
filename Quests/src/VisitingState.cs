/*
 * Each tick it checks a series of gated events in order. These are revealing the map character,
 * giveaway and visiting cats, a special event intro or ending, a chest reset, the Mystery Island
 * and hats story moments, and a lucky spin panel. When CheckEvents returns true, the rest of that
 * tick is skipped. time starts at Time.time on Enter and grows by frame deltas, so PanelDelay is
 * compared against roughly the time since startup.
 */
using System.Linq;
using UnityEngine;

public class VisitingState : State
{
    float time;
    bool shownLuckySpin;

    public VisitingState()
    {
    }

    public override void Enter()
    {
        time = Time.time;
        shownLuckySpin = false;
    }

    void TryIntroducingMysteryIsland()
    {
        // The Mystery Island moment needs free play or a finished FTU, the level-up panel already
        // shown, the configured level reached, no story group still running and the free camera.
        if (StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU())
        {
            if (PlayerLevel.Instance.LevelUpPanelShown && PlayerLevel.Instance.Level >= PlayerDataManager.Instance.FTU.LevelToShowMysteryIslandStoryMoment
                                && !StoryMomentManager.Instance.ContinueCurrentGroup() && MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Free)
            {
                StoryMomentManager.Instance.TriggerGroup(StoryMomentManager.MomentGroupTriggers.MysteryIsland);
                StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.MI1_Introduction);
            }
        }
    }

    void TryIntroducingHats()
    {
        // Hats are introduced only after both the lucky spin and Mystery Island stories are
        // completed and no group is continuing.
        if (StoryMomentManager.Instance.HasCompletedLuckySpin && StoryMomentManager.Instance.HasCompletedMysteryIsland && !StoryMomentManager.Instance.ContinueCurrentGroup())
        {
            StoryMomentManager.Instance.TriggerGroup(StoryMomentManager.MomentGroupTriggers.IntroduceHats);
            StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.H1_Introduction);
        }
    }
    
    public override void Execute()
    {
        // Make Mystery Island character active if needed
        if ((System.DateTime.Now - PlayerInventory.Instance.ShowMapCharacterDate).TotalSeconds >= 
            PlayerDataManager.Instance.Map.ShowMapCharacterDuration && !house.IsProcessingAction &&
            MasterCamera.Instance.CurrentCamType != CameraNode.CameraNodeTypes.Placement)
        {
            // Setting the date to MaxValue makes the elapsed time negative, so this branch stays
            // off until the date is changed.
            PlayerInventory.Instance.ShowMapCharacterDate.Value = System.DateTime.MaxValue;

            MapPanel mapPanel = PanelManager.Instance.GetPanel<MapPanel>();
            if (mapPanel != null && PlayerLevel.Instance.GetUnlockedLocation() != null)
            {
                mapPanel.ShowWithUnlockedCharacter();
            }
        }

        house.CheckCatsFromGiveawayQuests();
        // Visiting cats are checked only after all tutorial groups are completed.
        if (StoryMomentManager.Instance.AllTutorialGroupsCompleted())
        {
            house.CheckVisitingCats();
        }

        if (SpecialEventManager.Instance != null)
        {
            // A true result here returns at once, which also skips the time increment for that
            // tick.
            if (SpecialEventManager.Instance.CheckEvents((specialEvent) =>
            {
                Debug.Log("Showing Event Introduction");
                if(specialEvent != null)
                {
                    StoryMomentManager.Instance.TriggerMomentOnAnytimeGroup(specialEvent.AnyTimeMomentTrigger);
                    
                }                
                return true;
            },
            (specialEvent) =>
            {
                Debug.Log("Showing Event Ended Panel");
                return true;
            })) return;
        }

        if (KittyChestsManager.Instance.CanGatherChests())
        {
            KittyChestsManager.Instance.ResetChests();
            // The map's chest cells are refreshed right after the reset so they show the new
            // chests.
            PanelManager.Instance.GetPanel<MapPanel>().UpdateChestCells();
        }
        // The Mystery Island introduction is only tried once room "FY02" is among the renovated
        // rooms.
        if (HouseController.Instance.RoomsRenovated.Contains(HouseController.Instance.GetRoom("FY02")))
        {
            TryIntroducingMysteryIsland();
        }

        TryIntroducingHats();
        LuckySpinManager.Instance.CheckForFreeSpin();
        if (StoryMomentManager.Instance.HasCompletedLuckySpin && !house.IsProcessingAction)
        {
            // Each early return below also skips the time increment at the end, so time only grows
            // on ticks that reach it.
            if (LuckySpinManager.Instance.SpinCount >= PlayerDataManager.Instance.LuckySpin.MaxSpinCount)
            {
                return;
            }
            // Example: a last check 23 hours ago returns here; one 25 hours ago continues.
            if ((System.DateTime.Now - DataController.Instance.LuckySpinLastCheckDate) < System.TimeSpan.FromDays(1))
            {
                return;
            }
            if (house.IsProcessingAction)
            {
                return;
            }
            // shownLuckySpin limits the panel to once per entry, and saving the date holds it off
            // for at least another day.
            if (time >= PlayerDataManager.Instance.LuckySpin.PanelDelay && !shownLuckySpin)
            {
                PanelManager.Instance.ShowPanel(typeof(LuckySpinPanel), false);
                shownLuckySpin = true;
                DataController.Instance.LuckySpinLastCheckDate.Value = System.DateTime.Now;
            }
        }
        time += Time.deltaTime;
    }
}
