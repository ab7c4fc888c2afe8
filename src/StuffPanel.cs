/*
 * A tray of draggable items that slides between y -6.8, hidden, and y -5.2, shown, when its tab is
 * clicked. Ejecting spawns a dummy for each StuffType in the list. Dropping a dummy with its
 * collider fully above the tray's top edge replaces it with the real object at the dummy's
 * position, under the tray's parent. Any other drop sends the dummy back home. The Dropped methods
 * destroy a real object and bring back its dummy. Because each Create*Dummy returns early while
 * the real object exists, each kind shows either a dummy or its real object, not both. Message
 * handlers are registered in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
using Common.Messages;
using Common.UserInput;

namespace ColoredCrossroads
{
    public class StuffPanel : MonoSpriteHandler, IMessageReciever, IUserInputConsumer
    {
        private string _panelPath;
        private StuffPanelTab _tab;
        private List<StuffType> _stuffList;

        private float _hidePositionY = -6.8f;
        private float _showPositionY = -5.2f;

        private bool _ejected = false;

        // sound
        private AudioClip ejectAudio;
        private AudioClip reejectAudio;


        // Mole
        private HomeHill _moleHomeHill;
        private HomeHill_Dummy _moleHomeHillDummmy;

        // Owl
        private OwlHome _owlHome;
        private OwlHome_Dummy _owlHomeDummy;

        // Pigeons
        private Dovecote _dovecote;
        private Dovecote_Dummy _dovecoteDummy;

        // INIT!

        // Initialize
        // in some way like imitating a awake, but better tailored to our needs
        public void Initialize(string worldName, int panelSortingOrder, List<StuffType> stuffList)
        {
            // destory all children left
            foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
            {
                // GetComponentsInChildren also returns this panel's own transform. IsChildOf is
                // true for the panel itself, so the panel is skipped and only its children are
                // destroyed.
                if (!(gameObject.transform.IsChildOf(child.transform)))
                {
                    Destroy(child.gameObject);
                }
            }

            _stuffList = stuffList;

            SortingOrder = panelSortingOrder;

            _panelPath = "Textures/" + "ColoredCrossroads/" + worldName + "/Panel/Stuff";
            // The tray starts hidden; Eject slides it up from this y.
            transform.position = new Vector3(0, _hidePositionY, 0);

            ejectAudio = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Panel/eject");
            reejectAudio = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Panel/reeject");

            string src = _panelPath + "/background";
            Sprite spriteToSet = Resources.Load<Sprite>(src);
            SetSprite(spriteToSet);
            CheckAndAddComponent<BoxCollider2D>();
            

            // The tab is created in Initialize and kept through ClearPanel, so the tray can always
            // be toggled.
            _tab = new GameObject().AddComponent<StuffPanelTab>();
            _tab.SetParent(transform); // I'm the father until I say I'm not ;)
            _tab.Initialize(worldName, panelSortingOrder);
        }

        public override void Awake()
        {
            base.Awake();

            SetName("StuffPanel");

            SortingLayer = "Panel";

            _moleHomeHill = null;
            _moleHomeHillDummmy = null;

            _owlHome = null;
            _owlHomeDummy = null;

            _dovecote = null;
            _dovecoteDummy = null;

            string src =  _panelPath + "/background";
            Sprite spriteToSet = Resources.Load<Sprite>(src);
            SetSprite(spriteToSet);
        }

        public void Start()
        {
            // A dummy's drag end and the tab click reach this panel only as messages, handled in
            // OnMessage.
            MessagesManager.instance.RegisterMessageReciever("DovecoteDummy-OnDragEnd", this);

            MessagesManager.instance.RegisterMessageReciever("MoleDummy-OnDragEnd", this);

            MessagesManager.instance.RegisterMessageReciever("OwlDummy-OnDragEnd", this);

            MessagesManager.instance.RegisterMessageReciever("StuffPanel-tab-click", this);
        }

        // the number, till which stuff can be dragged out
        public float TopBorderCoordinate
        {
            get
            {
                // Centre y plus half the sprite's world height. Shown at y -5.2 with a sprite 2
                // units high, the border is -4.2.
                return transform.position.y + GetSpriteRenderer().bounds.size.y / 2;
            }
        }

        // Pigeons

        private void CreateDovecote()
        {
            string srcDovecote =  "Textures/" + "ColoredCrossroads/" + "Pigeons/Dovecote/dovecote";

            GameObject dovecoteObject = GameObject.Instantiate((GameObject)Resources.Load(srcDovecote));
            _dovecote = dovecoteObject.GetComponent<Dovecote>();

            // The real dovecote appears where the dummy was dropped and is parented outside the
            // tray, so sliding the tray or ClearPanel leaves it alone.
            _dovecote.Initialize(_dovecoteDummy.transform.position);

            _dovecote.SetParent(transform.parent);
        }

        private void CreateDummyDovecote()
        {
            if(_dovecote != null)
            {
                return;
            }
            string srcDummyDovecote = "Textures/" + "ColoredCrossroads/" + "Pigeons/Dovecote/dovecote-dummy";

            GameObject homeDummyObject = GameObject.Instantiate((GameObject)Resources.Load(srcDummyDovecote));
            _dovecoteDummy = homeDummyObject.GetComponent<Dovecote_Dummy>();
            _dovecoteDummy.SetParent(transform);
            _dovecoteDummy.Initialize();
        }

        private void DummyDovecoteOnDragEnd()
        {
            // If the collider's bottom is still below the tray's top edge, the drop counts as
            // inside the tray and the dummy snaps back.
            if (_dovecoteDummy.GetComponent<Collider2D>().bounds.min.y < TopBorderCoordinate)
            {
                _dovecoteDummy.GotoHomePosition();

                return;
            }

            // spawn dovecote
            CreateDovecote();

            // destroy dummy
            Destroy(_dovecoteDummy.gameObject);
        }

        /// <summary>
        /// Expects a real dovecote to exist; it is destroyed and a fresh dummy appears at its home
        /// spot.
        /// </summary>
        public void DovecoteDropped()
        {
            Destroy(_dovecote.gameObject);
            _dovecote = null;

            //dummy
            CreateDummyDovecote();
        }

        public Dovecote Dovecote
        {
            get
            {
                return _dovecote;
            }
        }

        // Mole

        private void CreateMoleHomeHill()
        {
            string srcHomeHill = "Textures/" + "ColoredCrossroads/" + "Mole/HomeHill";

            GameObject homeHillObject = GameObject.Instantiate((GameObject)Resources.Load(srcHomeHill));
            _moleHomeHill = homeHillObject.GetComponent<HomeHill>();

            _moleHomeHill.Initialize(_moleHomeHillDummmy.transform.position);

            _moleHomeHill.SetParent(transform.parent);
        }

        private void CreateDummyMoleHomeHill()
        {
            if(_moleHomeHill != null)
            {
                return;
            }
            string srcDummyHomeHill = "Textures/" + "ColoredCrossroads/" + "Mole/HomeHill-dummy";

            GameObject homeDummyObject = GameObject.Instantiate((GameObject)Resources.Load(srcDummyHomeHill));
            _moleHomeHillDummmy = homeDummyObject.GetComponent<HomeHill_Dummy>();
            _moleHomeHillDummmy.SetParent(transform);
            _moleHomeHillDummmy.Initialize();
        }

        public void DummyMoleOnDragEnd()
        {
            if (_moleHomeHillDummmy.GetComponent<Collider2D>().bounds.min.y < TopBorderCoordinate)
            {
                _moleHomeHillDummmy.GotoHomePosition();

                return;
            }

            // spawn homehill
            CreateMoleHomeHill();

            // A mole dropped right of x = 0 is flipped horizontally; at x = 0 or further left it
            // is not.
            _moleHomeHill.Mole.HorizontalFlip = _moleHomeHill.transform.position.x > 0;

            // destroy dummy
            Destroy(_moleHomeHillDummmy.gameObject);
        }

        public void MoleHomeHillDropped()
        {
            Destroy(_moleHomeHill.gameObject);
            _moleHomeHill = null;

            // dummy
            CreateDummyMoleHomeHill();
        }

        public HomeHill MoleHomeHill
        {
            get
            {
                return _moleHomeHill;
            }
        }

        // Owl!

        private void CreateOwlHome()
        {
            string srcOwlHome = "Textures/" + "ColoredCrossroads/" + "Owl/OwlHome";

            GameObject owlHomeObject = GameObject.Instantiate((GameObject)Resources.Load(srcOwlHome));
            _owlHome = owlHomeObject.GetComponent<OwlHome>();

            _owlHome.Initialize(_owlHomeDummy.transform.position);

            _owlHome.SetParent(transform.parent);
        }

        private void CreateOwlHomeDummy()
        {
            if(_owlHome != null)
            {
                 return;
            }
                
            string srcDummyOwlHome = "Textures/" + "ColoredCrossroads/" + "Owl/OwlHome-dummy";

            GameObject homeDummyObject = GameObject.Instantiate((GameObject)Resources.Load(srcDummyOwlHome));
            _owlHomeDummy = homeDummyObject.GetComponent<OwlHome_Dummy>();
            _owlHomeDummy.SetParent(transform);
            _owlHomeDummy.Initialize();
        }

        public void DummyOwlOnDragEnd()
        {
            if (_owlHomeDummy.GetComponent<Collider2D>().bounds.min.y < TopBorderCoordinate)
            {
                _owlHomeDummy.GotoHomePosition();

                return;
            }

            // spawn owl home
            CreateOwlHome();

            // Same side rule as the mole: flip when the owl home lands at x > 0.
            _owlHome.HorizontalFlip = _owlHome.transform.position.x > 0;

            // destroy dummy
            Destroy(_owlHomeDummy.gameObject);
        }

        public void OwlDropped()
        {
            Destroy(_owlHome.gameObject);
            _owlHome = null;

            // dummy
            CreateOwlHomeDummy();
        }

        public OwlHome OwlHome
        {
            get
            {
                return _owlHome;
            }
        }

        //Panelstuff

        private void ClearPanel()
        {
            // destory all children left
            foreach (Transform child in gameObject.GetComponentsInChildren<Transform>())
            {
                // Destroys everything under the tray except the tray itself, its tab and its
                // ancestors; the real objects live under the tray's parent and are kept.
                if (transform != child && !(_tab.transform == child.transform) && !(gameObject.transform.IsChildOf(child.transform)))
                {
                    Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Each StuffType present in the list gets one dummy, and the Create*Dummy guards skip
        /// kinds whose real object is already placed.
        /// </summary>
        private void LoadPanel()
        {
            // fill panel with all elements
            if (_stuffList.Contains(StuffType.Mole))
            {
                CreateDummyMoleHomeHill();
            }
            if (_stuffList.Contains(StuffType.Owl))
            {
                CreateOwlHomeDummy();
            }
            if (_stuffList.Contains(StuffType.Pigeons))
            {
                CreateDummyDovecote();
            }
        }

        public void Eject()
        {
            // z -1 while shown; _MoveDown puts it back to 0 on arrival.
            transform.position = new Vector3(transform.position.x, transform.position.y, -1);

            SoundManager.instance.playSingleSound(ejectAudio, 1f);
            
            LoadPanel();
            
            // The dummies are created before the slide starts, so they rise together with the
            // tray.
            InvokeRepeating("_MoveUp", 0.1f, 0.05f);
        }

        private void _MoveUp()
        {
            transform.localPosition += new Vector3(0.0f, 0.2f, 0.0f);

            // Rising 0.2 every 0.05 s from -6.8, the tray reaches -5.2 after eight steps, which is
            // not yet above -5.2. The ninth step reaches -5.0 and it snaps back to exactly -5.2.
            if (transform.localPosition.y > _showPositionY)
            {
                CancelInvoke("_MoveUp");

                transform.localPosition = new Vector3(0f, _showPositionY, -1);
                _ejected = true;
            }
        }

        private void _MoveDown()
        {
            transform.localPosition += new Vector3(0.0f, -0.2f, 0.0f);

            // The mirror image: the ninth step reaches -7.0 and it snaps to -6.8; the dummies are
            // cleared only once the tray is fully hidden.
            if (transform.localPosition.y < _hidePositionY)
            {
                CancelInvoke("_MoveDown");

                transform.localPosition = new Vector3(0, _hidePositionY, 0);
                _ejected = false;

                ClearPanel();
            }
        }

        public void ReEject()
        {
            SoundManager.instance.playSingleSound(reejectAudio, 1f);

            InvokeRepeating("_MoveDown", 0.1f, 0.05f);
        }

        public bool Ejected
        {
            get
            {
                return _ejected;
            }
        }

        // MESSAGES

        // On Message
        public void OnMessage(string messageName, string messageCommand, MonoHandler monoHandler)
        {
            // The message names are checked one after another, and each is routed to its own
            // handler.
            if(messageName == "MoleDummy-OnDragEnd")
            {
                DummyMoleOnDragEnd();
            }
            if(messageName == "OwlDummy-OnDragEnd")
            {
                DummyOwlOnDragEnd();
            }
            if(messageName == "DovecoteDummy-OnDragEnd")
            {
                DummyDovecoteOnDragEnd();
            }
            if(messageName == "StuffPanel-tab-click")
            {
                // A tab click toggles: out when hidden, back in when shown; _ejected changes only
                // when a slide ends, so a click while the tray slides is ignored.
                if(IsInvoking("_MoveUp") || IsInvoking("_MoveDown"))
                {
                    return;
                }
                if(_ejected)
                {
                    ReEject();

                    return;
                }
                Eject();
            }
        }

        // USER INPUT

        // Click
        public void OnClickDown()
        {
        }

        /// <summary>
        /// The tray itself ignores clicks; only its tab reacts, through its own OnClickDown.
        /// </summary>
        public void OnClickUp()
        {
        }

        // this class doesn't "relay" clicks
        public bool RelayClick
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
    }
}
