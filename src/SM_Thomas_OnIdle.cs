using UnityEngine;

namespace ColoredCrossroads
{
    public class SM_Thomas_OnIdle : StateMachineBehaviour
    {
        // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Refreshes the collider on entering idle, so clicks match the idle pose.
            animator.GetComponent<ThomasHandler>().UpdateCollider();
        }
    }
}
