/*
 * Animator state behaviour that calls the Mole's BackToHome on entering its state; needs a Mole
 * component.
 */
namespace ColoredCrossroads
{
    using UnityEngine;

    public class SM_Mole_AriseToHome : StateMachineBehaviour
    {

        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.GetComponent<Mole>().BackToHome();
        }
    }
}
