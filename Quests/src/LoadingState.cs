/*
 * A state that adds nothing to the base, so entering, running or leaving it does nothing.
 */
using UnityEngine;

public class LoadingState : State
{
    public LoadingState()
    {
    }
}
