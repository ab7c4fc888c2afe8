using Common.Messages;
using UnityEngine;

namespace ColoredCrossroads
{
    /// <summary>
    /// Reports the end of the caravan's run back to the menu; the field then loads the menu scene.
    /// </summary>
    public class SM_Caravan_RunBackToMenu : StateMachineBehaviour
    {
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            MessagesManager.instance.SendMessageCommand("create-menu", "");
        }
    }
}
