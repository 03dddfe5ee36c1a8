/*
 * On entry it asks the manager whether passive rewards can be shown. The next Execute runs the
 * collection-date check once, unless lockdown blocks it. Later ticks wait for collection to
 * finish, then move to DailyRewardsState.
 */
using UnityEngine;

public class PassiveRewardsState : State
{
    public PassiveRewardsState()
    {
    }

    public override void Enter()
    {
        house.ShowPassiveRewards = PassiveRewardsManager.Instance.CanPresentPassiveRewards();
    }

    public override void Execute()
    {
        if(house.ShowPassiveRewards)
        {
            if(!LockdownManager.Instance.LockPassiveRewards)
            {
                PassiveRewardsManager.Instance.CheckPassiveRewardsCollectionDate();
            }

            // Clearing the flag makes the check run only once; every later tick falls into the
            // exit branch.
            house.ShowPassiveRewards = false;
        }
        else if(!house.IsCollectingPassiveRewards && house.StateMachine.IsState(typeof(PassiveRewardsState)))
        {
            Exit();
        }
    }

    public override void Exit()
    {
        house.StateMachine.ChangeState(new DailyRewardsState());
    }
}
