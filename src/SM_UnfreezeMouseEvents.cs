using Common.Messages;
using UnityEngine;

namespace ColoredCrossroads
{
    /// <summary>
    /// Ends an animation state that keeps the field's mouse input frozen (the overlay's fade-out,
    /// the caravan's drive-in): the field takes clicks again only once the state is left.
    /// </summary>
    public class SM_UnfreezeMouseEvents : StateMachineBehaviour
    {
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            MessagesManager.instance.SendMessageCommand("unfreeze-mouse-events", null);
        }
    }
}
