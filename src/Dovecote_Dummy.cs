/*
 * Stands in for the dovecote inside the stuff tray at the fixed local position (-2, -0.55, 0).
 * When a drag ends, it broadcasts "DovecoteDummy-OnDragEnd". StuffPanel handles that message by
 * either calling GotoHomePosition to snap the dummy back, or replacing it with a real Dovecote.
 */
using UnityEngine;
using Common;
using Common.UserInput;
using Common.Messages;

namespace ColoredCrossroads
{
    public class Dovecote_Dummy : MonoSpriteHandler, IDragConsumer
    {
        private Vector3 _homePosition;

        // Awake
        public override void Awake()
        {
            base.Awake();

            SetName("Pigeon-dovecote-Dummy");

            // The home position is set in Awake, so Initialize and GotoHomePosition can both rely
            // on it.
            _homePosition = new Vector3(-2.0f, -0.55f, 0.0f);
        }

        // Initialize
        // kinda like awake
        public void Initialize()
        {
            SetLocalPosition(_homePosition);
        }

        public void GotoHomePosition()
        {
            SetLocalPosition(_homePosition);
        }

        // USER ^v^ INPUT ^v^ 

        // Drag
        public void OnUserDragStart()
        {

        }

        // Drag end
        public void OnUserDragEnd()
        {
            MessagesManager.instance.SendMessageCommand("DovecoteDummy-OnDragEnd");
        }

        // This class is draggable
        public bool IsDraggable
        {
            get
            {
                return true;
            }
            set
            {
            }
        }
    }
}
