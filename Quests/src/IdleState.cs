/*
 * Each call to Execute runs one idle pass and then leaves. It may open the map with a newly
 * unlocked character, checks cats from giveaway quests and, once tutorials are done, visiting
 * cats. It also resets kitty chests when they can be gathered. It then hands control to
 * StoryMomentsState.
 */
using UnityEngine;

public class IdleState : GameLoopState
{
    public override void Enter()
    {
    }

    public override void Execute()
    {
        // Fires only when the map-character display duration, in seconds, has passed since the
        // stored date, the house is not processing an action, and the camera is not in placement
        // mode.
        if ((System.DateTime.Now - PlayerInventory.Instance.ShowMapCharacterDate).TotalSeconds >= PlayerDataManager.Instance.Map.ShowMapCharacterDuration 
            && !house.IsProcessingAction && MasterCamera.Instance.CurrentCamType != CameraNode.CameraNodeTypes.Placement)
        {
            // Pushing the date to MaxValue makes the elapsed time negative, so this branch stays
            // off until something sets the date again.
            PlayerInventory.Instance.ShowMapCharacterDate.Value = System.DateTime.MaxValue;
            MapPanel mapPanel = PanelManager.Instance.GetPanel<MapPanel>();
            if (mapPanel != null && PlayerLevel.Instance.GetUnlockedLocation() != null)
            {
                mapPanel.ShowWithUnlockedCharacter();
            }
        }

        house.CheckCatsFromGiveawayQuests();

        if (StoryMomentManager.Instance.AllTutorialGroupsCompleted())
        {
            house.CheckVisitingCats();
        }

        if (KittyChestsManager.Instance.CanGatherChests())
        {
            KittyChestsManager.Instance.ResetChests();
            // The chest cells are refreshed right after the reset so the map shows the new chest
            // state.
            PanelManager.Instance.GetPanel<MapPanel>().UpdateChestCells();
        }

        // Exit runs at the end of every Execute, so this state never lasts beyond one pass.
        Exit();
    }

    public override void Exit()
    {
        house.StateMachine.ChangeState(new StoryMomentsState());
    }
    
}
