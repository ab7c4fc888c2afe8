using UnityEngine;

namespace ColoredCrossroads
{
    /// <summary>
    /// End of an animation state of the mole (greeting, arising, talking, stopping the clown) or of
    /// the spade (digging): the home hill, mole and spade, switched off while it played, take input
    /// again.
    /// </summary>
    public class SM_HomeHill_Interactable : StateMachineBehaviour
    {
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.transform.parent.GetComponent<HomeHill>().InteractableAllStuff = true;
        }
    }
}
