/*
 * Builds a vertical column of command buttons, destinations first and crossroads after, plus a cog
 * wheel that rearranges them. Initialize creates one button per configured name, each with a home
 * position stepped down from the top, and adds the cog wheel only when there are fewer than ten
 * buttons. Cog wheel clicks arrive as messages, registered in Start, and are routed to
 * OnCogWheelClick.
 */
using Common;
using Common.Messages;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColoredCrossroads
{
    public class CommandPanel : MonoHandler, IMessageReciever
    {
        bool _cramped;

        private string _panelPath;

        private CommandPanelCogWheel _cogWheel;
        private List<CommandPanelButton> _commands;

        public void Start()
        {
            MessagesManager.instance.RegisterMessageReciever("command-panel-cog-wheel-click", this);
        }

        public void Initialize(string worldName, IDictionary coulissesNamesDict)
        {
            SetName("CommandPanel");
            _panelPath = "Textures/ColoredCrossroads/" + worldName + "/Panel/Command";

            _commands = new List<CommandPanelButton>();

            // Both name lists are iterated directly, so the config must supply both keys.
            var destinationCoulissesNamesList = coulissesNamesDict.GetOrNull<List<string>>("destinations-coulisses");
            foreach (var destinationName in destinationCoulissesNamesList)
                AddButton(destinationName, CommandButtonType.DESTINATION);

            var crossroadsCoulissesNamesList = coulissesNamesDict.GetOrNull<List<string>>("crossroads-coulisses");
            foreach (var crossroadName in crossroadsCoulissesNamesList)
                AddButton(crossroadName, CommandButtonType.CROSSROAD);

            // With ten or more buttons no cog wheel is created, so the column is never shifted or
            // packed.
            if (_commands.Count < 10)
            {
                _panelPath = "Textures/ColoredCrossroads/" + worldName + "/Panel/Command";
                _cogWheel = new GameObject().AddComponent<CommandPanelCogWheel>();
                _cogWheel.Initialize(worldName);
                _cogWheel.SetParent(transform);
            }
        }


        void AddButton(string buttonName, CommandButtonType type)
        {
            var commandButton = new GameObject().AddComponent<CommandPanelButton>();
            commandButton._commandName = buttonName;
            // Example: a crossroad named A in world W loads its symbol from
            // Textures/ColoredCrossroads/W/Panel/Command/Crossroad/A/primary.
            var symbolPath = _panelPath + (type == CommandButtonType.CROSSROAD ? "/Crossroad" : "/Destination") + "/" + buttonName + "/primary";
            var backgroundPathFolder = _panelPath;
            commandButton.Initialize(symbolPath, backgroundPathFolder);

            commandButton.Type = type;
            commandButton.SetParent(transform);

            // Each button sits 1.01 below the previous one, starting at 3.8; the third button
            // (Count 2) gets y = 3.8 - 2.02 = 1.78.
            var YPosition = 3.8f - _commands.Count * 1.01f;
            var home = new Vector3(7.55f, YPosition);
            commandButton.SetHomePosition(home);
            _commands.Add(commandButton);

        }

        public void OnCogWheelClick()
        {
            // A packed column is restored to home positions; otherwise, once the last button is
            // below -4.5 the column is packed; otherwise every button moves down 0.5.
            if (_cramped)
            {
                _cramped = false;
                foreach (var cmd in _commands)
                    cmd.GotoHomePos();
            }
            else if (_commands[_commands.Count - 1].transform.position.y < -4.5f)//scisniecie
            {
                _cramped = true;
                int last = _commands.Count - 1;
                // Packing pins the last button at -5.1 and stacks the rest 0.85 apart upward;
                // three buttons end at -3.4, -4.25 and -5.1.
                _commands[last].YPosition = -5.1f;
                for (int i = last - 1; i >= 0; i--)
                    _commands[i].YPosition = _commands[i + 1].YPosition + 0.85f;
            }
            else
            {
                foreach (var cmd in _commands)
                    cmd.MoveIn(-0.5f);
            }
        }

        public void OnMessage(string messageName, string messageCommand, MonoHandler monoHandler)
        {
            if (messageName == "command-panel-cog-wheel-click")
                OnCogWheelClick();
        }
    }
}
