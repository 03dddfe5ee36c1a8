/*
 * Holds the machine here for two seconds of real time, then moves to VisitingState; the isWaiting
 * flag keeps Execute from starting a second timer on each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplorationState : State
{
    private bool isWaiting;

    public ExplorationState()
    {
        isWaiting = false;
    }

    IEnumerator WaitForExploringCats(float delay)
    {
        isWaiting = true;
        yield return new WaitForSecondsRealtime(delay);
        // Checking the current state skips Exit if the machine has already moved on during the
        // wait.
        if(house.StateMachine.IsState(typeof(ExplorationState)))
        {
            Exit();
        }
    }

    public override void Execute()
    {
        if(!isWaiting)
        {
            house.StartCoroutine(WaitForExploringCats(2.0f));
        }
    }

    public override void Exit()
    {
        isWaiting = false;
        house.StateMachine.ChangeState(new VisitingState());
    }
}
