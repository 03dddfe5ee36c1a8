/*
 * On entering its state, plays the eating clip when one is assigned, hides the kitty's treat and
 * rolls the TreatExitRandom animator integer. The integer is rolled again on exit, so later
 * readers see a new value.
 */
using UnityEngine;
using TorvaRa;

public class KittyTreatExitAnimBehaviour : StateMachineBehaviour
{
    [SerializeField] AudioClip treatEatingClip;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (treatEatingClip != null) MKAudioManager.Play(treatEatingClip);// audio only as current bank ddont have the referenced audio file

        KittyController kittyController = animator.gameObject.GetComponent<KittyController>();
        if (kittyController != null)
        {
            kittyController.HideTreat();
        }
        // Integer Random.Range excludes the maximum, so the value is 0 to 4.
        animator.SetInteger("TreatExitRandom", Random.Range(0, 5));
        base.OnStateEnter(animator, stateInfo, layerIndex);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger("TreatExitRandom", Random.Range(0,5));
        base.OnStateExit(animator, stateInfo, layerIndex);
    }
}
