/*
 * A clickable arrow sprite on the Panel layer that switches between an enabled and a disabled
 * sprite and, while enabled, sends an "arrow-click" message carrying LEFT or RIGHT.
 * InitializeSprites must run before Enabled is set or a click arrives, because it loads both
 * sprites and adds the collider that makes the arrow hittable.
 */
using Common;
using Common.Messages;
using Common.UserInput;
using UnityEngine;

namespace ColoredCrossroads
{
    public class ArrowHandler : MonoSpriteHandler, IUserInputConsumer
    {
        bool _enabled;

        private Sprite _enableSprite;
        private Sprite _disableSprite;

        private ArrowHandlerType _type;

        public override void Awake()
        {
            base.Awake();
            SetName("Arrow");
            SortingLayer = "Panel";
        }

        public void InitializeSprites(string pathFolder)
        {
            _enableSprite = Resources.Load<Sprite>(pathFolder + "/01");
            _disableSprite = Resources.Load<Sprite>(pathFolder + "/02");
            SetSprite(_enableSprite);
            _enabled = true;
            // Direction comes only from the folder path; Contains is case-sensitive, so a path
            // with "Left" in capitals counts as Right.
            _type = pathFolder.Contains("left") ? ArrowHandlerType.Left : ArrowHandlerType.Right;
            CheckAndAddComponent<BoxCollider2D>();
        }

        public ArrowHandlerType Type { get { return _type; } }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (value)
                    SetSprite(_enableSprite);
                else
                    SetSprite(_disableSprite);
            }
        }

        public bool IsDraggable { get { return false; } set { } }

        public void OnClickDown()
        {
            if (Enabled)
            {
                // The enum name is upper-cased, so Left becomes "LEFT".
                var messageCommand = Type.ToString().ToUpperInvariant();
                MessagesManager.instance.SendMessageCommand("arrow-click", messageCommand);
            }
        }

        public void OnClickUp()
        {
        }

        public bool RelayClick { get { return false; } set { } }
    }
}
