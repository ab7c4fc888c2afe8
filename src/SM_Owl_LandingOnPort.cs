using Common.Messages;
using UnityEngine;

namespace ColoredCrossroads
{
    /// <summary>
    /// Reports the end of the landing animation state on an owl port, so the field lets Thomas and
    /// the owl talk once the owl stands there.
    /// </summary>
    public class SM_Owl_LandingOnPort : StateMachineBehaviour
    {
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            MessagesManager.instance.SendMessageCommand("owl-landed-on-port", "");
        }
    }
}
