using UnityEngine;

/// <summary>
/// Tells the KittyController on the animator's object that a prop animation finished, when the
/// state is left.
/// </summary>
public class KittyFurnitureAnimBehaviour : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        KittyController kittyController = animator.gameObject.GetComponent<KittyController>();

        if (kittyController != null)
        {
            kittyController.PropAnimComplete();
        }
    }
}
