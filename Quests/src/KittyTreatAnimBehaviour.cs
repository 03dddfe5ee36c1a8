/*
 * On entering its animator state, spawns the first particle effect registered for the kitty's
 * current treat at the treat's transform. Nothing happens without a KittyController, a treat, or a
 * matching treat entry.
 */
using UnityEngine;

public class KittyTreatAnimBehaviour : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        KittyController kittyController = animator.gameObject.GetComponent<KittyController>();
        if (kittyController != null)
        {
            KittyTreat treat = kittyController.GetTreat();
            if (treat != null)
            {
                TreatObject? treatObject = TreatsManager.Instance.GetTreatObjectWithKey(treat.TreatID);
                if (treatObject.HasValue)
                {
                    TreatObject obj = treatObject.Value;
                    // The matched TreatObject must list at least one particle; an empty array
                    // throws here.
                    TreatsManager.Instance.GenerateParticleEffect(obj.particles[0], treat.transform);
                }
            }
        }
        base.OnStateEnter(animator, stateInfo, layerIndex);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);
        
    }
}
