using UnityEngine;

public class DailyRewardsState : State
{
    public DailyRewardsState()
    {
    }

    public override void Enter()
    {
        house.PresentDailyRewards();

        // The panel is skipped while another action is processing, and the state exits in
        // that case.
        if (house.ShowDailyRewardsPanel && !house.IsProcessingAction)
        {
            PanelManager.Instance.ShowPanel(typeof(DailyRewardsPanel), false);
        }
        
        if((!house.ShowDailyRewardsPanel || house.IsProcessingAction) && house.StateMachine.IsState(typeof(DailyRewardsState)))
        {
            Exit();
        }
    }

    public override void Exit()
    {
        // Next: special offers.
        house.StateMachine.ChangeState(new SpecialOfferState());
    }
}
