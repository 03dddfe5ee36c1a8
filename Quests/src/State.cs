/*
 * Base for house states: it caches the HouseController instance at construction and gives
 * subclasses empty Enter, Execute and Exit hooks.
 */
using UnityEngine;

public class State : IState
{
    protected HouseController house;

    public State()
    {
        house = HouseController.Instance;
    }

    public virtual void Enter()
    {
    }

    public virtual void Execute()
    {
    }

    public virtual void Exit()
    {
    }
}
