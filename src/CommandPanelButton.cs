/*
 * A panel button made of a symbol sprite drawn over a background sprite, with the collider on the
 * background and the click component on the root. It keeps a home position and a current position.
 * GotoHomePos, YPosition and MoveIn update the current one, and pressing lowers the button 0.05
 * below it until release. Until SetHomePosition runs both positions are zero, so a press would
 * move the button to just below the origin.
 */
using UnityEngine;
using Common;

namespace ColoredCrossroads
{
    public class CommandPanelButton : MonoHandler
    {
        /// <summary>
        /// Read by CommandPanelButtonClick as the payload of the message sent on press.
        /// </summary>
        public string _commandName;
        private Vector3 _homePosition;
        private Vector3 _currentPosition;
        private CommandButtonType _type;

        private MonoSpriteHandler _backgroundHandler;
        private MonoSpriteHandler _symbolHandler;

        private Sprite _backgroundPressedSprite;
        private Sprite _backgroundDefaultSprite;


        public void Awake()
        {

            CheckAndAddComponent<CommandPanelButtonClick>();
            tag = "CommandPanelButton";
        }

        public void SetHomePosition(Vector3 homePosition)
        {
            _currentPosition = homePosition;
            _homePosition = homePosition;
            transform.position = homePosition;
        }

        public void Initialize(string symbolPath, string backgroundPathFolder)
        {
            SetName("CommandPanelButton");
  
            _symbolHandler = new GameObject().AddComponent<MonoSpriteHandler>();
            _symbolHandler.SetName("Symbol");
            _symbolHandler.SetSprite(Resources.Load<Sprite>(symbolPath));
            _symbolHandler.SetParent(transform);
            _symbolHandler.SortingLayer = "Panel";
            _symbolHandler.SortingOrder = 1;
            // Sorting order 1 keeps the symbol above the background at 0; it is also lifted 0.02.
            _symbolHandler.transform.localPosition += new Vector3(0, .02f, 0);


            _backgroundHandler = new GameObject().AddComponent<MonoSpriteHandler>();
            _backgroundDefaultSprite = Resources.Load<Sprite>(backgroundPathFolder + "/background-default");
            _backgroundPressedSprite = Resources.Load<Sprite>(backgroundPathFolder + "/background-pressed");

            _backgroundHandler.SetName("Background");
            _backgroundHandler.SetSprite(_backgroundDefaultSprite);
            _backgroundHandler.SetParent(transform);
            _backgroundHandler.SortingLayer = "Panel";
            _backgroundHandler.SortingOrder = 0;
            // Only the background gets a collider, so the clickable area follows the background
            // sprite.
            _backgroundHandler.CheckAndAddComponent<BoxCollider2D>();
        }

        public void GotoHomePos()
        {
            transform.position = _homePosition;
            _currentPosition = transform.position;
        }

        public CommandButtonType Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
            }
        }

        public float YPosition
        {
            get
            {
                return transform.position.y;
            }
            set
            {
                transform.position = new Vector3(transform.position.x, value, transform.position.z);
                // Keeping _currentPosition in step means press and release stay anchored to the
                // new location.
                _currentPosition = transform.position;
            }
        }

        public void MoveIn(float length)
        {
            transform.position = transform.position + new Vector3(0f, length, 0);
            _currentPosition = transform.position;
        }
        public void SetClickedState()
        {
            _backgroundHandler.SetSprite(_backgroundPressedSprite);
            // The offset is taken from _currentPosition, not the live transform, so repeated
            // presses never add up: a button at y 1.78 shows at 1.73 while pressed.
            transform.position = _currentPosition + new Vector3(0f, -.05f, 0);
        }
        public void SetDefaultState()
        {
            _backgroundHandler.SetSprite(_backgroundDefaultSprite);
            transform.position = _currentPosition;
        }
       
    }
}
