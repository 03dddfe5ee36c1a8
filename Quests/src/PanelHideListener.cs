using UnityEngine;

/// <summary>
/// Tells the Panel its hide is done once the animator state has played through once.
/// </summary>
public class PanelHideListener : StateMachineBehaviour {

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Runs on every frame once the clip is complete, so HideComplete can be called more than
		// once.
		if(stateInfo.normalizedTime >= 1)
		{
				Panel panel = animator.GetComponent<Panel>();

				if(panel != null)
				{
						panel.HideComplete();
				}
				else
				{
						Debug.LogError("No Panel found on gameObject");
				}
		}
	}
}
