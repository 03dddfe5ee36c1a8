/*
 * On each Execute, tries to start the Mystery Island story group and then the hats group, and
 * moves straight on to SpecialEventState.
 */
using UnityEngine;

public class StoryMomentsState : GameLoopState
{
    public override void Enter()
    {

    }

    public override void Execute()
    {
        // Mystery Island is only considered once the FY02 room is in the set of renovated rooms.
        if (HouseController.Instance.RoomsRenovated.Contains(HouseController.Instance.GetRoom(RoomIDs.FY02.ToString())))
        {
            TryIntroducingMysteryIsland();
        }

        TryIntroducingHats();

        Exit();
    }

    public override void Exit()
    {
        house.StateMachine.ChangeState(new SpecialEventState());
    }

    void TryIntroducingMysteryIsland()
    {

        // Every condition must hold: free play or finished first-time flow, level-up panel already
        // shown, player level at or above the configured threshold, no story group in progress,
        // and the camera on the house overview.
        if (StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU() && PlayerLevel.Instance.LevelUpPanelShown &&
            PlayerLevel.Instance.Level.Value >= PlayerDataManager.Instance.FTU.LevelToShowMysteryIslandStoryMoment &&
            !StoryMomentManager.Instance.ContinueCurrentGroup() && MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.HouseOverview)
        {
            // The group is triggered first so that the introduction moment lands on the newly
            // current group.
            StoryMomentManager.Instance.TriggerGroup(StoryMomentManager.MomentGroupTriggers.MysteryIsland);
            StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.MI1_Introduction);
        }
    }

    void TryIntroducingHats()
    {
        // Hats need both the lucky spin and the Mystery Island story completed, with no group
        // currently continuing.
        if (StoryMomentManager.Instance.HasCompletedLuckySpin &&
           StoryMomentManager.Instance.HasCompletedMysteryIsland &&
           !StoryMomentManager.Instance.ContinueCurrentGroup())
        {
            // The same order as above applies: group first, then its introduction moment.
            StoryMomentManager.Instance.TriggerGroup(StoryMomentManager.MomentGroupTriggers.IntroduceHats);
            StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.H1_Introduction);
                
        }
    }
}
