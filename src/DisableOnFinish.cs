/*
 * An animator state behaviour that deactivates the animated GameObject once the state reaches
 * normalized time 1, or when the state is exited.
 */
using UnityEngine;

public class DisableOnFinish: StateMachineBehaviour
{
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (stateInfo.normalizedTime >= 1)
			animator.gameObject.SetActive(false);
	}


	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.gameObject.SetActive(false);
	}
}
