using System;

// Holds the current state and ticks it. ChangeState does not call Exit on the state it leaves:
// the game-loop states call ChangeState from their own Exit to hand over to the next one.
public class StateMachine
{
    private IState currentState;

    public void ChangeState(IState newState)
    {
        currentState = newState;

        if (currentState != null)
        {
            currentState.Enter();
        }
    }

    public void Update()
    {
        if (currentState != null)
        {
            currentState.Execute();
        }
    }

    public bool IsState(Type type)
    {
        return currentState != null && currentState.GetType() == type;
    }

    public IState GetCurrentState()
    {
        return currentState;
    }
}
