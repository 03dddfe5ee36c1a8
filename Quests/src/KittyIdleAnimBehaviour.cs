using UnityEngine;

public class KittyIdleAnimBehaviour : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        KittyController kittyController = animator.gameObject.GetComponent<KittyController>();

        if (kittyController != null)
        {
            // While the cat is being dragged, idle completion is skipped and the picked-up
            // animation is triggered instead.
            if (kittyController.CurrentAction == KittyController.CurrentActions.Dragging)
            {
                kittyController.Animator.SetTrigger("PickedUp");
                return;
            }

            kittyController.IdleAnimComplete();
        }
    }
}
