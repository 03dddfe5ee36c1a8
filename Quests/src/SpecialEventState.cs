/*
 * Gives the special event manager a chance to show an event introduction or an event-ended panel.
 * While CheckEvents returns true, the state stays put and checks again on the next Execute.
 * Otherwise it moves to LuckySpinState.
 */
using UnityEngine;

public class SpecialEventState : GameLoopState
{
    public override void Enter()
    {

    }

    public override void Execute()
    {
        // Both callbacks return true. The introduction callback also fires the event's anytime
        // story moment when the event is not null.
        if (SpecialEventManager.Instance != null && SpecialEventManager.Instance.CheckEvents((specialEvent) => 
        {
            Debug.Log("Showing Event Introduction");
            if (specialEvent != null)
            {
                StoryMomentManager.Instance.TriggerMomentOnAnytimeGroup(specialEvent.AnyTimeMomentTrigger);
            }

            return true;
        }, (specialEvent) => {
            Debug.Log("Showing Event Ended Panel");              
            return true;
        }))
        {
            // Returning early skips Exit, so Execute runs again next time.
            return;
        }
        Exit();
    }

    public override void Exit()
    {
        house.StateMachine.ChangeState(new LuckySpinState());
    }

    public bool CanIntroduceSpecialEvent(SpecialEvent specialEvent)
    {
        if (specialEvent == null)
        {
            return false;
        }
        // Null events are rejected first; otherwise the manager must allow introductions and the
        // event must not have started.
        return SpecialEventManager.Instance.CanIntroduceSpecialEvent() && !specialEvent.IsStarted();
    }
}
