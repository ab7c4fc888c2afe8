/*
 * Turns a press on a command button into a "command-panel-button" message carrying the button's
 * command name, and shows the pressed look until release.
 */
using Common;
using Common.Messages;
using Common.UserInput;
using UnityEngine;

namespace ColoredCrossroads
{


    [RequireComponent(typeof(CommandPanelButton))]
    public class CommandPanelButtonClick : MonoBehaviour, IUserInputConsumer
    {
        private CommandPanelButton _commandPanelButton;

        public void Awake()
        {
            _commandPanelButton = GetComponent<CommandPanelButton>();
            // Adds the button component if GetComponent finds none, so OnClickDown always has one
            // to use.
            if (_commandPanelButton == null)
                _commandPanelButton = gameObject.AddComponent<CommandPanelButton>();
        }
        public void OnClickDown()
        {
            var commandName = _commandPanelButton._commandName;
            _commandPanelButton.SetClickedState();
            MessagesManager.instance.SendMessageCommand("command-panel-button", commandName);
        }

        public void OnClickUp()
        {
            _commandPanelButton.SetDefaultState();
        }

        public bool RelayClick { get { return false; } set { } }
    }
}
