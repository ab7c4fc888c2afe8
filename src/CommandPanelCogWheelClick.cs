/*
 * On press, sends "command-panel-cog-wheel-click" through the base trigger and then advances the
 * cog wheel frame on the same object.
 */
using Common.UserInput;
using UnityEngine;

namespace ColoredCrossroads
{
    [RequireComponent(typeof(CommandPanelCogWheel))]
    public class CommandPanelCogWheelClick : UserInputTriggerMessage
    {
        CommandPanelCogWheel _cogWheel;

        public void Awake()
        {
            _cogWheel = CheckAndAddComponent<CommandPanelCogWheel>();
            _messageName = "command-panel-cog-wheel-click";
        }
        
        public override void OnClickDown()
        {
            base.OnClickDown();            
            _cogWheel.SetNextFrame();
        }
    }
}
