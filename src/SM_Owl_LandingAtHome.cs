/*
 * An animator state behaviour that sends "owl-landing-at-home" whenever the state it is attached
 * to is exited; entering the state does nothing.
 */
using Common.Messages;
using UnityEngine;

namespace ColoredCrossroads
{
    public class SM_Owl_LandingAtHome : StateMachineBehaviour
    {
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            MessagesManager.instance.SendMessageCommand("owl-landing-at-home", "");
        }
    }
}
