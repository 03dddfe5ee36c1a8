/*
 * Exposes a range and an animator parameter name in the Inspector; entering the state or its state
 * machine runs no code.
 */
using UnityEngine;

public class RandomStateBehaviour : StateMachineBehaviour
{
    [SerializeField] private int range = 2;
    [SerializeField] private string parameter = "parameter_to_trigger";

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
    }
}
