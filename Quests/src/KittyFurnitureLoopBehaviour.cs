using UnityEngine;

/// <summary>
/// Repeats an action loop times before leaving; loopCount lives on this behaviour and is reset
/// when the state leaves.
/// </summary>
public class KittyFurnitureLoopBehaviour : StateMachineBehaviour
{
    [SerializeField] private int loop;

    private int loopCount;
    [SerializeField] private string parameter = "parameter_to_trigger";

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        
        // Once the count reaches loop, the parameter is cleared so the next pass takes the exit
        // path.
        if (loopCount >= loop)
        {
            animator.SetBool(parameter, false); //Go to exit state
            loopCount = 0;
        }
        else
        {
            loopCount++;
            animator.SetBool(parameter, true); //Do a action and return to current state
        }
    }

}
