using UnityEngine;
using TorvaRa;

/// <summary>
/// Plays a named clip from a bank at the current prop's position when the state starts.
/// </summary>
public class KittyFurnitureAudioTrigger : StateMachineBehaviour
{
    [SerializeField] private string audioClipName;
    [SerializeField] private string audioBankName;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        KittyController kittyController = animator.gameObject.GetComponent<KittyController>();
        if (kittyController != null)
        {
            MKLog.Log($"Playing audio clip: {audioClipName}", "yellow");
            // Assumes CurrentProp is set whenever this state is entered.
            MKAudioManager.Play3D(audioClipName, audioBankName, kittyController.CurrentProp.transform.position);
        }
    }
}
