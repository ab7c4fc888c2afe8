/*
 * A route panel button built from a background sprite and a symbol sprite on a child object.
 * Initialize reads its type, symbol, sorting order and position from a dictionary. The CommandType
 * chooses the first, inside or last background together with its "-select" variant. Select swaps
 * between those two backgrounds. Clicking sends "route-panel-button" with the current symbol name.
 * Slots that started as a question mark can be switched back to it by Reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Common.UserInput;
using Common.Messages;

namespace ColoredCrossroads
{
    public class RoutePanelCommand : MonoSpriteHandler, IUserInputConsumer
    {
        private MonoSpriteHandler _symbolSpriteHandler;
        private CommandType _type;
        private string _symbolName;
        private Sprite _background;
        private Sprite _backgroundSelect;
        private bool _selected;
        public bool _questionmark;
        public string _panelPath;

        public override void Awake()
        {
            base.Awake();

            SetName("RoutePanelCommand");
            SortingLayer = "Panel";

            // The symbol child is created in Awake, so it exists before Initialize or ChangeSymbol
            // set its sprite.
            _symbolSpriteHandler = new GameObject().AddComponent<MonoSpriteHandler>();
            _symbolSpriteHandler.SetName("symbol");
            _symbolSpriteHandler.SetParent(transform);
            _symbolSpriteHandler.SortingLayer = "Panel";

        }

        // Property
        public string SymbolName
        {
            get
            {
                return _symbolName;
            }
        }

        /// <summary>
        /// _panelPath must be assigned before this call, because every sprite path, including the
        /// symbol's, is built from it.
        /// </summary>
        public void Initialize(IDictionary initDict)
        {
            _type = initDict.GetOrThrow<CommandType>("Type");

            string backgroundPath = null;
            string backgroundSelectPath = null;

            switch (_type)
            {
                case CommandType.FIRST:
                    backgroundPath = _panelPath + "/first";
                    backgroundSelectPath = _panelPath + "/first-select";
                    break;

                case CommandType.INSIDE:
                    backgroundPath = _panelPath + "/inside";
                    backgroundSelectPath = _panelPath + "/inside-select";
                    break;

                case CommandType.LAST:
                    backgroundPath = _panelPath + "/last";
                    backgroundSelectPath = _panelPath + "/last-select";
                    break;
            }

            _background = Resources.Load<Sprite>(backgroundPath);
            _backgroundSelect = Resources.Load<Sprite>(backgroundSelectPath);
            SetSprite(_background);

            CheckAndAddComponent<BoxCollider2D>();

            _symbolName = initDict.GetOrThrow<string>("Symbol");

            // A null symbol marks a blank slot. It is shown as "questionmark", and _questionmark
            // records this so Reset can restore it later.
            if (_symbolName == null)
            {
                _symbolName = "questionmark";
            }
            // Set only here, so the flag describes how the slot started. A slot that starts as a
            // question mark and later gets ChangeSymbol("x") still counts as one.
            _questionmark = _symbolName == "questionmark";

            string srcSymbol = _panelPath + "/Symbols/" + _symbolName;

            _symbolSpriteHandler.SetSprite(Resources.Load<Sprite>(srcSymbol));

            int panelSortingOrder = initDict.GetOrThrow<int>("PanelSortingOrder");

            SortingOrder = panelSortingOrder;
            // The button and its symbol share one sorting order; the z nudge below keeps the
            // symbol separate from the background.
            _symbolSpriteHandler.SortingOrder = panelSortingOrder;

            float positionX = initDict.GetOrThrow<float>("X");
            float positionY = initDict.GetOrThrow<float>("Y");
            float positionZ = initDict.GetOrThrow<float>("Z");

            transform.position = new Vector3(positionX, positionY, positionZ);

            Vector3 symbolPos = _symbolSpriteHandler.transform.position;
            // Gives the symbol a z 0.001 lower than before, after the button has moved, so the two
            // no longer share the same depth.
            _symbolSpriteHandler.transform.position = symbolPos + new Vector3(0, 0, -0.001f);
        }

        // moveIn
        public void MoveIn(float length)
        {
            // Shifts only x by length; a negative length moves the button left.
            transform.position = transform.position + new Vector3(length, 0, 0);
        }

        // Change Symbol
        public void ChangeSymbol(string symbol)
        {
            // Changes only the sprite and the name that clicks report; the question-mark flag
            // stays as it was.
            _symbolName = symbol;

            string srcSymbol = _panelPath + "/Symbols/" + _symbolName;

            _symbolSpriteHandler.SetSprite(Resources.Load<Sprite>(srcSymbol));
        }

        // Reset
        public void Reset()
        {
            // reset only, if this is a questionmark
            if (_questionmark)
            {
                // Buttons that started with a fixed symbol keep their current symbol.
                ChangeSymbol("questionmark");
            }
        }

        public bool Select
        {
            set
            {
                _selected = value;

                // The sprite follows the flag, so both backgrounds must have been loaded by
                // Initialize first.
                SetSprite(value ? _backgroundSelect : _background);
            }

            get
            {
                return _selected;
            }
        }

        // Property
        public bool Questionmark
        {
            get
            {
                return _questionmark;
            }
        }

        // USER INPUT

        // Click
        // Called, when a Collider of this GameObject gets clicked
        public void OnClickDown()
        {
            // Sends the current symbol, which may be "questionmark" or one set later by
            // ChangeSymbol.
            MessagesManager.instance.SendMessageCommand("route-panel-button", SymbolName);
        }

        public void OnClickUp()
        {
        }

        // this class doesn't "relay" clicks
        public bool RelayClick
        {
            get
            {
                // Always false; the setter is empty, so this button never relays clicks.
                return false;
            }
            set
            {
            }
        }
    }
}
