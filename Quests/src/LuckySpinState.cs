/*
 * Checks for a free lucky spin each time Execute runs. Exit, whenever it is invoked, moves the
 * house to VisitingState.
 */
using UnityEngine;

public class LuckySpinState : GameLoopState
{
    public override void Enter()
    {

    }

    public override void Execute()
    {
        LuckySpinManager.Instance.CheckForFreeSpin();
    }

    public override void Exit()
    {
        house.StateMachine.ChangeState(new VisitingState());
    }
}
