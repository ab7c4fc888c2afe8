/*
 * Runs one playing field of a route-planning game. Awake creates any missing global singletons and
 * the child panels. Start subscribes to named messages and calls Initialize, which loads a
 * per-world, per-level JSON config, builds the scenery and sets up the rule variant chosen in
 * GlobalData (A to F in the switches). Player input arrives through OnMessage and is routed to
 * click and drag handlers, which set _gotoNodeName and _gameState. Update then advances Thomas one
 * walk step per timer tick until WalkToNode reports a finish, and _historySteps records visited
 * nodes so reverse walks can step back. Rule-specific NextRoundWith methods, scheduled by name
 * with Invoke, prepare each following round.
 */
using Common.Messages;
using Common.UserInput;
using MiniJSON;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using Common;
using System;

namespace ColoredCrossroads{
    /// <summary>
    /// Implements IMessageReciever so that MessagesManager calls OnMessage for every name
    /// registered in Start. Many methods here are scheduled with Invoke or MonoBehaviour.Invoke
    /// using their name as a string, so renaming any of them (NextRoundWithARules,
    /// SetThomasSitDown, FollowTheRouteToNextCommand, _StartOwlTalking, _LoadLevel and so on)
    /// silently stops the delayed call.
    /// </summary>
    public class CCFieldHandler : MonoHandler, IMessageReciever
    {
        /// <summary>
        /// Written to _timer.TicksPerSecond whenever Thomas should walk at normal pace: after a
        /// finish, after a reverse walk ends with the speed stick off, and when the speed stick
        /// reports anything other than "ON".
        /// </summary>
        private const int SlowTickPerSeconds = 6;
        /// <summary>
        /// Used when the speed stick is ON, and also for every reverse walk (route-panel undo in
        /// rules A/B and the crying walk-back in C to F), whatever the stick's state is.
        /// </summary>
        private const int FastTickPerSeconds = 24;

        /// <summary>
        /// Holds the playground TextAsset that Initialize loads; its text is parsed once with
        /// MiniJSON and is not read again afterwards.
        /// </summary>
        TextAsset configuration;

        /// <summary>
        /// Answers graph questions about the level: all routes between two nodes, which node a
        /// symbol leads to from a given node, and whether a node is a destination.
        /// </summary>
        CCLogicEngine _logicEngine;
        /// <summary>
        /// Maps node names to scene-side data: coulisse prefixes, positions, walk settings per
        /// tick, mole hills, owl ports and dummy coulisses placed on destination nodes.
        /// </summary>
        CCRepreEngine _repreEngine;
        /// <summary>
        /// Created for the current rule in Awake. Rule-specific branches cast it to
        /// GameRuleEngineB, C, D, E or F, so each cast must match _actPlayRule or it throws
        /// InvalidCastException.
        /// </summary>
        GameRulesEngine _gameRuleEngine;

        /// <summary>
        /// Drives walk speed. Update only takes a walk step when _timer.Tick reports true for the
        /// elapsed frame time.
        /// </summary>
        Timer _timer;

        OwlFlyManager _owlFlyManager;
        RoutePanel _routePanel;
        /// <summary>
        /// Created only inside Initialize's switch for rules A to E, so it stays null in rule F.
        /// </summary>
        CommandPanel _commandPanel;
        StuffPanel _stuffPanel;
        CoulissesPanel _coulissesPanel;
        /// <summary>
        /// Created when the owl starts flying in TryOwlToFly and destroyed when the
        /// "owl-landing-at-home" message arrives.
        /// </summary>
        GameObject _owlTransparentRect;
        /// <summary>
        /// Exists only in rule F. ResetAllDummyDestCoulissesFRules and
        /// OnDummyDestinationCoulisseDragEnd use it and rely on that.
        /// </summary>
        DestinationCoulissePanel _destinationsPanel;
        ThomasHandler _thomas;

        TabCaravanHandler _tabCaravan;
        CaravanSpriteHandler _caravan;
        ThomasSpeedStick _speedStick;
        /// <summary>
        /// Back arrow created as a child of the transparent rectangle in ClickOnCaravanTab.
        /// CaravanBackToMenu destroys it and clears the field.
        /// </summary>
        GameObject _arrowBack;
        /// <summary>
        /// Created lazily on the first caravan opening. It is destroyed again when the caravan
        /// hides without changed settings, so the next opening creates a fresh one.
        /// </summary>
        ViewLevelHandler _viewLevelHandler;

        /// <summary>
        /// Gates input. Command and route panel clicks are refused unless the state is OnIdle.
        /// OtherProcess blocks clicks while animations or speeches run. WalkingReverse stops
        /// forward-walk bookkeeping, such as adding history entries and the mole and owl checks.
        /// </summary>
        GameState _gameState;
        PlayRules _actPlayRule;
        /// <summary>
        /// Read once from GlobalData in Awake. It builds the config path and the background music
        /// path, and is passed to the panels as a string or enum.
        /// </summary>
        WorldType _actualWorld;

        /// <summary>
        /// When non-null, Update keeps stepping Thomas toward this node. Setting it to null is how
        /// every handler stops a walk.
        /// </summary>
        string _gotoNodeName;
        /// <summary>
        /// Step counter passed to WalkToNode. Update increments it after each step, and TryOwlToFly
        /// only runs on the step where it equals 0. Walk starts set it to 0, except
        /// FollowTheRouteToNextCommand, which sets -1: the first step then receives -1 and the owl
        /// check falls on the second step. After a mole-hill stop it is set from the representation
        /// engine.
        /// </summary>
        int _timeTick;

        /// <summary>
        /// Names of the nodes visited in the current round, with the round's start node first. The
        /// last entry is the node Thomas stands on. Rules A/B undo by walking to the second-to-last
        /// entry, and rules C to F walk back by popping entries one by one.
        /// </summary>
        List<string> _historySteps;
        int _indexOfRound;

        /// <summary>
        /// While true, Update takes no walk steps even when a target is set. PauseGame and
        /// UnpauseGame set it around the caravan overlay.
        /// </summary>
        bool _pausedGame;

        /// <summary>
        /// Loaded in Awake. It plays on accepted command clicks in rules C, D and E.
        /// </summary>
        AudioClip _clickSound;
        /// <summary>
        /// Played whenever a click is refused: wrong state, frozen dovecote, no path, or a symbol
        /// the current rule does not allow.
        /// </summary>
        AudioClip _clickBadSound;

        /// <summary>
        /// Not loaded in Awake. OnDummyCoulisseDragEnd loads it on first use and keeps it
        /// afterwards.
        /// </summary>
        AudioClip _createCoulisseSound;
        AudioClip _addCoulisseAtNodeSound;
        AudioClip _pushOutCoulisseSound;

        //----------------------------------------------------

        public PlayRules ActualPlayRule 
        { 
            // Only Awake assigns _actPlayRule. A rule chosen on the caravan poster is written to
            // GlobalData and takes effect after CaravanToHide reloads the "Main" scene.
            get { return _actPlayRule; } 
        }
        
        /// <summary>
        /// Creates each missing singleton on its own GameObject before anything reads it, then
        /// loads state from GlobalData, builds the engines and child panels, and freezes mouse
        /// input. Start cannot do this work because other components may read this handler's panels
        /// only after every Awake has run.
        /// </summary>
        public void Awake()
        {
            if (GlobalData.instance == null)
            {
                var go = new GameObject();
                go.AddComponent<GlobalData>();
                go.name = "Global Data";
                
                GlobalData.instance.SetItem<WorldType>("world", WorldType.Zoo);
                GlobalData.instance.SetItem<int>("map-level", 3);
                GlobalData.instance.SetItem<PlayRules>("map-rule", PlayRules.F);
                // The caravan dictionary is later handed to _caravan.Initialize. The
                // "caravan-poster-change-rule" handler replaces it with a new dictionary of the
                // same shape.
                GlobalData.instance.SetItem<IDictionary>("caravan", new Dictionary<string, object> { { "map-rule", PlayRules.F } });
            } 
            if (SoundManager.instance == null)
            {
                var go = new GameObject();
                go.AddComponent<SoundManager>();
                go.name = "Sound manager";
            }
            if (MessagesManager.instance == null)
            {
                var go = new GameObject();
                go.AddComponent<MessagesManager>();
                go.name = "Messages Manager";
            }
            if (UserInputManager.instance == null)
            {
                var go = new GameObject();
                go.AddComponent<UserInputManager>();
                go.name = "UserInputManager";
            }

            // Must come after the singleton checks above, because GlobalData may have been created
            // only a few lines earlier.
            _actualWorld = GlobalData.instance.GetItem<WorldType>("world");
            _gameState = GameState.OnIdle;
            _gotoNodeName = null;
            _actPlayRule = GlobalData.instance.GetItem<PlayRules>("map-rule");
            _timeTick = 0;
            // _indexOfRound starts at 1.
            _indexOfRound = 1;

            // The rule-F placement sounds are loaded here for every rule. Only the rule-F coulisse
            // handlers below play them.
            _clickSound = Resources.Load<AudioClip>("Sounds/click");
            _clickBadSound = Resources.Load<AudioClip>("Sounds/click-bad");
            _addCoulisseAtNodeSound = Resources.Load<AudioClip>("Sounds/RuleF/add-coulisse-at-node");
            _pushOutCoulisseSound = Resources.Load<AudioClip>("Sounds/RuleF/push-out");

            _logicEngine = new CCLogicEngine();
            _repreEngine = new CCRepreEngine();

            // The factory picks the engine subclass from the rule. Later code relies on the casts
            // to GameRuleEngineB through F matching that choice.
            _gameRuleEngine = GameRulesEngine.CreateAndGet(_actPlayRule);

            // Each panel gets a fresh GameObject with the component added, then is parented under
            // this field so that GetComponentInChildren lookups below can find their parts.
            _routePanel = new GameObject().AddComponent<RoutePanel>();
            _routePanel.SetParent(transform);

            _stuffPanel = new GameObject().AddComponent<StuffPanel>();
            _stuffPanel.SetParent(transform);

            _coulissesPanel = new GameObject().AddComponent<CoulissesPanel>();
            _coulissesPanel.SetParent(transform);

            _owlFlyManager = new OwlFlyManager();

            _tabCaravan = new GameObject().AddComponent<TabCaravanHandler>();
            _tabCaravan.SetParent(transform);
            // The caravan is not created here but found among existing children, so the scene must
            // already contain a CaravanSpriteHandler under this object or Initialize fails on
            // _caravan.
            _caravan = GetComponentInChildren<CaravanSpriteHandler>();

            _timer = new Timer();
        

            // Thomas - vytvorim prefab Thomasa a nastavim ho ako syna jeho otca
            GameObject thomasPrefab = Resources.Load<GameObject>("Textures/ColoredCrossroads/Thomas");
            // The prefab root must carry ThomasHandler, because GetComponent is called on the
            // instantiated root and not on its children.
            _thomas = UnityEngine.Object.Instantiate(thomasPrefab).GetComponent<ThomasHandler>();
            _thomas.SetParent(transform);
            
            _speedStick = new GameObject().AddComponent<ThomasSpeedStick>();
            _speedStick.SetParent(transform);

            _historySteps = new List<string>();
            // Input stays frozen after Awake. Only an "unfreeze-mouse-events" message or the
            // delayed UnFreezeMouseEvents in CaravanToHide releases it.
            FreezeMouseEvents();
        }

        /// <summary>
        /// Registers every message name handled in OnMessage (25 names, each with a matching case
        /// there), then calls Initialize. Registration runs in Start, after all Awake calls, so
        /// MessagesManager.instance exists even when this Awake created it. Adding a new message
        /// needs both a registration here and a case in OnMessage.
        /// </summary>
        public void Start()
        {
            MessagesManager.instance.RegisterMessageReciever("command-panel-button", this);
            MessagesManager.instance.RegisterMessageReciever("route-panel-button", this);
            MessagesManager.instance.RegisterMessageReciever("on-thomas-click", this);
            MessagesManager.instance.RegisterMessageReciever("speed-stick-click", this);
            MessagesManager.instance.RegisterMessageReciever("unfreeze-mouse-events", this);

            MessagesManager.instance.RegisterMessageReciever("dovecote-drag-end", this);
            MessagesManager.instance.RegisterMessageReciever("pigeons-stop-flying", this);

            MessagesManager.instance.RegisterMessageReciever("mole-drag-end", this);
            MessagesManager.instance.RegisterMessageReciever("mole-spade-drag-end", this);
            MessagesManager.instance.RegisterMessageReciever("mole-homehill-drag-end", this);

            MessagesManager.instance.RegisterMessageReciever("owl-drag-end", this);
            MessagesManager.instance.RegisterMessageReciever("owl-transparent-rect-click", this);
            MessagesManager.instance.RegisterMessageReciever("owl-landed-on-port", this);
            MessagesManager.instance.RegisterMessageReciever("owl-landing-at-home", this);

            MessagesManager.instance.RegisterMessageReciever("tab-caravan-clicked", this);
            MessagesManager.instance.RegisterMessageReciever("caravan-to-hide", this);

            MessagesManager.instance.RegisterMessageReciever("caravan-poster-change-rule", this);
            MessagesManager.instance.RegisterMessageReciever("create-menu", this);
            MessagesManager.instance.RegisterMessageReciever("caravan-back-to-menu", this);
            MessagesManager.instance.RegisterMessageReciever("caravan-parrot-next-map", this);

            MessagesManager.instance.RegisterMessageReciever("magnifier-click", this);
            MessagesManager.instance.RegisterMessageReciever("lock-click", this);

            MessagesManager.instance.RegisterMessageReciever("dummy-coulisse-drag-end", this);
            MessagesManager.instance.RegisterMessageReciever("general-coulisse-drag-end", this);
            MessagesManager.instance.RegisterMessageReciever("dummy-destination-coulisse-drag-end", this);

            // Initialize runs after registration, so messages sent during setup, such as by panels
            // initializing, already reach OnMessage.
            Initialize();
        }

        /// <summary>
        /// Builds one scenery object from a config entry. It instantiates the prefab named in
        /// "prefab-reference", applies optional "local-position", "scale" and "name", parents it
        /// under the holder, adds a handler component chosen by "cls" and hands the same dictionary
        /// to that handler's Initialize. Entries without "prefab-reference" only log an error and
        /// create nothing.
        /// </summary>
        private void ProcessCreateCoulisse(IDictionary configDict, GameObject parent)
        {   
            var prefabRef = configDict.GetOrNull<string>("prefab-reference");

            if (prefabRef != null) {
                var newCoulisse = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabRef));
                
                // "local-position" is optional, but when present both "x" and "y" are required,
                // because GetOrThrow throws on either missing key. The z coordinate is always 0.
                var localPos = configDict.GetOrNull<IDictionary>("local-position");
                if (localPos != null) {
                    var x = localPos.GetOrThrow<float>("x");
                    var y = localPos.GetOrThrow<float>("y");
                    newCoulisse.transform.localPosition = new Vector3(x, y);
                }

                // The scale is one number applied to every axis, multiplied by the sign vector of
                // this field's own localScale.
                var scale = configDict.GetOrNull<float?>("scale");
                if (scale != null) {
                    newCoulisse.transform.localScale = VectorExtension.GetSignVector(transform.localScale) * (float)scale;
                }

                var name = configDict.GetOrNull<string>("name");
                if (name != null) {
                    newCoulisse.transform.name = name;
                }
               
                // Position and scale are set before parenting. Assigning Transform.parent keeps
                // the world transform, so the config values end up as world-space position and
                // scale rather than values relative to the holder.
                newCoulisse.transform.parent = parent.transform;
                
                // Without "cls" the object gets no handler and its Initialize is never called. An
                // unknown "cls" adds nothing, yet the Initialize call below still runs on whatever
                // MonoHandler the prefab already carries.
                var className = configDict.GetOrNull<string>("cls");

                if (className != null) {
                    switch (className)
                    {
                        case "game-object":
                            newCoulisse.AddComponent<MonoHandler>();
                            break;
                        case "destination-coulisse-panel":
                            newCoulisse.AddComponent<DestinationCoulissePanel>();
                            break;
                        case "bridge-game-object":
                            newCoulisse.AddComponent<BridgeObjectHandler>();
                            break;
                        case "destination-coulisse-game-object":
                            newCoulisse.AddComponent<DestinationCoulisseHandler>();
                            break;
                        case "dummy-destination-coulisse-game-object":
                            newCoulisse.AddComponent<DummyDestinationCoulisse>();
                            break;
                        case "dummy-coulisse-game-object":
                            newCoulisse.AddComponent<DummyGeneralCoulisseHandler>();
                            break;
                        case "general-coulisse-game-object":
                            newCoulisse.AddComponent<GeneralCoulisseHandler>();
                            break;
                        case "balloon-game-object":
                            // For balloons no component is added. The prefab must already carry
                            // BalloonObject, which GetBalloonByNodeName later finds by name.
                            newCoulisse.GetComponent<BalloonObject>();
                            break;
                    }

                    // Every added type is reached through GetComponent<MonoHandler>, so each must
                    // derive from MonoHandler. If the prefab already holds another MonoHandler,
                    // GetComponent may return that one instead.
                    newCoulisse.GetComponent<MonoHandler>().Initialize(configDict);
                }
            }
            else {
                Debug.LogError("Didn't find proper class");
            }
        }
        
        /// <summary>
        /// Order matters. The logic engine is initialized before the rule engine, which reads
        /// _logicEngine.Destinations. The representation engine is initialized before Thomas is
        /// placed at the start node. Route commands are added before _routePanel[0] is selected.
        /// History is reset last so that it begins with the round's start node.
        /// </summary>
        public void Initialize(){
            // Timer
            _timer.Initialization();

            // Load configuration - configs -> WorldType.ToString()
            string fileName = "Configs/" + _actualWorld + "/Level/" + GlobalData.instance.GetItem<int>("map-level") + "/playground";

            // For world Zoo and map level 3 this loads Resources "Configs/Zoo/Level/3/playground".
            // A missing asset leaves configuration null and the next line throws.
            configuration = Resources.Load<TextAsset>(fileName);
            
            // MiniJSON yields dictionaries and lists. The root must contain "field",
            // "names-all-destinations-coulisses" and "dummy-coulisses", and "field" must contain
            // "sprite-reference" and "children"; GetOrThrow throws on any of them missing.
            var configDictionary = (IDictionary)Json.Deserialize(configuration.ToString());

            var configField = configDictionary.GetOrThrow<IDictionary>("field");

            var namesAllDestinations = configDictionary.GetOrThrow<IList>("names-all-destinations-coulisses");
            // Set correct image of playground
            var textureRef = configField.GetOrThrow<string>("sprite-reference");
            // Needs a SpriteRenderer on this same GameObject. The background sprite is replaced,
            // not layered.
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(textureRef);
        
            // Create all coulisses from config file
            var coulissesHolder = new GameObject();
            // All config-built scenery goes under this holder. Later lookups such as
            // GetComponentsInChildren<DestinationCoulisseHandler> and the BalloonObject parent
            // used in OnDummyCoulisseDragEnd find objects through it.
            coulissesHolder.name = "CoulissesHolder";
            coulissesHolder.transform.parent = transform;

            foreach (IDictionary configCoulisseDict in configField.GetOrThrow<IList>("children")) {
                ProcessCreateCoulisse(configCoulisseDict, coulissesHolder);
            }

            // Initialize to start
            _logicEngine.Initialize(configDictionary);

            // Only rule F passes the list of all destination coulisse names. The representation
            // engine later picks Picked7Names from it for the destinations panel.
            if (_actPlayRule == PlayRules.F) {
                _repreEngine.Initialize(configDictionary, namesAllDestinations);
            }
            else {
                _repreEngine.Initialize(configDictionary);
            }

            // The rule engine gets the destination nodes from the logic engine. It supplies
            // StartNodeName, and from rule B on DestinationNodeName, for each round.
            _gameRuleEngine.Initialize(_logicEngine.Destinations);
            
            // RoutePanel Init
            _routePanel.Initialize(_actualWorld.ToString(), 2);

            // Stuff panel initialize
            var stuffTypes = new List<StuffType>();
            
            // The owl is offered in every rule. The mole and the pigeons depend on the rule, so
            // rule E gets all three items and rule F only the owl.
            stuffTypes.Add(StuffType.Owl);
           
            // Mole hills are offered in A, B and E.
            if (_actPlayRule == PlayRules.A | _actPlayRule == PlayRules.B | _actPlayRule == PlayRules.E) {
                stuffTypes.Add(StuffType.Mole);
            }

            // The dovecote (pigeons) is offered in C, D and E. ClickOnCommandPanelButton treats a
            // present Dovecote as the signal to send picked symbols by pigeon instead of placing
            // them directly.
            if (_actPlayRule == PlayRules.C | _actPlayRule == PlayRules.D | _actPlayRule == PlayRules.E) {
                stuffTypes.Add(StuffType.Pigeons);
            }

            _stuffPanel.Initialize(_actualWorld.ToString(), 2, stuffTypes);
            
            // The dummy coulisses listed here are templates; dragging one onto the field creates a
            // real GeneralCoulisseHandler in OnDummyCoulisseDragEnd.
            var dummyCoulisses = configDictionary.GetOrThrow<IDictionary>("dummy-coulisses");
            _coulissesPanel.Initialize(_actualWorld.ToString(), 2, dummyCoulisses);
           
            _tabCaravan.Initialize(_actualWorld.ToString());
            // Uses the caravan dictionary from GlobalData, which Awake may have seeded and the
            // poster handler may replace.
            _caravan.Initialize(GlobalData.instance.GetItem<IDictionary>("caravan"));

            _speedStick.Initialize(_actualWorld);

            // Puts Thomas at the start node before the rule switch runs, so the sit-down poses
            // called below start from there.
            _thomas.setStateFromDict(_repreEngine.GetThomasSettingsForNode(_gameRuleEngine.StartNodeName));

            // Set up game
            switch (_actPlayRule)
            {
                // Rules A to E each build a command panel of destination and crossroad symbols. A,
                // B and E put the start node's symbol into the route panel and let the player add
                // steps. C, D and F ask the logic engine for all routes from start to destination,
                // let the rule engine pick one and fill the route panel with that route's symbols.
                // F has no command panel: it swaps the config's destination coulisses for the
                // destinations panel.
                case PlayRules.A:
                    //Game
                    _commandPanel = new GameObject().AddComponent<CommandPanel>();
                    _commandPanel.Initialize(_actualWorld.ToString(), _repreEngine.GetDestinationsCrossroadsDict());
                    _commandPanel.SetParent(transform);

                    _routePanel.AddCommand(_repreEngine.GetPrefixCoulisseName(_gameRuleEngine.StartNodeName));
                    break;
                
                case PlayRules.B:
                    _commandPanel = new GameObject().AddComponent<CommandPanel>();
                    _commandPanel.Initialize(_actualWorld.ToString(), _repreEngine.GetDestinationsCrossroadsDict());
                    _commandPanel.SetParent(transform);
                    
                    _routePanel.AddCommand(_repreEngine.GetPrefixCoulisseName(_gameRuleEngine.StartNodeName));

                    // In rule B the destination symbol is shown twice: as the route panel's
                    // destination command and in Thomas's speech bubble.
                    var name1 = _repreEngine.GetPrefixCoulisseName(((GameRuleEngineB)_gameRuleEngine).DestinationNodeName);
                    _routePanel.AddDestinationCommand(name1);

                    // tu co ideme na bublinu..
                    var instructPref = _repreEngine.GetPrefixCoulisseName(((GameRuleEngineB)_gameRuleEngine).DestinationNodeName);
                    _thomas.CreateBubbleWith(instructPref, _actualWorld.ToString());
                                             
                    break;
                
                case PlayRules.C:
                    _commandPanel = new GameObject().AddComponent<CommandPanel>();
                    _commandPanel.Initialize(_actualWorld.ToString(), _repreEngine.GetDestinationsCrossroadsDict());
                    _commandPanel.SetParent(transform);

                    // C and D share this sequence: pick a route among all routes from start to
                    // destination, mark the question mark, seat Thomas, then show the route as
                    // symbols. The next-round methods repeat it for each later round.
                    var destinationCPruleName = ((GameRuleEngineC)_gameRuleEngine).DestinationNodeName;
                    var allRoutesC = _logicEngine.GetAllRoutesAmong(_gameRuleEngine.StartNodeName, destinationCPruleName);
                    ((GameRuleEngineC)_gameRuleEngine).PickRoute(allRoutesC);

                    _repreEngine.GetAllNodesOnListOfCrossDests(((GameRuleEngineC)_gameRuleEngine).RouteOfNodes);
                    
                    ((GameRuleEngineC)_gameRuleEngine).SetQuestionmark();
                    // SetThomasSitDown also sets the state to OnIdle, which lets the player click
                    // once setup is done.
                    SetThomasSitDown();

                    var NodesToSymbols = _repreEngine.NodesToSymbols(((GameRuleEngineC)_gameRuleEngine).RouteOfNodes);
                    _routePanel.AddCommands(NodesToSymbols);

                    break;
                
                case PlayRules.D:
                    _commandPanel = new GameObject().AddComponent<CommandPanel>();
                    _commandPanel.Initialize(_actualWorld.ToString(), _repreEngine.GetDestinationsCrossroadsDict());
                    _commandPanel.SetParent(transform);

                    var destinationDPruleName = ((GameRuleEngineD)_gameRuleEngine).DestinationNodeName;
                    var allRoutesD = _logicEngine.GetAllRoutesAmong(_gameRuleEngine.StartNodeName, destinationDPruleName);
                    ((GameRuleEngineD)_gameRuleEngine).PickRoute(allRoutesD);

                    _repreEngine.GetAllNodesOnListOfCrossDests(((GameRuleEngineD)_gameRuleEngine).RouteOfNodes);
                    
                    ((GameRuleEngineD)_gameRuleEngine).SetQuestionmark();
                    SetThomasSitDown();

                    var NodesToSymbols_D = _repreEngine.NodesToSymbols(((GameRuleEngineD)_gameRuleEngine).RouteOfNodes);
                    _routePanel.AddCommands(NodesToSymbols_D);
                    break;
                
                // Rule E starts like A with the start symbol, adds the destination command as in
                // B, and seats Thomas with a bubble showing the destination.
                case PlayRules.E:
                    //Game
                    _commandPanel = new GameObject().AddComponent<CommandPanel>();
                    _commandPanel.Initialize(_actualWorld.ToString(), _repreEngine.GetDestinationsCrossroadsDict());
                    _commandPanel.SetParent(transform);

                    _routePanel.AddCommand(_repreEngine.GetPrefixCoulisseName(_gameRuleEngine.StartNodeName));

                    var name = _repreEngine.GetPrefixCoulisseName(((GameRuleEngineE)_gameRuleEngine).DestinationNodeName);
                    _routePanel.AddDestinationCommand(name);
                    SetThomasSitDown();
                    break;
                
                // The destination coulisses created from the config are removed. In rule F the
                // player places dummy destination coulisses on destination nodes instead.
                case PlayRules.F:
                    var destinationCoulisses = GetComponentsInChildren<DestinationCoulisseHandler>();
                    foreach (DestinationCoulisseHandler destCoulisse in destinationCoulisses) { Destroy(destCoulisse.gameObject); }

                    var destinationFRuleName = ((GameRuleEngineF)_gameRuleEngine).DestinationNodeName;
                    var allRoutesF = _logicEngine.GetAllRoutesAmong(_gameRuleEngine.StartNodeName, destinationFRuleName);
                    ((GameRuleEngineF)_gameRuleEngine).PickRoute(allRoutesF);

                    _repreEngine.GetAllNodesOnListOfCrossDests(((GameRuleEngineF)_gameRuleEngine).RouteOfNodes);

                    SetThomasSitDown();

                    // Unlike C and D, this variant also assigns random destinations. Its result
                    // fills the route panel, and Picked7Names then feeds the destinations panel
                    // below.
                    var NodesToSymbols_F = _repreEngine.NodesToSymbolsAndSetRandomDest(((GameRuleEngineF)_gameRuleEngine).RouteOfNodes);
                    _routePanel.AddCommands(NodesToSymbols_F);

                    _destinationsPanel = new GameObject().AddComponent<DestinationCoulissePanel>();
                    _destinationsPanel.SetParent(transform);

                    _destinationsPanel.Initialize(_actualWorld.ToString(), _repreEngine.Picked7Names);
                    break;
            }

            // Marks the first route command as the current one before play begins.
            _routePanel[0].Select = true;

            _historySteps.Clear();
            // History always starts with the round's start node. ClickOnThomas checks Count == 1
            // to recognise that Thomas has not left it.
            _historySteps.Add(_gameRuleEngine.StartNodeName);

            PlayBackgroundMusic();
        }

        /// <summary>
        /// Stops whatever background music is playing, then plays the current world's loop at
        /// volume 0.3; for world Zoo the clip path is
        /// "Sounds/ColoredCrossroads/Zoo/background-loop".
        /// </summary>
        public void PlayBackgroundMusic()
        {
            SoundManager.instance.stopBackgroundMusic();
            var backgroundMusic = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/" + _actualWorld + "/background-loop");
            SoundManager.instance.playBackgroundMusic(backgroundMusic, 0.3f);
        }

        /// <summary>
        /// Sets a flag on the shared UserInputManager, so it affects input for the whole scene, not
        /// just this field.
        /// </summary>
        public void FreezeMouseEvents()
        {
            UserInputManager.instance.FreezeEvents = true;
        }

        public void UnFreezeMouseEvents()
        {
            UserInputManager.instance.FreezeEvents = false;
        }

        /// <summary>
        /// Runs after a successful finish. Thomas speaks, the route panel pulls in once he is done,
        /// and the rule's next-round method runs after the speech, the pull-in and 0.05 s more. For
        /// example, a 2.0 s speech and a 1.0 s PullIntoDelay call PullInto at 2.0 s and the
        /// next-round method at 3.05 s. A rule with no case here gets no next round.
        /// </summary>
        private void _ContinueWithNextRound()
        {
            float delay = _thomas.StartTalking("after-come-to-finish");
        
            _routePanel.Invoke("PullInto", delay);

            switch (_actPlayRule)
            {
                case PlayRules.A:
                    Invoke("NextRoundWithARules", delay + _routePanel.PullIntoDelay + 0.05f);
                    break;
                case PlayRules.B:
                    Invoke("NextRoundWithBRules", delay + _routePanel.PullIntoDelay + 0.05f);
                    break;
                case PlayRules.C:
                    Invoke("NextRoundWithCRules", delay + _routePanel.PullIntoDelay + 0.05f);
                    break;
                case PlayRules.D:
                    Invoke("NextRoundWithDRules", delay + _routePanel.PullIntoDelay + 0.05f);
                    break;
                case PlayRules.E:
                    Invoke("NextRoundWithERules", delay + _routePanel.PullIntoDelay + 0.05f);
                    break;
                case PlayRules.F:
                    Invoke("NextRoundWithFRules", delay + _routePanel.PullIntoDelay + 0.05f);
                    break;
            }
        }

        /// <summary>
        /// Called when a walk ends on a destination node. Thomas always stops and play turns idle
        /// first. Arriving back at the round's start ends quietly. Arriving at a destination the
        /// rule engine rejects makes Thomas complain but leaves the plan in place. On the correct
        /// destination, clicks are blocked, the round is celebrated and _ContinueWithNextRound is
        /// scheduled.
        /// </summary>
        public void FinishOnDestinationNode(string nodeName)
        {
            _gameState = GameState.OnIdle;
            _thomas.StopWalking();

            // Reached when a walk ends on the start node itself. Nothing is scored and the state
            // stays OnIdle.
            if (_gameRuleEngine.StartNodeName == nodeName) 
            {
                return;
            }

            if (!_gameRuleEngine.IsFinishOfRound(nodeName))
            {
                _thomas.StartTalking("on-incorrect-finish");
                return;
            }

            // OtherProcess blocks command, route and Thomas clicks until the next-round method
            // sets OnIdle again.
            _gameState = GameState.OtherProcess;

            _speedStick.SetOff();

            _timer.TicksPerSecond = SlowTickPerSeconds;
            _thomas.StartJoyance();
            // History is emptied here, and the next-round method adds the new start node, so the
            // two steps run in this order.
            _historySteps.Clear();

            _routePanel[-1].Select = true;

            // The logic engine has already said this is a destination node. The representation
            // node must then be a DestinationNode, or the cast throws.
            var destinationNode = (DestinationNode)_repreEngine.getNodeByName(nodeName);
            
            // The Unity object's bool conversion skips a null or destroyed coulisse. The coulisse
            // on the reached destination is locked so it cannot be dragged away after the round is
            // won.
            if (destinationNode.DummyCoulisse)
            {
                destinationNode.DummyCoulisse.Dragable = false;
            }

            foreach (DummyDestinationCoulisse dummy in GetComponentsInChildren<DummyDestinationCoulisse>())
            {
                dummy.Frozen = false;
            }
         
            // The 3.6 s wait plus the panel's pull-in time leaves room for the joy animation
            // before the next round begins.
            Invoke("_ContinueWithNextRound", _routePanel.PullIntoDelay + 3.6f);
        }

        /// <summary>
        /// Called when a forward walk ends on a non-destination node. Rules A and B stop and wait
        /// for the next command click. Rules C to F continue on the planned route straight away
        /// through FollowTheRouteToNextCommand.
        /// </summary>
        public void FinishOnNode(string nodeName)
        {
            var balloon = GetBalloonByNodeName(nodeName);
            
            if (balloon != null) {
                balloon.StartThomasUnder();
            }
          
            _routePanel[-1].Select = true;
            
            if ( _actPlayRule == PlayRules.A | _actPlayRule == PlayRules.B) {
                _gameState = GameState.OnIdle; 
                _speedStick.SetOff();
                _timer.TicksPerSecond = SlowTickPerSeconds;
                _thomas.SetWalkingNormal();
                _thomas.StopWalking();
            }

            if ( _actPlayRule == PlayRules.C | _actPlayRule == PlayRules.D | _actPlayRule == PlayRules.E | _actPlayRule == PlayRules.F) {
                _gameState = GameState.Walking;
                FollowTheRouteToNextCommand();
            }
        }

        /// <summary>
        /// The next start node comes from the rule engine. It is pushed to history and to the route
        /// panel, matching how Initialize sets up rule A.
        /// </summary>
        void NextRoundWithARules()
        {
            _gameRuleEngine.NextRound();
            _historySteps.Add(_gameRuleEngine.StartNodeName);

            _routePanel.AddCommand(_repreEngine.GetPrefixCoulisseName(_gameRuleEngine.StartNodeName));
            _routePanel[0].Select = true;
            _gameState = GameState.OnIdle;
        }

        /// <summary>
        /// Same as rule A, plus the new destination shown in the route panel and again in Thomas's
        /// bubble.
        /// </summary>
        void NextRoundWithBRules()
        {
            _gameRuleEngine.NextRound();
            _historySteps.Add(_gameRuleEngine.StartNodeName);

            _routePanel.AddCommand(_repreEngine.GetPrefixCoulisseName(_gameRuleEngine.StartNodeName));

            var destinationCommandName = _repreEngine.GetPrefixCoulisseName(((GameRuleEngineB)_gameRuleEngine).DestinationNodeName);
            _routePanel.AddDestinationCommand(destinationCommandName);

            _routePanel[0].Select = true;

            var instructPref = _repreEngine.GetPrefixCoulisseName(((GameRuleEngineB)_gameRuleEngine).DestinationNodeName);
            _thomas.CreateBubbleWith(instructPref, _actualWorld.ToString());
            
            _gameState = GameState.OnIdle;
        }

        /// <summary>
        /// Repeats the rule-C setup from Initialize for the new start node. A fresh route is picked
        /// each round.
        /// </summary>
        void NextRoundWithCRules()
        {
            _gameRuleEngine.NextRound();
            _historySteps.Add(_gameRuleEngine.StartNodeName);
            
            var startNodeName = _gameRuleEngine.StartNodeName;
            var destinationName = ((GameRuleEngineC)_gameRuleEngine).DestinationNodeName;
            var allRoutes = _logicEngine.GetAllRoutesAmong(startNodeName, destinationName);
            ((GameRuleEngineC)_gameRuleEngine).PickRoute(allRoutes);

            _repreEngine.GetAllNodesOnListOfCrossDests(((GameRuleEngineC)_gameRuleEngine).RouteOfNodes);
            
            ((GameRuleEngineC)_gameRuleEngine).SetQuestionmark();
            SetThomasSitDown();

            var NodesToSymbols = _repreEngine.NodesToSymbols(((GameRuleEngineC)_gameRuleEngine).RouteOfNodes);
            _routePanel.AddCommands(NodesToSymbols);

            _routePanel[0].Select = true;
            _gameState = GameState.OnIdle;
        }

        /// <summary>
        /// Repeats the rule-D setup from Initialize for the new start node.
        /// </summary>
        void NextRoundWithDRules()
        {
            _gameRuleEngine.NextRound();
            _historySteps.Add(_gameRuleEngine.StartNodeName);

            var destinationName = ((GameRuleEngineD)_gameRuleEngine).DestinationNodeName;
            var allRoutes = _logicEngine.GetAllRoutesAmong(_gameRuleEngine.StartNodeName, destinationName);
            ((GameRuleEngineD)_gameRuleEngine).PickRoute(allRoutes);

            _repreEngine.GetAllNodesOnListOfCrossDests(((GameRuleEngineD)_gameRuleEngine).RouteOfNodes);
            
            ((GameRuleEngineD)_gameRuleEngine).SetQuestionmark();
            SetThomasSitDown();
            
            var NodesToSymbols = _repreEngine.NodesToSymbols(((GameRuleEngineD)_gameRuleEngine).RouteOfNodes);
            _routePanel.AddCommands(NodesToSymbols);

            _routePanel[0].Select = true;
            _gameState = GameState.OnIdle;
        }

        /// <summary>
        /// Repeats the rule-E setup. The destination command is added after the start command, and
        /// SetThomasSitDown re-creates the bubble for the new destination.
        /// </summary>
        void NextRoundWithERules()
        {
            _gameRuleEngine.NextRound();
            _historySteps.Add(_gameRuleEngine.StartNodeName);

            _routePanel.AddCommand(_repreEngine.GetPrefixCoulisseName(_gameRuleEngine.StartNodeName));
            _routePanel[0].Select = true;

            var destinationCommandName = _repreEngine.GetPrefixCoulisseName(((GameRuleEngineE)_gameRuleEngine).DestinationNodeName);
            _routePanel.AddDestinationCommand(destinationCommandName);

            SetThomasSitDown();

            _gameState = GameState.OnIdle;
        }

        /// <summary>
        /// Rebuilds rule F from scratch once every destination node holds a coulisse. Placed
        /// coulisses are removed, the rule and representation engines are re-initialized, and a new
        /// route and a new set of destination names are drawn. Thomas is then moved to the new
        /// start node. No NextRound call is made here; ReInitialize provides the new start.
        /// </summary>
        void ResetAllDummyDestCoulissesFRules()
        {
           var destinationCoulisses = GetComponentsInChildren<DestinationCoulisseHandler>();

            foreach (DestinationCoulisseHandler destCoulisse in destinationCoulisses) { Destroy(destCoulisse.gameObject); }
            ((GameRuleEngineF)_gameRuleEngine).ReInitialize(_logicEngine.Destinations);

            // _historySteps was cleared in FinishOnDestinationNode, so the new start node becomes
            // its only entry.
            _historySteps.Add(_gameRuleEngine.StartNodeName);

            var destinationName = ((GameRuleEngineF)_gameRuleEngine).DestinationNodeName;
            var allRoutes = _logicEngine.GetAllRoutesAmong(_gameRuleEngine.StartNodeName, destinationName);
            ((GameRuleEngineF)_gameRuleEngine).PickRoute(allRoutes);

            _repreEngine.GetAllNodesOnListOfCrossDests(((GameRuleEngineF)_gameRuleEngine).RouteOfNodes);

            _repreEngine.ReInitialize();
            
            var NodesToSymbols = _repreEngine.NodesToSymbolsAndSetRandomDest(((GameRuleEngineF)_gameRuleEngine).RouteOfNodes);
            _routePanel.AddCommands(NodesToSymbols);

            _destinationsPanel.ReInitialize(_repreEngine.Picked7Names);
            
            // Thomas is repositioned here because the new start node may differ from the
            // destination he just reached.
            _thomas.setStateFromDict(_repreEngine.GetThomasSettingsForNode(_gameRuleEngine.StartNodeName));
            SetThomasSitDown();

            _gameState = GameState.OnIdle;
        }

        /// <summary>
        /// Before a normal rule-F round, checks whether every destination node is occupied. If so,
        /// Thomas speaks, the dummy coulisses blink, and the full reset runs 1 s after the speech
        /// ends. Otherwise the next round proceeds like rule D, but with random destinations
        /// assigned to the route.
        /// </summary>
        void NextRoundWithFRules()
        {
            if (_repreEngine.AreAllDestinationsNodesOccupied())
            {
                float delay = _thomas.StartTalking("hohooo");
                foreach (var dummyCoulisse in GetComponentsInChildren<DummyDestinationCoulisse>())
                    dummyCoulisse.StartBlick();

                Invoke("ResetAllDummyDestCoulissesFRules", delay + 1.0f);
            }
            else
            {
                _gameRuleEngine.NextRound();
                _historySteps.Add(_gameRuleEngine.StartNodeName);

                var destinationName = ((GameRuleEngineF)_gameRuleEngine).DestinationNodeName;
                var allRoutes = _logicEngine.GetAllRoutesAmong(_gameRuleEngine.StartNodeName, destinationName);
                ((GameRuleEngineF)_gameRuleEngine).PickRoute(allRoutes);

                _repreEngine.GetAllNodesOnListOfCrossDests(((GameRuleEngineF)_gameRuleEngine).RouteOfNodes);

                SetThomasSitDown();

                var NodesToSymbols = _repreEngine.NodesToSymbolsAndSetRandomDest(((GameRuleEngineF)_gameRuleEngine).RouteOfNodes);
                _routePanel.AddCommands(NodesToSymbols);

                _routePanel[0].Select = true;
                _gameState = GameState.OnIdle;
            }
        }

        /// <summary>
        /// Performs one walk step. The representation engine supplies Thomas's state for this tick,
        /// and a "Finish" key in it means the target node is reached. There are four outcomes: a
        /// reverse step ending in rules A/B, a reverse walk ending in rules C to F, a forward
        /// finish, or no finish yet, in which case CheckNextNode looks ahead for mole hills and
        /// owls.
        /// </summary>
        public void WalkToNode(string endNodeName, int timeTick)
        {
            var dict = _repreEngine.GetSettingsForWalk(endNodeName, timeTick, _thomas.WalkReverse);

            _thomas.setStateFromDict(dict);

            // A reverse step in rules A/B goes back one node. With history [S, X, Y] the target
            // was X, and Pop leaves [S, X]. Thomas stops, the speed stick is usable again and the
            // tick rate returns to the stick's setting.
            if (dict.Contains("Finish") & _thomas.WalkReverse & (_actPlayRule == PlayRules.A | _actPlayRule == PlayRules.B )) {            
                _historySteps.Pop();
                _gotoNodeName = null;
                _gameState = GameState.OnIdle;
                _thomas.WalkReverse = false;
                _thomas.StopWalking();
                _speedStick.Interactable = true;
                _timer.TicksPerSecond = (_speedStick.State == SpeedStickState.ON ? FastTickPerSeconds : SlowTickPerSeconds);
            }
            else if (dict.Contains("Finish") & _thomas.WalkReverse & (_actPlayRule == PlayRules.C | _actPlayRule == PlayRules.D | _actPlayRule == PlayRules.E | _actPlayRule == PlayRules.F)) {
                
                // In rules C to F a reverse walk ends only on a destination node, the round's
                // start. Until then ReturnThomasToStart pops the next history entry and the walk
                // continues. Example: history [S, X] while walking back to X. On reaching X, Pop
                // targets S and leaves []. On reaching S, history is set back to [S] and the plan
                // is reset for another try.
                if (_logicEngine.IsDestinationNode(endNodeName))
                {
                    _historySteps.Clear();
                    _historySteps.Add(endNodeName);
                    _gotoNodeName = null;
                    _gameState = GameState.OnIdle;
                    _thomas.WalkReverse = false;
                    SetThomasSitDown();
                    _speedStick.Interactable = true;
                    _timer.TicksPerSecond = (_speedStick.State == SpeedStickState.ON ? FastTickPerSeconds : SlowTickPerSeconds);
                    _routePanel.Reset();
                    _routePanel[0].Select = true;

                    // Unfreeze all DummyDestinationCoulisses
                    foreach (var dummyDestinationCoulisse in GetComponentsInChildren<DummyDestinationCoulisse>())
                    {
                        // Dummy destination coulisses frozen when the plan was executed in rule F
                        // can be dragged again.
                        dummyDestinationCoulisse.Frozen = false;
                    }
                }
                else
                    ReturnThomasToStart();
            }
            else if (dict.Contains("Finish"))
            {
                // During a reverse walk the node is already in history, so it is not added twice.
                if ( _gameState != GameState.WalkingReverse)
                {
                    _historySteps.Add(endNodeName);
                    _gotoNodeName = null;
                }

                if (_logicEngine.IsDestinationNode(endNodeName))
                    FinishOnDestinationNode(endNodeName);
                else
                    FinishOnNode(endNodeName);
            }
            else
                CheckNextNode();
        }

        /// <summary>
        /// Runs after every unfinished forward step. If the next node holds a mole hill, the walk
        /// stops and the mole sequence starts. If the next node is an owl port,
        /// ThomasStoppedBeforeOwlPort stops Thomas. The two checks are independent, so both run
        /// when both apply, and neither runs during a reverse walk.
        /// </summary>
        public void CheckNextNode()
        {
            if (_repreEngine.IsNextContainMoleHill() && _gameState != GameState.WalkingReverse)
            {
                var balloon = GetBalloonByNodeName(_gotoNodeName);
            
                if (balloon != null) {
                    balloon.StartThomasGoAway();
                }

                // Clearing the target stops Update from stepping, and ThomasStoppedBeforeMoleHill
                // then switches the state to OtherProcess.
                _gotoNodeName = null;
                _gameState = GameState.OnIdle;
                ThomasStoppedBeforeMoleHill(_repreEngine.NextNodeName);
            }

            if (_repreEngine.IsNextContainOwl() && _gameState != GameState.WalkingReverse)
            {
                ThomasStoppedBeforeOwlPort();
            }
        } 

        /// <summary>
        /// Pausing only sets the flag and pauses sounds. Scheduled Invoke calls still fire on time.
        /// </summary>
        public void PauseGame()
        {
            SoundManager.instance.PauseAllActualSounds();
            _pausedGame = true;
        }

        public void UnpauseGame()
        {
            SoundManager.instance.UnPauseAllActualSounds();
            _pausedGame = false;
        }

        /// <summary>
        /// Takes at most one walk step per frame. _timer.Tick is evaluated before the pause flag,
        /// so the timer keeps consuming frame time while paused as long as a target is set. Route
        /// selection follows the step count only on forward walks. Pressing S sets FlyNextStep on
        /// the owl manager, which TryOwlToFly clears again after a flight starts.
        /// </summary>
        public void Update()
        {
            if (_gotoNodeName != null && _timer.Tick(Time.deltaTime) && !_pausedGame)
            {
                if (_gameState != GameState.WalkingReverse)
                {
                    // The route panel highlight is driven by how many nodes have been visited and
                    // by the tick within the current segment.
                    _routePanel.UpdateSelect(this._historySteps.Count, this._timeTick);
                }

                WalkToNode(_gotoNodeName, _timeTick);

                if (_timeTick == 0) {
                    TryOwlToFly();
                }

                _timeTick++;
            }

            if (Input.GetKeyDown("s"))
            {
                _owlFlyManager.FlyNextStep = true;
            }
        }

        /// <summary>
        /// Finds a balloon only for crossroad nodes. It returns the first BalloonObject under this
        /// field whose GameObject name contains the node's coulisse name. Matching is by substring
        /// in hierarchy order, and destination and inside nodes always give null.
        /// </summary>
        public BalloonObject GetBalloonByNodeName(string nodeName)
        {
            var node = _repreEngine.getNodeByName(nodeName);
            
            if (node is CrossroadNode) 
            {
                var nameCoulisse = ((CrossroadNode)node).nameCoulisse;
                var balloons = transform.GetComponentsInChildren<BalloonObject>();

                foreach (var balloon in balloons)
                {
                    if (balloon.name.Contains(nameCoulisse))
                    {
                        return balloon;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Called when pigeons finish flying with a symbol. Rules C/D fill the route panel's
        /// question mark with it, rule E appends it as the next command, and other rules ignore it.
        /// </summary>
        public void SetRouteCommandAfterPigeons(string commandName)
        {
            if ( _actPlayRule == PlayRules.C || _actPlayRule == PlayRules.D) {
                _routePanel.ChangeQuestionmarkCommand(commandName);
            }
            else if ( _actPlayRule == PlayRules.E ) {
                _routePanel.AddCommand(commandName);
            }
        }

        /// <summary>
        /// The pigeons start at the click position in world space. In rules C/D they fly to the
        /// question mark, and in rule E to the next empty route slot. Only called when a dovecote
        /// exists.
        /// </summary>
        public void FlyPigeonsAfterClick(string commandName)
        {
            var positionOnClick = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

            if ( _actPlayRule == PlayRules.C || _actPlayRule == PlayRules.D) {
                
                var positionOnQuestionmark = (Vector2)_routePanel.GetPositionofQuestionmark();
                _stuffPanel.Dovecote.FlyPigeonsWithCommandTo(positionOnClick, positionOnQuestionmark, commandName);
            }
            else if ( _actPlayRule == PlayRules.E ){
                var position = (Vector2)_routePanel.GetPositionofNextCommand();
                _stuffPanel.Dovecote.FlyPigeonsWithCommandTo(positionOnClick, position, commandName);
            }
        }

        /// <summary>
        /// Handles a click on a command panel symbol. Checks run in order: Thomas must be idle, the
        /// start symbol is refused with a remark, and a non-interactable dovecote refuses the
        /// click. Rules A/B then walk Thomas to the node that symbol leads to. Rule C accepts only
        /// non-balloon symbols and rule D only balloon symbols, placing them into the question
        /// mark. Rule E appends balloon symbols or the destination command to the plan.
        /// </summary>
        public void ClickOnCommandPanelButton(string commandName)
        {
            // Ak Thomas nestoji - nemozno klikat
            if (_gameState != GameState.OnIdle) {
                SoundManager.instance.playSingleSound(_clickBadSound);
                return;
            }

            // Ak command je prvotny - nie je mozne kliknut
            if (commandName == _repreEngine.GetPrefixCoulisseName(_gameRuleEngine.StartNodeName)) {
                _thomas.StartTalking("no-it-was-start");
                return;
            }

            // A dovecote that exists but is not interactable refuses every click, presumably while
            // pigeons are flying.
            if (_stuffPanel.Dovecote != null && !_stuffPanel.Dovecote.Interactable)
            {
                SoundManager.instance.playSingleSound(_clickBadSound);
                return;
            }

            if ( _actPlayRule == PlayRules.A || _actPlayRule == PlayRules.B) {
                
                // In rules A/B a full route panel refuses further steps, except in rule B for the
                // destination command, which may still be clicked. Thomas then asks to be sent
                // back, and a hand icon is placed once.
                if (_routePanel.IsFull && !(_actPlayRule == PlayRules.B && commandName == _routePanel.DestinationCommandName))
                {
                    var delay = _thomas.StartTalking("panel-is-full-return-me");

                    // if theres already howoftenhand icon then return

                    if (GetComponentInChildren<HandIconClick>() != null) { return; }

                    // The hand is placed 0.5 right and 0.5 below the route panel slot at index -1.
                    // It stays hidden until Thomas's speech ends and becomes clickable then.
                    var prefabHand = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Textures/ColoredCrossroads/HandIcon/prefab"));
                    var hand = prefabHand.GetComponentInChildren<MonoSpriteHandler>();
                    
                    var posHand = _routePanel[-1].transform.position;
                    posHand.x += 0.5f;
                    posHand.y -= 0.5f;
                    hand.transform.parent.position = posHand;

                    hand.transform.parent.parent = this.transform;

                    hand.Hide();
                    hand.Interactable = true;
                    hand.Invoke("Show", delay);

                    return;
                }

                // A/B walks start at tick 0, so TryOwlToFly gets its chance on the first step.
                _timeTick = 0;

                // A symbol may belong to several nodes. The logic engine returns the one reachable
                // from Thomas's current node, or null when none is; null plays the bad click
                // sound.
                var nodeNames = _repreEngine.GetAllNodesWithPrefixName(commandName);
                _gotoNodeName = _logicEngine.GetEndNodeNameIfPathExists(_repreEngine.ActualNodeName, nodeNames);

                if (_gotoNodeName != null)
                {
                    _thomas.StartWalking();
                    _gameState = GameState.Walking;
                    
                    _thomas.DestroyBubble();

                    // The route panel records the reached node's symbol, which may differ from the
                    // clicked name when the representation engine resolves the prefix differently.
                    _routePanel.AddCommand(_repreEngine.GetPrefixCoulisseName(_gotoNodeName));
                    _routePanel.UnselectAllCommands();

                    // The balloon Thomas leaves and the balloon he heads for both get animations,
                    // when the current and target nodes are crossroads.
                    var balloonAct = GetBalloonByNodeName(_repreEngine.ActualNodeName);
                    if (balloonAct != null) {
                        balloonAct.StartThomasGoAway();
                    }

                    var balloonGoTo = GetBalloonByNodeName(_gotoNodeName);
                    if (balloonGoTo != null) {
                         balloonGoTo.StartThomasTowards();
                    }
                }
                else
                    SoundManager.instance.playSingleSound(_clickBadSound);
            }
            else if (_actPlayRule == PlayRules.C ) {
                // Symbols whose names contain "balon" are refused in rule C, and rule D below
                // refuses all others. With a dovecote the symbol is delivered by pigeons through
                // SetRouteCommandAfterPigeons; otherwise it is placed at once.
                if (commandName.Contains("balon"))
                    SoundManager.instance.playSingleSound(_clickBadSound);
                else if (_stuffPanel.Dovecote != null) {
                    FlyPigeonsAfterClick(commandName);
                }
                else 
                {
                    SoundManager.instance.playSingleSound(_clickSound);
                    _routePanel.ChangeQuestionmarkCommand(commandName);
                }
            }
            else if (_actPlayRule == PlayRules.D) {
                if (!commandName.Contains("balon"))
                    SoundManager.instance.playSingleSound(_clickBadSound);
                else if (_stuffPanel.Dovecote != null) {
                    FlyPigeonsAfterClick(commandName);
                }
                else 
                {
                    SoundManager.instance.playSingleSound(_clickSound);
                    _routePanel.ChangeQuestionmarkCommand(commandName);
                }
            }
            else if (_actPlayRule == PlayRules.E ) {

                // Same full-panel handling as rules A/B, but with a different speech and no
                // exception for the destination command.
                if (_routePanel.IsFull)
                {
                    var delay = _thomas.StartTalking("panel-is-full");

                    // if theres already howoftenhand icon then return

                    if (GetComponentInChildren<HandIconClick>() != null) { return; }

                    var prefabHand = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Textures/ColoredCrossroads/HandIcon/prefab"));
                    var hand = prefabHand.GetComponentInChildren<MonoSpriteHandler>();
                    
                    var posHand = _routePanel[-1].transform.position;
                    posHand.x += 0.5f;
                    posHand.y -= 0.5f;
                    hand.transform.parent.position = posHand;

                    hand.transform.parent.parent = this.transform;

                    hand.Hide();
                    hand.Interactable = true;
                    hand.Invoke("Show", delay);

                    return;
                }

                // Rule E accepts a symbol only if it contains "balon" or equals the destination
                // command, and only once a destination command exists. For example, "balon1" with
                // a destination set is accepted, while a crossroad symbol that is not the
                // destination is refused.
                if (!commandName.Contains("balon") && (commandName != _routePanel.DestinationCommandName))
                {
                     SoundManager.instance.playSingleSound(_clickBadSound);
                }
                else if (_routePanel.DestinationCommandName == null)
                {
                    SoundManager.instance.playSingleSound(_clickBadSound);
                }
                else if (_stuffPanel.Dovecote != null)
                {
                    FlyPigeonsAfterClick(commandName);
                }
                else {
                     SoundManager.instance.playSingleSound(_clickSound);
                    _routePanel.AddCommand(commandName);
                }
            }
        }

        /// <summary>
        /// Handles a click on the route panel. It requires an idle Thomas and at least two entries
        /// in the panel. Rules A/B undo the last step by walking back, fast, to the previous
        /// history node, while the speed stick is disabled. Rule E only drops the last planned
        /// command without moving Thomas. Rules C, D and F do nothing beyond the checks. The
        /// clicked command name is not used.
        /// </summary>
        public void ClickOnRoutePanelButton(string commandName)
        {
            // Ak Thomas nestoji - nemozno klikat
            if (_gameState != GameState.OnIdle) {
                SoundManager.instance.playSingleSound(_clickBadSound);
                return;
            }

            // Ak je route panel velkost <2 nejde hybat k nejakemu destinacnemu kriziku
            if (_routePanel.Count < 2) {
                SoundManager.instance.playSingleSound(_clickBadSound);
                return;
            }

            if ( _actPlayRule == PlayRules.A | _actPlayRule == PlayRules.B) {
                    
                _timeTick = 0;
                // Vyber command index na na 2 od konca, a cakaci nod je taky kam prejde
                _gotoNodeName = _historySteps[_historySteps.Count - 2];

                if (_gotoNodeName != null)
                {
                    _gameState = GameState.WalkingReverse;
                    _thomas.WalkReverse = true;
                    _speedStick.Interactable = false;

                    _timer.TicksPerSecond = FastTickPerSeconds;
                   
                    _thomas.DestroyBubble();

                    _routePanel.RemoveLastCommand();
                    _routePanel[-1].Select = true;

                    // The balloon is looked up for the node being left, which is still the last
                    // history entry at this point.
                    var balloonAct = GetBalloonByNodeName(_historySteps[_historySteps.Count - 1]);

                    if (balloonAct != null && !balloonAct.IsOnIdle()) {
                        balloonAct.StartThomasGoAway();
                    }

                    _thomas.StartWalkingReverse();
                }
            }
            else if (_actPlayRule == PlayRules.E ) {
                _routePanel.RemoveLastCommand();
            }
        }
        /// <summary>
        /// Sends Thomas to the node reached by the next planned command, starting from the node he
        /// last stopped on. In rule F a destination node counts only if the correct dummy coulisse
        /// stands on it. Without a reachable node, Thomas stops and cries, and a hand icon points
        /// at him. Clicking him then starts the walk back through ClickOnThomas.
        /// </summary>
        public void FollowTheRouteToNextCommand()
        {
            _routePanel.UnselectAllCommands();

            var nodeNames = _repreEngine.GetAllNodesWithPrefixName(_routePanel.GetAndSetNextCommandName);
            _gotoNodeName = _logicEngine.GetEndNodeNameIfPathExists(_repreEngine.LastStoppedOnNode, nodeNames);

            if ( _actPlayRule == PlayRules.F && _gotoNodeName != null && _logicEngine.IsDestinationNode(_gotoNodeName))
            {
                // Rule F allows entering a destination only when IsCorrectDummyCoulisseOnNode
                // confirms the placed coulisse; otherwise the target becomes null and Thomas cries
                // as for an unreachable symbol.
                _gotoNodeName = _repreEngine.IsCorrectDummyCoulisseOnNode(_gotoNodeName)? _gotoNodeName : null;
            }

            if (_gotoNodeName != null)
            {
                 // -1 makes the first Update step pass tick -1, and the owl check on tick 0 then
                 // happens on the second step.
                 _timeTick = -1;
                
                var balloonAct = GetBalloonByNodeName(_repreEngine.ActualNodeName);
                if (balloonAct != null) {
                    balloonAct.StartThomasGoAway();
                }

                var balloonGoTo = GetBalloonByNodeName(_gotoNodeName);
                if (balloonGoTo != null) {
                    balloonGoTo.StartThomasTowards();
                }
            }
            else
            {
                // _gotoNodeName is null here, so Update stays still while Thomas cries.
                _routePanel.SelectLastVisitedCommand();

                _thomas.StandUp(false);
                float delay = _thomas.StartTalkingAndCry("stop-on-crossing");
                
                // Create hand-image to press on thomas if he is sad
                var prefabHand = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Textures/ColoredCrossroads/HandIcon/prefab"));
                var hand = prefabHand.GetComponentInChildren<MonoSpriteHandler>();
                    
                var posHand = _thomas.transform.position;
                posHand.x += 0.6f;
                posHand.y += 0.2f;
                hand.transform.parent.position = posHand;

                hand.transform.parent.parent = this.transform;

                hand.Hide();
                hand.Interactable = true;
                hand.Invoke("Show", delay + 1.5f);
                
            }
        }

        /// <summary>
        /// Pops the next history entry as the reverse target and restarts ticking from 0.
        /// WalkToNode calls it again on each intermediate arrival until a destination node is
        /// reached. A null result stops the walk-back and only logs a message.
        /// </summary>
        public void ReturnThomasToStart()
        {
            _gotoNodeName = _historySteps.Pop();

            if (_gotoNodeName != null)
            {
                _timeTick = 0;
                _gameState = GameState.WalkingReverse;
            }
            else 
                Debug.Log("nie je mozne pokracovat vo vracani sa na zaciatok...");
        }

        /// <summary>
        /// Always sets OnIdle, so scheduling it with Invoke ends an OtherProcess phase. Rules C to
        /// F also choose Thomas's sitting pose: a question bubble, a paper, the destination bubble
        /// or a monocular. Rules A and B only change the state.
        /// </summary>
        public void SetThomasSitDown()
        {
            _gameState = GameState.OnIdle;

            switch(_actPlayRule){
                case PlayRules.C:
                    _thomas.SitdownAndCreateBubbleWithQ(_actualWorld.ToString());
                    break;
                case PlayRules.D:
                    _thomas.SitdownWithPaper();
                    break;
                case PlayRules.E: 
                    var nodeName = _repreEngine.GetPrefixCoulisseName(((GameRuleEngineE)_gameRuleEngine).DestinationNodeName);
                    _thomas.SitdownAndCreateBubbleWith(nodeName, _actualWorld.ToString());
                    break;
                case PlayRules.F:
                    _thomas.SitdownWithMonocular();
                    break;
            }
        }

        /// <summary>
        /// Simulates the planned route before Thomas walks it. Starting at his node, each route
        /// panel symbol is resolved to the node it reaches, then the destination command. The nodes
        /// along all these segments are then checked for an inside node carrying a mole hill.
        /// Unreachable symbols are skipped without moving the simulated position. Hill is a Unity
        /// object, so a destroyed hill tests false.
        /// </summary>
        public bool IsMoleHillOnScheduledRoute()
        {
            var allOnRouteNodeNames = new List<string>();
            var actNodeName = _repreEngine.ActualNodeName;
            allOnRouteNodeNames.Add(actNodeName);

            for(int i = 0; i < _routePanel.Count; i++){
                
                var nodeNamesOnPath = _repreEngine.GetAllNodesWithPrefixName(_routePanel[i].SymbolName);
                var destNodeName = _logicEngine.GetEndNodeNameIfPathExists(actNodeName, nodeNamesOnPath);
                
                if (destNodeName != null)
                {
                    allOnRouteNodeNames.Add(destNodeName);
                    actNodeName = destNodeName;
                }
            }

            if (_routePanel.DestinationCommandName != null ) {
                var nodeNamesOnPathDestination = _repreEngine.GetAllNodesWithPrefixName(_routePanel.DestinationCommandName);
                var destNodeNameDest = _logicEngine.GetEndNodeNameIfPathExists(actNodeName, nodeNamesOnPathDestination);

                if (destNodeNameDest != null)
                {
                     allOnRouteNodeNames.Add(destNodeNameDest);
                     actNodeName = destNodeNameDest;
                }
            }

            var nodesOnPath = _repreEngine.GetAllNodesOnListOfCrossDests(allOnRouteNodeNames);
            
            foreach (var on_path in nodesOnPath)
            {
                if (on_path is InsideNode && ((InsideNode)on_path).moleHill)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles a click on Thomas. A and B only repeat hints while he is idle, and B also shows
        /// the destination bubble again. C to F walk a crying Thomas back toward the start, or,
        /// when he is idle, check the plan and execute it. F also requires the right dummy coulisse
        /// on the start node and locks the coulisses before walking.
        /// </summary>
        public void ClickOnThomas()
        {
            switch (_actPlayRule)
            {
                case PlayRules.A:
                    if (_thomas.IsOnIdle())
                    {   
                        _thomas.StartTalking("choose-where");
                    }
                    break;

                case PlayRules.B:
                    if (_thomas.IsOnIdle())
                    {
                        _thomas.StartTalking("see-what-i-mean");

                        var instructPref = _repreEngine.GetPrefixCoulisseName(((GameRuleEngineB)_gameRuleEngine).DestinationNodeName);
                        _thomas.CreateBubbleWith(instructPref, _actualWorld.ToString());
                    }
                    break;

                case PlayRules.C:
                case PlayRules.D:
                case PlayRules.E:
                    if (_thomas.IsCrying())
                    {
                        _routePanel.UnselectAllCommands();
                        
                        var balloon = GetBalloonByNodeName(_repreEngine.ActualNodeName);
            
                        if (balloon != null) {
                            balloon.StartThomasGoAway();
                        }

                        // A crying Thomas who never left the start only resets the plan; no walk
                        // is needed.
                        if (this._historySteps.Count == 1)
                        {
                            _gotoNodeName = null;
                            _gameState = GameState.OnIdle;
                            SetThomasSitDown();
                            _speedStick.Interactable = true;
                            _routePanel.Reset();
                            _routePanel[0].Select = true;
                            return;
                        }
                        
                        _gameState = GameState.WalkingReverse;
                        _thomas.StopCrying();
                        _thomas.WalkReverse = true;
                        _speedStick.Interactable = false;

                        _timer.TicksPerSecond = FastTickPerSeconds;
                       
                        _thomas.StartWalkingReverse();

                        // The node where Thomas cried is dropped, and ReturnThomasToStart pops the
                        // previous one as the target. With history [S, X, Y] the first target is X
                        // and the history becomes [S].
                        _historySteps.RemoveAt(_historySteps.Count - 1);
                        ReturnThomasToStart();
                    }
                    else if (_gameState == GameState.OnIdle)
                    {
                        // A mole hill anywhere on the planned route stops execution. Thomas
                        // explains and sits down 0.1 s after his speech, with the plan unchanged.
                        if (IsMoleHillOnScheduledRoute())
                        {   
                            _gameState = GameState.OtherProcess;
                            var delay = _thomas.StartTalking("molehill-on-path");
                            Invoke("SetThomasSitDown", delay + 0.1f);
                        }
                        else
                        {
                            _routePanel.SetUpBeforeExecuting();
                            _gameState = GameState.OtherProcess;
                            
                            _thomas.StandUp(false);
                            _thomas.DestroyBubble();
                            _thomas.StartTalking("execute-the-plan");
                            // StartWalking is invoked 0.01 s before FollowTheRouteToNextCommand,
                            // so Thomas's walk is always started before the first target is set.
                            _thomas.Invoke("StartWalking", 1.50f - 0.01f);

                            Invoke("FollowTheRouteToNextCommand", 1.50f);
                        }
                    }
                    break;
                
                case PlayRules.F:

                    if (this._thomas.IsCrying())
                    {
                        _routePanel.UnselectAllCommands();

                        var balloon = GetBalloonByNodeName(_repreEngine.ActualNodeName);

                        if (balloon != null) {
                            balloon.StartThomasGoAway();
                        }

                        if (this._historySteps.Count == 1)
                        {
                            _gotoNodeName = null;
                            _gameState = GameState.OnIdle;
                            SetThomasSitDown();
                            _speedStick.Interactable = true;
                            _routePanel.Reset();
                            _routePanel[0].Select = true;
                            return;
                        }

                        _gameState = GameState.WalkingReverse;
                        _thomas.StopCrying();
                        _thomas.WalkReverse = true;
                        _speedStick.Interactable = false;

                        _timer.TicksPerSecond = FastTickPerSeconds;

                        _thomas.StartWalkingReverse();

                        this._historySteps.RemoveAt(_historySteps.Count - 1);
                        ReturnThomasToStart();
                    }
                    else if (_gameState == GameState.OnIdle)
                    {
                        // In rule F the start node is a destination node. The cast assumes Thomas
                        // is idle on one and throws otherwise.
                        var actualNode = _repreEngine.getNodeByName(_repreEngine.ActualNodeName);
                        if (((DestinationNode)actualNode).DummyCoulisse == null)
                        {
                            var delay = _thomas.StartTalking("where-is-start");
                            Invoke("SetThomasSitDown", delay + 0.3f);
                            return;
                        }

                        var destNode = ((DestinationNode)actualNode);
                        // The coulisse placed on the start node must match the first symbol of the
                        // planned route; otherwise Thomas asks who lives there and sits down
                        // again.
                        if (destNode.namePrefixCoulisse != _routePanel[0].SymbolName)
                        {
                            var delay = _thomas.StartTalking("who-lives-here");
                            Invoke("SetThomasSitDown", delay + 0.3f);
                            return;
                        }

                        var startNode = (DestinationNode)_repreEngine.getNodeByName(_gameRuleEngine.StartNodeName);

                        // The start coulisse is locked, and every still-draggable dummy is frozen,
                        // so the placement cannot change during the walk. WalkToNode and
                        // FinishOnDestinationNode unfreeze them later.
                        if (startNode.DummyCoulisse)
                        {
                            startNode.DummyCoulisse.Dragable = false;
                        }

                       foreach (var dummyDestCoulisse in GetComponentsInChildren<DummyDestinationCoulisse>())
                        {
                            if (dummyDestCoulisse.Dragable)
                                dummyDestCoulisse.Frozen = true;
                        }

                        _gameState = GameState.OtherProcess;
                        _thomas.StandUp(false);
                        _thomas.StartTalking("execute-the-plan");
                        _thomas.Invoke("StartWalking", 1.5f - 0.01f);
                        Invoke("FollowTheRouteToNextCommand", 1.5f);
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the caravan overlay. It freezes input, hides Thomas, shows the caravan, pauses the
        /// game and covers the scene with a transparent rectangle that holds the back arrow. The
        /// ViewLevelHandler is created only when none exists yet, using the current map level.
        /// </summary>
        public void ClickOnCaravanTab()
        {
            FreezeMouseEvents();

            _thomas.Hide();
            _tabCaravan.ReEject();
            _caravan.ToShow();

            PauseGame();

            // Treba vytvorit transparentny obdlznik na celej scene -a nadotom hned vytvorit sipku
            
            var prefabRect = Resources.Load<GameObject>("Textures/ColoredCrossroads/TransparentRect/Rect-transparent");
            var transparentRect = GameObject.Instantiate(prefabRect);
            transparentRect.name = "Tranasparent Rect";
            transparentRect.transform.parent = this.transform;

            prefabRect = Resources.Load<GameObject>("Textures/Caravan/arrow-back");
            _arrowBack = UnityEngine.Object.Instantiate(prefabRect);
            _arrowBack.transform.parent = transparentRect.transform;

            int mapLevel = GlobalData.instance.GetItem<int>("map-level");
            if (_viewLevelHandler == null)
            {
                _viewLevelHandler = new GameObject().AddComponent<ViewLevelHandler>();
                _viewLevelHandler.Initialize(_actualWorld, mapLevel);
            }
        }

        /// <summary>
        /// Reloads the "Main" scene. Awake then reads the changed level or rule from GlobalData.
        /// </summary>
        void _LoadLevel()
        {
            _caravan._StopRunningSound();
            SceneManager.LoadScene("Main");
        }
       
        /// <summary>
        /// Closes the caravan overlay. With changed settings the scene reloads after 2.2 s and
        /// input stays frozen until then. Otherwise the overlay parts are removed, the rectangle
        /// fades after 2.0 s, the game unpauses and Thomas reappears at 2.5 s, and input unfreezes
        /// at 3.85 s. The rectangle created in ClickOnCaravanTab must still exist here.
        /// </summary>
        public void CaravanToHide()
        {
            FreezeMouseEvents();
            
            // Ak je na scene niekto z unit - zavolaj funkciu na deletovanie prislusnej jednotky v nich - napr find() - alebo nieco take
            var smoke = GetComponentInChildren<SmokeSpriteHandlerClick>();
            if (smoke) {
                Destroy(smoke.gameObject);
            }

            _tabCaravan.Eject();
            _caravan.ToHide();

            if (_caravan.wasChangeSettings)
            {
                Invoke("_LoadLevel", 2.2f);
            }
            else 
            {
                TransparentRectSpriteHandler rect = GetComponentInChildren<TransparentRectSpriteHandler>();
                UserInputConsumerAndSendMessage consumer = rect.GetComponentInChildren<UserInputConsumerAndSendMessage>();
                if (consumer != null) {
                    Destroy(consumer.gameObject);
                    consumer = null;
                }

                if (_viewLevelHandler != null) 
                { 
                    Destroy(_viewLevelHandler.gameObject);
                    _viewLevelHandler = null;
                }

                rect.Invoke("GetTransparentAndDestroy", 2.0f);
                Invoke("UnpauseGame", 2.5f);
                _thomas.Invoke("Show", 2.5f);

                Invoke("UnFreezeMouseEvents", 3.85f);
            }
        }

        /// <summary>
        /// Removes any smoke and the back arrow, then lets the caravan run back to the menu. The
        /// scene change itself is not started here.
        /// </summary>
        public void CaravanBackToMenu()
        {
            FreezeMouseEvents();

            // Ak je na scene niekto z unit - zavolaj funkciu na deletovanie prislusnej jednotky v nich - napr find() - alebo nieco take
            var smoke = GetComponentInChildren<SmokeSpriteHandlerClick>();
            if (smoke) {
                Destroy(smoke.gameObject);
            } 

            if (_arrowBack != null)
            {
                Destroy(_arrowBack);
                _arrowBack = null;
            }

            _caravan.RunBackToMenu();
        }

        /// <summary>
        /// Decides a dropped scenery coulisse's fate. With the coulisses panel ejected, it is
        /// destroyed when more than 30% of its height lies below the panel's top edge. Example:
        /// panel top -3, coulisse height 2 and bottom -4 gives -4 + 0.6 = -3.4, which is below -3,
        /// so it is destroyed. A bottom of -3.2 gives -2.6 and the coulisse returns to its layer.
        /// </summary>
        public void OnCoulisseDragEnd(GeneralCoulisseHandler coulisse)
        {
            if (_coulissesPanel.Ejected)
            {
                if (_coulissesPanel.TopBorderCoordinate > coulisse.BottomBorderCoordinate + coulisse.Height * 0.3f)
                {
                    coulisse.AnimationToDestroy();
                }
                else
                {
                    coulisse.transform.GetComponent<GeneralCoulisseHandlerDrag>().ReturnToOriginLayer();
                }
            }
            else
            {
                coulisse.transform.GetComponent<GeneralCoulisseHandlerDrag>().ReturnToOriginLayer();
            }
        }

        /// <summary>
        /// Dropping a template coulisse fully above the panel creates a real GeneralCoulisseHandler
        /// from the template's prefab at the drop point. The new coulisse is parented with the
        /// balloons, so at least one BalloonObject must exist under this field. Its zoom and drag
        /// flags copy the current magnifier and lock state.
        /// </summary>
        public void OnDummyCoulisseDragEnd(DummyGeneralCoulisseHandler coulisse)
        {
            if (_coulissesPanel.TopBorderCoordinate < coulisse.BottomBorderCoordinate)
            {
                var newCoulisse = UnityEngine.Object.Instantiate( Resources.Load<GameObject>(coulisse.prefabPath) );
                var newGeneralCoulisse = newCoulisse.AddComponent<GeneralCoulisseHandler>();

                newGeneralCoulisse.Initialize(new Dictionary<string, object>());
                newGeneralCoulisse.SetParent( GetComponentInChildren<BalloonObject>().transform.parent );

                newCoulisse.transform.position = coulisse.transform.position;

                if (_createCoulisseSound == null) _createCoulisseSound = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Coulisse/drag-on-playfield");
                SoundManager.instance.playSingleSound(_createCoulisseSound);

                newGeneralCoulisse.ZoomInOnClick = _coulissesPanel.MagnifierPlus.IsBlink;
                newGeneralCoulisse.ZoomOutOnClick = _coulissesPanel.MagnifierMinus.IsBlink;
                newGeneralCoulisse.Dragable = _coulissesPanel.Lock.Locked == false &&
                                                                           _coulissesPanel.MagnifierPlus.IsBlink == false &&
                                                                           _coulissesPanel.MagnifierMinus.IsBlink == false;
            }
        }

        /// <summary>
        /// Places or returns a rule-F dummy destination coulisse. It is first removed from any
        /// destination. If its horizontal centre lies right of the destinations panel's left edge,
        /// it flies home. Example: right edge 5 and width 2 give a centre of 4; with the panel's
        /// left edge at 3.5 it goes home. Otherwise it snaps to the nearest destination node within
        /// 2.5 units, pushing out an unlocked occupant.
        /// </summary>
        public void OnDummyDestinationCoulisseDragEnd(DummyDestinationCoulisse coulisse)
        {
             _repreEngine.ClearDummyFromDestinations(coulisse);
             
			if (coulisse.RightBorderCoordinate - coulisse.Width / 2f > _destinationsPanel.LeftBorderCoordinate)
			{   
                coulisse.BackToHome();
            }
            else
            {
                coulisse.SendToField();

                var destNode = _repreEngine.GetNearestNode<DestinationNode>(coulisse.transform.position, 2.50f);
               
                if (destNode != null) {

                    // podmienka 1 - ak v dest node uz niekto je, a ....
                    if (destNode.DummyCoulisse != null && !(destNode.DummyCoulisse).Dragable) { return; }

                    if (destNode.DummyCoulisse != null && destNode.DummyCoulisse != coulisse)
                    {
                        destNode.DummyCoulisse.AnimationCollapseAndFlyHome();
                        SoundManager.instance.playSingleSound(_pushOutCoulisseSound);
                    }

                    // When the coulisse straddles the node's route midpoint both vertically and
                    // horizontally, it is lifted so its pivot sits 0.05 above that point.
                    if (coulisse.transform.position.y < destNode.middleRouteXY.y && 
                        coulisse.TopBorderCoordinate > destNode.middleRouteXY.y && 
                        coulisse.LeftBorderCoordinate < destNode.middleRouteXY.x &&
                        coulisse.RightBorderCoordinate > destNode.middleRouteXY.x)
                    {
                        var pozition = coulisse.transform.position;
                        pozition.y = destNode.middleRouteXY.y + 0.05f;
                        coulisse.transform.position = pozition;
                    }

                    var ellipse =  UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Textures/ColoredCrossroads/Ellipse/prefab")).GetComponent<Transform>();
                    // The ellipse marker is drawn at the node's midpoint with z 10.
                    ellipse.position = new Vector3(destNode.middleRouteXY.x, destNode.middleRouteXY.y, 10);

                    SoundManager.instance.playSingleSound(_addCoulisseAtNodeSound);

                    destNode.DummyCoulisse = coulisse;
                    destNode.namePrefixCoulisse = coulisse.PrefixName;                    
                }
            }
    }

        /// <summary>
        /// Ends a spade drag. The nearest node with a mole hill to the spade's position gets its
        /// hill buried, the spade moves to that node's midpoint at the hill's z, and the node's
        /// hill reference is cleared. With no such node the spade returns home.
        /// </summary>
        public void MoleSpadeDragEnd()
        {
            var pozition = _stuffPanel.MoleHomeHill.Spade.Position;
            var nearestNode = _repreEngine.GetNearestNodeWithMoleHill(pozition);

            if (nearestNode != null)
            {
                nearestNode.moleHill.ToBury();
                
                var newPozition = new Vector3(nearestNode.middleRouteXY.x, 
                                              nearestNode.middleRouteXY.y,
                                              nearestNode.moleHill.transform.position.z);

                _stuffPanel.MoleHomeHill.Spade.StartToBury(newPozition);
                nearestNode.moleHill = null;
            }
            else 
            {
                _stuffPanel.MoleHomeHill.Spade.BackToHome();
            }
        }

        /// <summary>
        /// The mole faces the other way when its home sits right of x = 0. When the home is dropped
        /// back onto the ejected stuff panel, it is returned there and every mole hill is removed.
        /// </summary>
        public void MoleHomeHillDragEnd()
        {
            _stuffPanel.MoleHomeHill.Mole.HorizontalFlip = _stuffPanel.MoleHomeHill.transform.position.x > 0;

            if (_stuffPanel.Ejected)
            {
                if (_stuffPanel.MoleHomeHill.GetComponent<Collider2D>().bounds.min.y < _stuffPanel.TopBorderCoordinate)
                {
                    _stuffPanel.MoleHomeHillDropped();
                    _repreEngine.DestroyAllMoleHills();
                }
            }
        }

        /// <summary>
        /// Spawns a hill at the node's route midpoint and records it on the node. The z value is
        /// the node's y, so hills lower on screen get smaller z. The cast assumes an inside node,
        /// which MoleDragEnd ensures by excluding destination and crossroad nodes.
        /// </summary>
        public void CreateMoleHill(Node node)
        {
            var prefab = Resources.Load<GameObject>("Textures/ColoredCrossroads/Mole/Hill");
            var pozition = new Vector3(node.middleRouteXY.x, node.middleRouteXY.y, node.middleRouteXY.y);
            var hill =  UnityEngine.Object.Instantiate(prefab).GetComponent<Hill>();
            hill.Initialize(pozition);

            ((InsideNode)node).moleHill = hill;
        }

        /// <summary>
        /// Resumes after a mole-hill stop. The representation engine returns the tick to continue
        /// from, and Thomas heads back to the last crossroad end node he visited. The step that led
        /// toward the hill is removed from history and from the route panel. The state remains
        /// OtherProcess from ThomasStoppedBeforeMoleHill.
        /// </summary>
        public void StartThomasWalkFromMoleHill()
        {
            _timeTick = _repreEngine.StartThomasWalkFromMoleHill();
            _gotoNodeName = _repreEngine.LastVisitedCrossEndNode;
            _thomas.StartWalking();

            _thomas.PlaySimpleSound("ach-bad");

            _historySteps.Pop();
            _routePanel.RemoveLastCommand();
        }

        /// <summary>
        /// The mole runs to the blocked node's midpoint while Thomas stands still, and the
        /// walk-back starts 6 s later.
        /// </summary>
        public void ThomasStoppedBeforeMoleHill(string nodeName)
        {
            var mole = _stuffPanel.MoleHomeHill.Mole;
            var node = _repreEngine.getNodeByName(nodeName);

            mole.StartToStopThomas(node.middleRouteXY);
            _thomas.StandUp(false);
            _gameState = GameState.OtherProcess;

            Invoke("StartThomasWalkFromMoleHill", 6.0f); // Toto je presne propocitane tak, aby Thomas naraz eventne prvemu sitku pri stope figurky..
        }

        /// <summary>
        /// Same walk-back as after a mole hill, but without the sound and with the state set to
        /// Walking.
        /// </summary>
        public void ThomasReturnFromFootbridge()
        {
            _timeTick = _repreEngine.StartThomasWalkFromMoleHill();
            _gotoNodeName = _repreEngine.LastVisitedCrossEndNode;
            _thomas.StartWalking();
            _gameState = GameState.Walking;

            _historySteps.Pop();
            _routePanel.RemoveLastCommand();
        }

        /// <summary>
        /// Ends a mole drag. The nearest node within 0.75 units is used, and refusals are checked
        /// in order: busy game state, no node, destination node, crossroad node, bridge,
        /// footbridge, existing hill. The first one that applies decides the mole's remark. Only a
        /// plain inside node without a hill gets a new hill.
        /// </summary>
        public void MoleDragEnd()
        {
            var mole = _stuffPanel.MoleHomeHill.Mole;
            var node = _repreEngine.GetNearestNode<Node>(mole.Position, 0.75f);

            if (_gameState != GameState.OnIdle && _gameState != GameState.Walking) {
                mole.ToTalk("not-now");
				return;
			}

			if (node == null)
			{
				mole.ToTalk("no-so-far-from-path");
			}
			else if ( node is DestinationNode ) {
				mole.ToTalk("no-on-endroute");
			}
			else if ( node is CrossroadNode ) {
				mole.ToTalk("no-on-crossing");
			}
            else if (node.GetBridgeType != BridgeTypeE.None)
            {
                mole.ToTalk("no-on-bridge");
            }
            else if (node.GetFootBridgeName != null)
            {
                mole.ToTalk("no-on-footbridge");
            }
            else if (((InsideNode)node).moleHill != null)
            {
                mole.ToTalk("here-is-hill-already");
            }
            else 
            {
                mole.DigHill(node.middleRouteXY);
                CreateMoleHill(node);
            }
        }

        /// <summary>
        /// The owl speaks, and a hand icon is placed 0.75 right and 0.25 below the owl's home with
        /// sorting order 9, so clicking it can end the owl's task.
        /// </summary>
        void _StartOwlTalking()
        {
            _stuffPanel.OwlHome.Owl.StartTalkingBeforeThomas();

            var prefabHand = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Textures/ColoredCrossroads/HandIcon/prefab"));
            var hand = prefabHand.GetComponentInChildren<MonoSpriteHandler>();
                    
            var posHand = _stuffPanel.OwlHome.transform.position;
            posHand.x += 0.75f;
            posHand.y -= 0.25f;
            hand.transform.parent.position = posHand;

            hand.transform.parent.parent = this.transform;

            hand.SortingOrder = 9;
            hand.Interactable = true;

            hand.Hide();
            hand.Invoke("Show", 4.0f); // thomas bude hovori 4 sekundy
        }

        /// <summary>
        /// Stops Thomas before an owl port. If the owl already sits there, Thomas speaks and the
        /// owl answers 2 s later. Otherwise Thomas waits idle until the "owl-landed-on-port"
        /// message starts the conversation.
        /// </summary>
        public void ThomasStoppedBeforeOwlPort()
        {
            _gotoNodeName = null;
            _gameState = GameState.OnIdle;
            _thomas.StandUp(false);

            if (_stuffPanel.OwlHome.Owl.IsStayOnPort)
            {
                _thomas.StartTalkingBeforeOwl();
                Invoke("_StartOwlTalking", 2.0f);
            }
        }

        /// <summary>
        /// Starts the conversation when the owl lands while Thomas is already waiting. Thomas
        /// speaks first, and the owl follows 2 s later.
        /// </summary>
        public void OwlLandedBeforeThomas()
        {
            //thomas will start talking about owl
            _thomas.StartTalkingBeforeOwl();
            Invoke("_StartOwlTalking", 2.0f);
        }

        /// <summary>
        /// Ends the owl's task: owl markers are cleared from the nodes, the owl's bubble goes, the
        /// owl flies home and any hand icon is destroyed. The owl's return ("owl-landing-at-home")
        /// then resumes Thomas's walk.
        /// </summary>
        public void ClickOnOwlAfterTask()
        {
            _repreEngine.SetFalseOwlInNodes();
            _stuffPanel.OwlHome.Owl.DestroyBubbleWithText();
            _stuffPanel.OwlHome.Owl.StartFlyBackToHome();

            var hand = GetComponentInChildren<HandIconClick>();
            if (hand != null) { Destroy(hand.gameObject); }
        }

        /// <summary>
        /// Tried only on a walk's tick 0 and never during a reverse walk or without an owl home.
        /// _owlFlyManager decides whether this walk launches the owl. When a port position exists,
        /// the owl flies there, FlyNextStep is cleared, and a transparent rectangle is added whose
        /// clicks arrive as "owl-transparent-rect-click".
        /// </summary>
        public void TryOwlToFly()
        {   
            if (_stuffPanel.OwlHome == null) { return; }
            if (_thomas.WalkReverse) { return; }

            if (!_owlFlyManager.TryToFlyNow()) { return; }
            var portPozition = _repreEngine.GetOwlPortPosition();

            if (portPozition.HasValue)
            {
                _owlFlyManager.FlyNextStep = false;

                _stuffPanel.OwlHome.Owl.StartFlyOnPosition((Vector2)portPozition);
                var prefabTransparentRect = Resources.Load<GameObject>("Textures/ColoredCrossroads/Owl/TransparentRect/rectangle");
                _owlTransparentRect = UnityEngine.Object.Instantiate(prefabTransparentRect);
                _owlTransparentRect.transform.parent = this.transform;
            }
        }

        /// <summary>
        /// The owl home faces the other way right of x = 0. Dropping it onto the ejected stuff
        /// panel returns it there.
        /// </summary>
        public void OwlDragEnd()
        {
            _stuffPanel.OwlHome.HorizontalFlip = _stuffPanel.OwlHome.transform.position.x > 0;

            if (_stuffPanel.Ejected) {
                if (_stuffPanel.OwlHome.GetComponent<Collider2D>().bounds.min.y < _stuffPanel.TopBorderCoordinate)
                {
                    _stuffPanel.OwlDropped();
                }
            }
        }

        /// <summary>
        /// Dropping the dovecote onto the ejected stuff panel returns it there.
        /// </summary>
        public void DovecoteDragEnd()
        {
            if (_stuffPanel.Ejected) {
                if (_stuffPanel.Dovecote.GetComponent<Collider2D>().bounds.min.y < _stuffPanel.TopBorderCoordinate)
                {
                    _stuffPanel.DovecoteDropped();
                }
            }
        }

        /// <summary>
        /// Dispatches every registered message name. Drag-end messages pass their sender through
        /// "as", which yields null for a sender of another type. Unknown names are ignored.
        /// </summary>
        public void OnMessage(string messageName, string messageCommand, MonoHandler monoHandler)
        {
            switch (messageName)
            {
                case "command-panel-button":       
                    ClickOnCommandPanelButton(messageCommand);
                    break;

                case "route-panel-button":
                    ClickOnRoutePanelButton(messageCommand);
                    break;

                case "on-thomas-click":
                    ClickOnThomas();
                    break;

                case "unfreeze-mouse-events":
                    UnFreezeMouseEvents();
                    break;

                case "speed-stick-click":
                    // Any command other than "ON" counts as off.
                    if (messageCommand == "ON"){
                        _timer.TicksPerSecond = FastTickPerSeconds;
                        _thomas.SetWalkingFast();
                    }
                    else
                    {
                        _timer.TicksPerSecond = SlowTickPerSeconds;
                        _thomas.SetWalkingNormal();
                    }
                    break;

                case "dummy-destination-coulisse-drag-end":
                    OnDummyDestinationCoulisseDragEnd(monoHandler as DummyDestinationCoulisse);
                    break;

                case "general-coulisse-drag-end":
                    OnCoulisseDragEnd(monoHandler as GeneralCoulisseHandler);
                    break;

                case "dummy-coulisse-drag-end":
                    OnDummyCoulisseDragEnd(monoHandler as DummyGeneralCoulisseHandler);
                    break;

                case "magnifier-click":
                    // Zoom flags follow the blinking magnifiers, and dragging is disabled while
                    // either magnifier blinks. The lock state is not read here.
                    foreach (var coulisse in GetComponentsInChildren<GeneralCoulisseHandler>())
                    {
                        coulisse.ZoomInOnClick = _coulissesPanel.MagnifierPlus.IsBlink;
                        coulisse.ZoomOutOnClick = _coulissesPanel.MagnifierMinus.IsBlink;
                        coulisse.Dragable = !_coulissesPanel.MagnifierMinus.IsBlink && !_coulissesPanel.MagnifierPlus.IsBlink; 
                    }
                    break;

                case "lock-click":
                    // Locking turns zoom off and disables dragging. Unlocking enables dragging and
                    // plays the unlock animation on each coulisse.
                    foreach (var coulisse in GetComponentsInChildren<GeneralCoulisseHandler>())
                    {
                        coulisse.ZoomInOnClick = false;
                        coulisse.ZoomOutOnClick = false;
                        coulisse.Dragable = !_coulissesPanel.Lock.Locked;
                        if (coulisse.Dragable == true)
                            coulisse.AnimationToUnlocked();
                    }
                    break;

                case "dovecote-drag-end":
                    DovecoteDragEnd();
                    break;

                case "pigeons-stop-flying":
                    SetRouteCommandAfterPigeons(messageCommand);
                    break;
                    
                case "mole-homehill-drag-end":
                    MoleHomeHillDragEnd();
                    break;

                case "mole-spade-drag-end":
                    MoleSpadeDragEnd();
                    break;

                case "mole-drag-end":
                    MoleDragEnd();
                    break;

                case "owl-drag-end":
                    OwlDragEnd();
                    break;

                 case "owl-transparent-rect-click":
                    
                    // ak je mouse pointer nad sovou a bola by fnc podmienka splnena - spusti sa Thomas Owl Talking - owl bude stat, a otazka ohladom hry
                    if (_stuffPanel.OwlHome.Owl.IsStayOnPort && _thomas.IsOnIdle())
					{
						//check if click is owl (is stay on port)
						var mousePozition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
						var owlPoz = (Vector2)_stuffPanel.OwlHome.Owl.transform.position;
						owlPoz.y += 0.4f; // normally is 0.24f but i declare 0.4f to cover complete hercule (with his head)
						
						if (Vector2.Distance(mousePozition, owlPoz) < 0.45f ) // this is responsive range of owl's "body"
						{
							_thomas.StartTalkingBeforeOwl();
							Invoke("_StartOwlTalking", 2.0f);
						}
						
					}


                    // The second check is independent of the first. While the owl shows a bubble,
                    // a click within 0.45 of the owl or within 0.65 of a point 0.5 above its home
                    // ends the owl's task.
                    if (_stuffPanel.OwlHome.Owl.ExistsTextBubble){
                        var mousePozition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        var homePoz = (Vector2)_stuffPanel.OwlHome.transform.position;
                        homePoz.y += 0.5f;

                        var owlPoz = (Vector2)_stuffPanel.OwlHome.Owl.transform.position;
                        owlPoz.y += 0.4f; // normally is 0.24f but i declare 0.4f to cover complete hercule (with his head)
                        
                        if (Vector2.Distance(mousePozition, owlPoz) < 0.45f || 
                            Vector2.Distance(mousePozition, homePoz) < 0.65f  )  // this is responsive range of owl's "body"
                        {
                            ClickOnOwlAfterTask();
                        }
                    }
                    break;

                case "owl-landed-on-port":
                    // The owl faces Thomas. If he is still walking, the conversation waits until
                    // ThomasStoppedBeforeOwlPort.
                    _stuffPanel.OwlHome.Owl.HorizontalFlip = _stuffPanel.OwlHome.Owl.transform.position.x > _thomas.transform.position.x;
                    if (!_thomas.IsWalking())
                        OwlLandedBeforeThomas();
                    break;

                case "owl-landing-at-home":
                    
                    // Removes the click-catching rectangle from TryOwlToFly, then resumes walking
                    // toward the target the representation engine kept.
                    Destroy(_owlTransparentRect.gameObject);

                    _gotoNodeName = _repreEngine.ActualGoToNodeName;
                    _gameState = GameState.Walking;
                    _thomas.StartWalking();

                    break;
                    

                case "tab-caravan-clicked":
                    ClickOnCaravanTab();
                    break;

                case "caravan-to-hide":
                    CaravanToHide();
                    break;

                case "caravan-back-to-menu":
                    CaravanBackToMenu();
                    break;

                case "caravan-parrot-next-map":
                    // Marking the settings changed makes CaravanToHide reload the scene instead of
                    // just closing the overlay.
                    _caravan.wasChangeSettings = true;

                    int mapLevel = GlobalData.instance.GetItem<int>("map-level");
                    // Levels cycle from 1 to 5: level 3 becomes 4 and level 5 wraps to 1.
                    // _viewLevelHandler must exist, as it does while the caravan is open.
                    mapLevel = mapLevel >= 5 ? 1:mapLevel+1;
                    GlobalData.instance.SetItem<int>("map-level", mapLevel);
                    
                    _viewLevelHandler.SetNextLevel();
                    break;

                case "caravan-poster-change-rule":
                    _caravan.wasChangeSettings = true;

                    // Unrecognised commands, including "A", leave rule A. The rule is stored both
                    // as "map-rule" and in a new caravan dictionary, so the next Awake and the
                    // caravan agree on it.
                    var playRule = PlayRules.A;
                    switch (messageCommand)
                    {
                        case "B":
                            playRule = PlayRules.B;
                            break;
                        case "C":
                            playRule = PlayRules.C;
                            break;
                        case "D":
                            playRule = PlayRules.D;
                            break;
                        case "E":
                            playRule = PlayRules.E;
                            break;
                        case "F":
                            playRule = PlayRules.F;
                            break;
                    }
                    GlobalData.instance.SetItem<PlayRules>("map-rule", playRule);

                    // do Global Data zapisat hodnotu enum PlayRule do caravan ako je v menu
                    var caravanDict = new Dictionary<string, object>();
                    caravanDict["map-rule"] = playRule;
                    GlobalData.instance.SetItem<IDictionary>("caravan", caravanDict );

                    break;

                case "create-menu":
                    // Switches to the "Menu" scene at once, without the caravan's delays.
                    SceneManager.LoadScene("Menu");
                    break;
            }
        }
    }
}
