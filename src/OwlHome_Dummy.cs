/*
 * A draggable placeholder owl house kept at local position (-4.4, -0.55). Initialize and
 * GotoHomePosition both move it there, and letting go of it sends "OwlDummy-OnDragEnd" with an
 * empty command.
 */
using Common;
using Common.Messages;
using Common.UserInput;
using UnityEngine;

namespace ColoredCrossroads
{
    public class OwlHome_Dummy : MonoSpriteHandler, IDragConsumer
    {
        private Vector3 _homePosition;

        public override void Awake()
        {
            base.Awake();
            SetName("OwlHome-Dummy");
            _homePosition = new Vector3(-4.4f, -.55f, 0);
        }
        public void Initialize()
        {
            SetLocalPosition(_homePosition);
        }
        public void GotoHomePosition()
        {
            SetLocalPosition(_homePosition);
        }

        public void OnUserDragStart()
        {
        }

        public void OnUserDragEnd()
        {
            MessagesManager.instance.SendMessageCommand("OwlDummy-OnDragEnd", "");
        }

        public bool IsDraggable { get { return true; } set { } }
    }
}
