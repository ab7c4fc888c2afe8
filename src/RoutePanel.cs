using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Common;
using Common.Messages;
using Common.UserInput;

namespace ColoredCrossroads
{
    /// <summary>
    /// Panel containing the route that the player has to execute
    /// 
    /// The route is a list of strings (row vector). Player has a maximum of
    /// 11 steps to get to destination (not all steps are fixed; there can be
    /// question marks for which the player decides what comes next). He has to 
    /// go through all points of the route and then arrive at the destination, 
    /// otherwise he loses. If he arrives at the destination before going 
    /// through all steps of the route, then he loses too
    /// </summary>
    public class RoutePanel : MonoSpriteHandler, IMessageReciever
    {
        private string _panelPath;

        // Command to destination
        private RoutePanelCommand _destinationCommand;

        private const int _maxCountCommands = 11;

        private RoutePanelCommand _actualCommand;

        private bool _ejected;

        private int _ejectingCounter;

        private RoutePanelCogWheel _cogWheel;

        /// <summary>
        /// Ropes shown while the panel is ejected
        /// </summary>
        private MonoSpriteHandler _leftRope;
        private MonoSpriteHandler _rightRope;

        public List<RoutePanelCommand> _commandsList = new List<RoutePanelCommand>();

        public override void Awake()
        {
            base.Awake();
            SetName("RoutePanel");
            transform.position = new Vector3(0, 5.242188f, 0);
            SortingLayer = "Panel";
        }

        public void Start()
        {
            MessagesManager.instance.RegisterMessageReciever("cog-wheel-click", this);
        }

        public void Reset()
        {
            // Throws when the list is empty.
            _actualCommand = _commandsList[0];
            
            PlayRules rule = GlobalData.instance.GetItem<PlayRules>("map-rule");
            if (rule == PlayRules.E)
            {
                if (_destinationCommand == null)
                {
                    // Under rule E the last step becomes the fixed destination and only the first
                    // step is kept.
                    AddDestinationCommand(_commandsList[_commandsList.Count - 1].SymbolName);
                }
                while (_commandsList.Count > 1)
                {
                    RoutePanelCommand  obj = _commandsList[_commandsList.Count - 1];
                    GameObject.Destroy(obj.gameObject);
                    _commandsList.Remove(obj);
                }
            }
            else if (rule == PlayRules.C || rule == PlayRules.D)
            {
                foreach(RoutePanelCommand obj in _commandsList)
                {
                    obj.Reset();
                }
            }
        }

        /// <summary>
        /// Initialize Route panel
        /// </summary>
        /// <param name="panelSortingOrder">
        /// The sorting of panel, all others objects (buttons and command)
        /// should be more up
        /// </param>
        public void Initialize(string worldName, int panelSortingOrder)
        {
            SortingOrder = panelSortingOrder;

            _panelPath =  "Textures/ColoredCrossroads/" + worldName + "/Panel/Route";

            _ejected = false;

            //
            // Cog wheel
            //
            _cogWheel = new GameObject().AddComponent<RoutePanelCogWheel>();
            _cogWheel.Initialize(worldName, 0);
            _cogWheel.SetParent(transform.parent);

            Sprite panelSprite = Resources.Load<Sprite>(_panelPath + "/background");
            if (panelSprite == null)
            {
                throw new Exception("The sprite from src: (" + _panelPath + "/background) didn't load!");
            }
            SetSprite(panelSprite);
        }

        /// <summary>
        /// The PullIntoOneStep() is a sub method of PullInto.
        /// </summary>
        void _PullIntoOneStep()
        {
            // 1. Step: Commands move
            for (int i = 0; i < _commandsList.Count; ++i)
            {

                // Each command moves by an amount in proportion to its index, so later commands
                // slide further; there are 20 steps at 0.025 s each, after which all commands are
                // destroyed.
                _commandsList[i].MoveIn(-1 * i * 0.07f);
            }
            ++_pullIntoCounter;
            if (_pullIntoCounter > 19)
            {
                _pullIntoCounter = 0;
                CancelInvoke("_PullIntoOneStep");
                RemoveAllCommands();
            }
        }

        /// <summary>
        /// Play the music for pulling into the routepanel,
        /// delay is just the time of pulling in the flipboard
        /// </summary>
        public void PullInto()
        {
            var clip = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Panel/pull-into");
            SoundManager.instance.playSingleSound(clip, 1.0f);
            InvokeRepeating("_PullIntoOneStep", 0, DELAY);
        }

        private int _pullIntoCounter;

        // In seconds
        private const float DELAY = 0.025f;

        public float PullIntoDelay
        {
            // Roughly 20 steps times 0.025 s plus a margin; callers wait this long for the pull-in
            // to finish.
            get { return 0.485f; }
        }

        /// <summary>
        /// The method calculat the transform of 
        /// the x coordinate.
        /// </summary>
        /// <returns>
        /// The x coordinate for the next command button
        /// </returns>
        double GetXCoordForCommand(int index = 0)
        {
            // 0 means "next free slot" (Count+1), and -1 means the fixed destination slot 11. For
            // example, slot 1 is at -7.055 and slot 11 at 6.995.
            index = index == 0 ? _commandsList.Count + 1 : index;
            index = index == -1 ? _maxCountCommands : index;
            return -8.46 + 1.405 * index;
        }

        /// <summary>
        /// Full panel or not
        /// If the player has a fixed destination, then _commandList can contain one command less
        /// </summary>
        public bool IsFull {
            get {
                if (_destinationCommand != null) {
                    // The destination slot is kept free, so one fewer command fills the panel.
                    return _commandsList.Count == _maxCountCommands - 1;
                } else {
                    return _commandsList.Count == _maxCountCommands;
                }
            }
        }
        /// <summary>
        /// Get position of Questionmark
        /// </summary>
        public Vector3 GetPositionofQuestionmark(){
            foreach(RoutePanelCommand c in _commandsList){
                if(c.Questionmark){
                    return c.transform.position;
                }
            }
            // Vector3.zero means that no question mark was found.
            return Vector3.zero;
        }

        /// <summary>
        /// Get position of next command
        /// </summary>
        public Vector3 GetPositionofNextCommand()
        {
            // Throws on an empty list; the y and z values come from the last command.
            Component c = _commandsList[_commandsList.Count-1];
            float x = (float) GetXCoordForCommand(_commandsList.Count + 1);
            float y = c.transform.position.y;
            float z = c.transform.position.z;
            return new Vector3(x, y, z);
        }

        public void SelectLastVisitedCommand()
        {
            RoutePanelCommand lastCommand = null;
            foreach (RoutePanelCommand c in _commandsList)
            {
                if (lastCommand != null)
                {
                    // Selects the command just before the actual one, so the last visited step is
                    // highlighted.
                    lastCommand.Select = c == _actualCommand;
                }
                lastCommand = c;
            }
        }

        /// <summary>
        /// Public method to get the actual command. Will be a route panel command
        /// </summary>
        public string ActualCommandName 
        {
            get 
            {
                return _actualCommand.SymbolName;
            }
        }

        /// <summary>
        /// Public method to get the next command after the actual command
        /// In the case the actual command is the last command, then the
        /// method will return a null string instead
        /// </summary>
        /// <returns>
        /// The next command name, if the acutal command is not last, otherwise null
        /// </returns>
        public string GetAndSetNextCommandName 
        {
            get
            {
                // Moves _actualCommand forward as a side effect; a getter that returns null leaves
                // it at the last step.
                int index = _commandsList.IndexOf(_actualCommand) + 1;
                if (_commandsList.Count > index)
                {
                    _actualCommand = _commandsList[index];
                    return _actualCommand.SymbolName;
                }
                return null;
            }
        }

        /// <summary>
        /// Story for questionmark
        /// Questionmark is a command with a fixed position in the route 
        /// so the movement can calculate
        /// </summary>
        /// <param name="symbol">The symbol string</param>
        public void ChangeQuestionmarkCommand(string symbol)
        {
            int index = 0;
            // Throws an out-of-range exception when no question mark is in the list.
            while (_commandsList[index]._questionmark ==  false)
            {
                ++index;
            }
            _commandsList[index].ChangeSymbol(symbol);
        }

        /// <summary>
        /// Add command to the panel
        /// </summary>
        /// <param name="symbolName">
        /// </param>
        public void AddCommand(string symbolName)
        {
            ////// Error checking //////
            // Exception
            if (_commandsList.Count >= _maxCountCommands)
            {
                throw new Exception("The Route panel is full, any new command is avoid to add!");
            }

            var command = new GameObject().AddComponent<RoutePanelCommand>();
            command.SetParent(transform);
            command._panelPath = _panelPath;

            IDictionary  param = new Dictionary<string, object>();
            // The type is chosen from the slot: slot 1 is FIRST, slot 11 is LAST.
            if (_commandsList.Count == 0) // First symbol, also question mark first symbol
            {
                param["Type"] = CommandType.FIRST;
            }
            else if (_commandsList.Count == _maxCountCommands - 1) // Last symbol, also question mark last symbol
            {
                param["Type"] = CommandType.LAST;
            }
            else // Other symbols
            {
                param["Type"] = CommandType.INSIDE;
            }

            param["Symbol"] = symbolName;
            param["X"] = GetXCoordForCommand();
            param["Y"] = transform.position.y + 0.05d;

            // The z value is one of 10 for sorting purposes
            // because one command has to stay up, others to have lower sorting, away from them
            // Z coordinates have to change beginning on 10 for the first, then lower until the 10.
            param["Z"] = -1d * (_commandsList.Count + 1) / 10d;
            param["PanelSortingOrder"] = GetSpriteRenderer().sortingOrder;
            command.Initialize(param);

            _commandsList.Add(command);

            if (_commandsList.Count == 1)
            {
                _actualCommand = command;
            }

            // Possible destinations
            if (_destinationCommand != null && symbolName == _destinationCommand.SymbolName)
            {
                GameObject.Destroy(_destinationCommand.gameObject);
                _destinationCommand = null;
            }
        }

        /// <summary>
        /// Add destination command to the panel
        /// </summary>
        /// <param name="symbolName">
        /// </param>
        public void AddDestinationCommand(string symbolName)
        {
            _destinationCommand = new GameObject().AddComponent<RoutePanelCommand>();
            _destinationCommand.SetParent(transform);
            _destinationCommand._panelPath = _panelPath;

            IDictionary  param = new Dictionary<string, object>();
            param["Type"] = CommandType.LAST;
            param["Symbol"] = symbolName;
            param["X"] = GetXCoordForCommand(-1);
            param["Y"] = transform.position.y + 0.04d;
            // -1.2 is closer to the camera than any regular command, whose z is at most -1.1.
            param["Z"] = -1.2d;
            param["PanelSortingOrder"] = GetSpriteRenderer().sortingOrder;
            _destinationCommand.Initialize(param);

        }

        /// <summary>
        /// Add list of commands to the panel
        /// </summary>
        public void AddCommands(List<string> listOfSymbols)
        {
            foreach (string symbol in listOfSymbols)
            {
                AddCommand(symbol);
            }

        }// AddCommands

        /// <summary>
        /// Remove the last command from the command list
        /// </summary>
        public void RemoveLastCommand()
        {
            PlayRules rule = GlobalData.instance.GetItem<PlayRules>("map-rule");
            if ( (rule == PlayRules.B || rule == PlayRules.E) && _destinationCommand == null)
            {
                // Under rules B and E, removing the last step turns that symbol into the fixed
                // destination, but only when none exists yet.
                AddDestinationCommand(_commandsList[_commandsList.Count - 1].SymbolName);
            }
            int i = _commandsList.Count - 1;
            GameObject.Destroy(_commandsList[i].gameObject);
            _commandsList.RemoveAt(i);
        }

        /// <summary>
        /// Remove all commands from _commandList
        /// </summary>
        public void RemoveAllCommands()
        {
            while (_commandsList.Count > 0)
            {
                GameObject.Destroy(_commandsList.Pop().gameObject);
            }

            _commandsList.Clear();
        }

        /// <summary>
        /// Set up destination command, if it has a destination.
        /// This method is called if the user has pushed the routepanel in
        /// and before start to execute the route.
        /// </summary>
        public void SetUpBeforeExecuting()
        {
            if (_destinationCommand != null)
            {
                // The destination is added as a normal command, which then destroys the marker
                // inside AddCommand.
                AddCommand(_destinationCommand.SymbolName);
            }
        }

        #region Indexer
        /// <summary>
        /// Select and unselect command each 4 timeticks
        /// </summary>
        /// <param name="indexCommand">Index of the current command</param>
        /// <param name="timeTick">timeTick</param>
        public void UpdateSelect( int indexCommand, int timeTick )
        {
            // Toggling every 4th tick makes the current command blink.
            if ( timeTick % 4 == 0 )
            {
                _commandsList[indexCommand].Select = !_commandsList[indexCommand].Select;
            }
        }

        public void UnselectAllCommands()
        {
            foreach (RoutePanelCommand command in _commandsList)
            {
                command.Select = false;
            }
        }
        /// <summary>
        /// Indexer to get command from command list
        /// </summary>
        /// <param name="indexCommand">Index of the command</param>
        public RoutePanelCommand this[int indexCommand]
        {
            get
            {
                // -1 addresses the last command.
                int _index = indexCommand == -1 ? _commandsList.Count - 1 : indexCommand;
                return _commandsList[_index];
            }
        }

        public string DestinationCommandName
        {
            get
            {
                return _destinationCommand != null ? _destinationCommand.SymbolName : null;
            }
        }

        /// <summary>
        /// Public method to get full count of commands
        /// </summary>
        public int Count
        {
            get
            {
                return _commandsList.Count;
            }
        }

        #endregion

        #region CogWheelActions
        /// <summary>
        /// Move down the route panel if the cog wheel was pushed
        /// </summary>
        void _StepMoveDown()
        {
            ++_ejectingCounter;
            Vector3 _v = transform.position;
            _v.y -= 0.245f;
            transform.position = _v;
            // There are 11 steps of 0.245, so the panel moves 2.695 each way; Up and Down undo
            // each other exactly. The wheel is unlocked only once the move has finished.
            if (_ejectingCounter > 10)
            {
                CancelInvoke("_StepMoveDown");
                _cogWheel.Interactable = true;
            }
        }

        void _StepMoveUp()
        {
            ++_ejectingCounter;
            Vector3 _v = transform.position;
            _v.y += 0.245f;
            transform.position = _v;
            if ( _ejectingCounter > 10)
            {
                CancelInvoke("_StepMoveUp");
                // The ropes are removed only after the panel is fully raised.
                if (_leftRope != null)
                {
                    GameObject.Destroy(_leftRope.gameObject);
                    _leftRope = null;
                }
                if (_rightRope != null)
                {
                    GameObject.Destroy(_rightRope.gameObject);
                    _rightRope = null;
                }
                _cogWheel.Interactable = true;
            }
        }

        public void OnCogWheelClick()
        {
            if (_ejected)
            {
                _ejectingCounter = 0;
                InvokeRepeating("_StepMoveUp", 0, 0.05f);
            }
            else 
            {
                var sprite = Resources.Load<Sprite>(_panelPath + "/rope");
                _leftRope = new GameObject().AddComponent<MonoSpriteHandler>();
                _leftRope.SetSprite(sprite);
                _leftRope.SetParent(transform);
                _leftRope.SortingLayer = SortingLayer;
                _leftRope.SortingOrder = SortingOrder;
                _leftRope.transform.position = new Vector3(-4, 7.36f, 0);
                _rightRope = new GameObject().AddComponent<MonoSpriteHandler>();
                _rightRope.SetSprite(sprite);
                _rightRope.SetParent(transform);
                _rightRope.SortingLayer = SortingLayer;
                _rightRope.SortingOrder = SortingOrder;
                _rightRope.transform.position = new Vector3(4, 7.36f, 0);
                _ejectingCounter = 0;
                InvokeRepeating("_StepMoveDown", 0, 0.05f);
            }
            // The state flips when the move starts, not when it ends; repeated clicks are blocked
            // because the wheel stays non-interactable until the move has finished.
            _ejected = !_ejected;
        }
        #endregion
        public void OnMessage(string messageName, string messageCommand, MonoHandler monoHandler)
        {
            if (messageName == "cog-wheel-click")
            {
                OnCogWheelClick();
            }
        }


    }
}
