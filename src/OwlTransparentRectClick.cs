/*
 * A click handler that only reports a press, sending "owl-transparent-rect-click" with an empty
 * command; releases do nothing.
 */
using Common.Messages;
using Common.UserInput;
using UnityEngine;

namespace ColoredCrossroads
{
    public class OwlTransparentRectClick : MonoBehaviour, IUserInputConsumer
    {
        public void OnClickDown()
        {
            MessagesManager.instance.SendMessageCommand("owl-transparent-rect-click", "");
        }

        public void OnClickUp()
        {
        }

        public bool RelayClick { get { return false; } set { } }
    }
}
