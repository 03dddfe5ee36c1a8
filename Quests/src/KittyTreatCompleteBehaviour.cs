using UnityEngine;

public class KittyTreatCompleteBehaviour : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        KittyController kittyController = animator.gameObject.GetComponent<KittyController>();

        if (kittyController != null)
        {
            // Reports the treat animation finished to the controller when this state is left.
            kittyController.TreatAnimComplete();
        }
    }
}
