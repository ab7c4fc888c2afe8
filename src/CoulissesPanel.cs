/*
 * Slides a bottom panel between a hidden and a shown height when its tab is clicked, and hosts two
 * zoom magnifiers, a lock and two arrows that scroll a row of coulisses sideways. Initialize must
 * run before the first Eject, which builds the controls and lays out the coulisses from the
 * config. Control input reaches the panel as messages registered in Start and handled in
 * OnMessage. Repeating invokes drive the slide and scroll animations, and magnifier and lock
 * messages are re-broadcast under names without the "-0" suffix.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Common.Messages;
using Common.UserInput;

namespace ColoredCrossroads
{
    public class CoulissesPanel: MonoSpriteHandler, IMessageReciever, IUserInputConsumer
    {
        /// <summary>
        /// Resource folder for this world's panel sprites; Initialize sets it and LoadPanel needs
        /// it, so Initialize must run before the first Eject.
        /// </summary>
        private string _panelPath;

        /// <summary>
        /// World Y of the panel when hidden and when shown. The slide moves 0.2 per tick, so going
        /// up takes 9 ticks: -6.86 + 9 × 0.2 = -5.06 passes -5.15, and the panel then snaps to
        /// -5.15.
        /// </summary>
        private float _hidePositionY = -6.86f;
        private float _showPositionY = -5.15f;

        private CoulissesPanelTab _tab;

        private bool _ejected = false;
        private AudioClip ejectAudio;
        private AudioClip reejectAudio;

        /// <summary>
        /// LoadPanel builds the control panel and its children lazily, so they stay null before the
        /// first Eject, and the MagnifierPlus, MagnifierMinus and Lock properties return null until
        /// then.
        /// </summary>
        private MonoSpriteHandler _controlPanel;
        private MagnifierSpriteHandler _magnifierPlus;
        private MagnifierSpriteHandler _magnifierMinus;
        private LockHandler _lock;
        private ArrowHandler _arrowLeft;
        private ArrowHandler _arrowRight;

        private List<DummyGeneralCoulisseHandler> _coulisses;
        private IDictionary _dummyCoulissesConf;
        /// <summary>
        /// Step counter shared by both scroll animations. It is reset to 0 when a scroll finishes,
        /// so OnMessage ignores an arrow click while a scroll runs.
        /// </summary>
        private int _animationIndex = 0;

        /// <summary>
        /// Parent of every laid-out coulisse; the arrow animations move only this transform, so the
        /// whole row shifts together.
        /// </summary>
        private Transform _coulissesContainerTransform;

        /// <summary>
        /// Places the panel at the hidden height, loads its sounds and background, and adds a
        /// collider. It then creates the tab as a child, so the tab rides along when the panel
        /// slides.
        /// </summary>
        public void Initialize(string worldName, int panelSortingOrder, IDictionary dummyCoulissesConf)
        {
            _dummyCoulissesConf = dummyCoulissesConf;
            this.SortingOrder = panelSortingOrder;
            this._panelPath = "Textures/ColoredCrossroads/"+worldName+"/Panel/Coulisses";

            this.transform.position = new Vector3(0, _hidePositionY, 0f);

            ejectAudio = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Panel/eject");
            reejectAudio = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Panel/reeject");

            Sprite panelSprite = Resources.Load<Sprite>(this._panelPath+"/background");

            this.SetSprite(panelSprite);
            this.CheckAndAddComponent<BoxCollider2D>();

            _tab = new GameObject().AddComponent<CoulissesPanelTab>();
            _tab.SetParent(this.transform);
            _tab.Initialize(worldName, panelSortingOrder);
        }

        public override void Awake()
        {
            base.Awake();

            this.SetName("CoulissesPanel");
            this.SortingLayer = "Panel";

        }

        public void Start()
        {
            MessagesManager.instance.RegisterMessageReciever("magnifier-click-0", this);
            MessagesManager.instance.RegisterMessageReciever("lock-click-0", this);
            MessagesManager.instance.RegisterMessageReciever("arrow-click", this);
            MessagesManager.instance.RegisterMessageReciever("CoulissePanel-tab-click", this);
        }

        public float TopBorderCoordinate
        {
            get
            {
                // Top edge in world space is the centre Y plus half the rendered height; for
                // example, a centre at -6.86 with height 2 gives -5.86.
                return this.transform.position.y+this.GetSpriteRenderer().bounds.size.y/2;
            }
        }


        /// <summary>
        /// The body runs only while _controlPanel is still null, so the controls and coulisses are
        /// created once, at the start of the first Eject, before the panel rises.
        /// </summary>
        private void LoadPanel()
        {

            if (_controlPanel == null)
            {
                _controlPanel = new GameObject().AddComponent<MonoSpriteHandler>();
                Sprite contolPanelSprite = Resources.Load<Sprite>(this._panelPath+"/control-background");

                _controlPanel.SetName("ControlPanel");
                _controlPanel.SetSprite(contolPanelSprite);
                _controlPanel.SetParent(this.transform);
                // Child positions here are world coordinates set while the panel is still low;
                // after parenting they keep these offsets and move up with it.
                _controlPanel.transform.position = new Vector3(-7.03f, _hidePositionY, -0.1f);
                _controlPanel.SortingLayer = this.SortingLayer;
                _controlPanel.SortingOrder = this.SortingOrder + 1;

                _magnifierPlus = new GameObject().AddComponent<MagnifierSpriteHandler>();
                string magnifierPlusPath = this._panelPath+"/magnifier-plus";
                _magnifierPlus.InitializeSprites(magnifierPlusPath);
                _magnifierPlus.SetParent(_controlPanel.transform);
                _magnifierPlus.transform.position = new Vector3(-6.7f, -6.6f, 0f);
                _magnifierPlus.SortingOrder = this.SortingOrder + 2;

                _magnifierMinus = new GameObject().AddComponent<MagnifierSpriteHandler>();
                string magnifierMinusPath = this._panelPath+"/magnifier-minus";
                _magnifierMinus.InitializeSprites(magnifierMinusPath);
                _magnifierMinus.SetParent(_controlPanel.transform);
                _magnifierMinus.transform.position = new Vector3(-6.7f, -7.2f, 0f);
                _magnifierMinus.SortingOrder = this.SortingOrder + 3;

                _lock = new GameObject().AddComponent<LockHandler>();
                string lockPath = this._panelPath+"/lock";
                _lock.InitializeSprites(lockPath);
                _lock.SetParent(_controlPanel.transform);
                _lock.transform.position = new Vector3(-7.5f, -6.6f, 0f);
                _lock.SortingOrder = this.SortingOrder + 2;

                _arrowLeft = new GameObject().AddComponent<ArrowHandler>();
                string arrowLeftPath = this._panelPath+"/arrow-left";
                _arrowLeft.InitializeSprites(arrowLeftPath);
                _arrowLeft.SetParent(_controlPanel.transform);
                _arrowLeft.transform.position = new Vector3(-5.75f, _hidePositionY, 0f);
                _arrowLeft.SortingOrder = this.SortingOrder + 2;

                _arrowRight = new GameObject().AddComponent<ArrowHandler>();
                string arrowRightPath = this._panelPath+"/arrow-right";
                _arrowRight.InitializeSprites(arrowRightPath);
                _arrowRight.SetParent(_controlPanel.transform);
                _arrowRight.transform.position = new Vector3(7.6925f, _hidePositionY, 0f);
                _arrowRight.SortingOrder = this.SortingOrder + 2;

                LoadDummyCoulisses();

                this.CheckAndSetEnableForArrows();

            }
        }

        private void LoadDummyCoulisse(IDictionary configDict)
        {
            // Entries without a "prefab-reference" key are skipped, so they add no coulisse.
            string prefabReference = configDict.GetOrNull<string>("prefab-reference");

            if ( prefabReference != null )
            {
                GameObject coulisseGameObject = Object.Instantiate(Resources.Load<GameObject>(prefabReference));
                coulisseGameObject.AddComponent<DummyGeneralCoulisseHandler>();

                coulisseGameObject.transform.parent = this.transform;

                // The whole config dictionary goes to the first MonoHandler component found on the
                // instantiated prefab.
                coulisseGameObject.GetComponent<MonoHandler>().Initialize(configDict);
            }
        }


        public void LoadDummyCoulisses()
        {
            // The config must contain a "children" list, and each element is read as a dictionary.
            foreach(IDictionary configDict in _dummyCoulissesConf.GetOrThrow<IList>("children"))
            {
                LoadDummyCoulisse(configDict);
            }
            _coulisses = new List<DummyGeneralCoulisseHandler>();
            float firstX = -5.3f;
            _coulissesContainerTransform = new GameObject().transform;
            _coulissesContainerTransform.SetParent(this.transform);
            // Coulisses are laid out left to right from X -5.3 at bottom Y -7.55 with a 0.15 gap;
            // for example, widths 2 and 3 put left edges at -5.3 and -3.15, and the next one at
            // 0.0.
            foreach(DummyGeneralCoulisseHandler coulisse in this.GetComponentsInChildren<DummyGeneralCoulisseHandler>())
            {
                coulisse.SetLeftBottomOnPosition(new Vector2(firstX, -7.55f));
                firstX += coulisse.Width+0.15f;
                coulisse.SetParent(_coulissesContainerTransform);
                _coulisses.Add(coulisse);
            }
        }

        public void CheckAndSetEnableForArrows()
        {
            // The right arrow is enabled only when the first coulisse's left edge lies left of its
            // starting X of -5.3 by more than a small tolerance, meaning the row was scrolled
            // left. The left arrow is enabled while the last coulisse's right edge is beyond 7.45.
            // At least one coulisse is required, or the indexing throws.
            _arrowRight.Enabled = _coulisses[0].LeftBorderCoordinate < -5.3001;
            _arrowLeft.Enabled = _coulisses[_coulisses.Count-1].RightBorderCoordinate > 7.45;
        }

        public void Eject()
        {
            LoadPanel();
            // Z becomes -1 for the slide up and stays there while shown; _MoveDown puts it back to
            // 0.
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, -1f);
            SoundManager.instance.playSingleSound(ejectAudio, 1f);
            this.InvokeRepeating("_MoveUp", 0.1f, 0.05f);

        }

        private void _MoveUp()
        {
            // Each tick lifts the panel 0.2; once past the shown height it stops and snaps exactly
            // onto it, so no overshoot remains.
            this.transform.localPosition += new Vector3(0f, 0.2f, 0f);
            if (this.transform.localPosition.y > this._showPositionY)
            {
                this.CancelInvoke("_MoveUp");
                this.transform.localPosition = new Vector3(0f, this._showPositionY, -1f);
                _ejected = true;

                // Reaching the top unlocks a locked lock, plays its click and sends "lock-click-0"
                // ON as a lock press would; this panel receives that in OnMessage and enables the
                // magnifiers.
                if(_lock.Locked)
                {
                    _lock.Locked = false;
                    _lock.PlayClickSound();
                    MessagesManager.instance.SendMessageCommand("lock-click-0", "ON");

                }
            }
        }

        private void _MoveDown()
        {
            // Mirror of _MoveUp: from -5.15, nine drops of 0.2 reach -6.95, which passes -6.86,
            // and the panel then snaps to the hidden height with Z 0.
            this.transform.localPosition += new Vector3(0f, -0.2f, 0f);
            if (this.transform.localPosition.y < this._hidePositionY)
            {
                this.CancelInvoke("_MoveDown");
                this.transform.localPosition = new Vector3(0f, this._hidePositionY, 0f);
                _ejected = false;
            }
        }

        /// <summary>
        /// The tab toggles on Ejected, which only changes when a move ends, so OnMessage ignores a
        /// tab click while either move runs.
        /// </summary>
        public void ReEject()
        {
            SoundManager.instance.playSingleSound(reejectAudio, 1f);
            this.InvokeRepeating("_MoveDown", 0.1f, 0.05f);
        }

        public bool Ejected
        {
            get
            {
                return this._ejected;
            }
        }

        public MagnifierSpriteHandler MagnifierPlus
        {
            get
            {
                return _magnifierPlus;
            }
        }

        public MagnifierSpriteHandler MagnifierMinus
        {
            get
            {
                return _magnifierMinus;
            }
        }

        public LockHandler Lock
        {
            get
            {
                return _lock;
            }
        }

        /// <summary>
        /// Toggles blinking on the plus magnifier and forces the minus one off, so these handlers
        /// keep at most one magnifier blinking. PLUS is forwarded on "magnifier-click" whether
        /// blinking started or stopped.
        /// </summary>
        public void OnClickMagnifierPlus()
        {
            if(_magnifierPlus.IsBlink)
            {
                _magnifierPlus.StopBlink();
            }
            else
            {
                _magnifierMinus.StopBlink();
                _magnifierPlus.StartBlink();
            }

            MessagesManager.instance.SendMessageCommand("magnifier-click", "PLUS");

        }

        public void OnClickMagnifierMinus()
        {
            if(_magnifierMinus.IsBlink)
            {
                _magnifierMinus.StopBlink();
            }
            else
            {
                _magnifierPlus.StopBlink();
                _magnifierMinus.StartBlink();
            }

            MessagesManager.instance.SendMessageCommand("magnifier-click", "MINUS");

        }

        /// <summary>
        /// ON means the lock is open, so both magnifiers become usable; a generic "lock-click" with
        /// an empty command is sent on.
        /// </summary>
        public void OnClickLockON()
        {
            _magnifierPlus.Enabled = true;
            _magnifierMinus.Enabled = true;

            MessagesManager.instance.SendMessageCommand("lock-click", "");

        }

        public void OnClickLockOFF()
        {
            _magnifierPlus.Enabled = false;
            _magnifierMinus.Enabled = false;

            MessagesManager.instance.SendMessageCommand("lock-click", "");
        }

        private void _AnimationStepMoveLeft()
        {
            _animationIndex += 1;
            Vector3 newPosition = _coulissesContainerTransform.position;
            // The shift grows each step (0.2, 0.4, ... 2.0), so ten steps move the row 0.2 × 55 =
            // 11 units left.
            newPosition += new Vector3(-0.2f*_animationIndex, 0f, 0f);
            _coulissesContainerTransform.position = newPosition;

            // The arrows are rechecked only after the whole shift; mid-scroll clicks are ignored in
            // OnMessage.
            if(_animationIndex > 9)
            {
                this.CancelInvoke("_AnimationStepMoveLeft");
                _animationIndex = 0;
                this.CheckAndSetEnableForArrows();
            }


        }

        private void _AnimationStepMoveRight()
        {
            _animationIndex += 1;
            Vector3 newPosition = _coulissesContainerTransform.position;
            // The same ten growing steps as the left scroll move the row 11 units right.
            newPosition += new Vector3(0.2f*_animationIndex, 0f, 0f);
            _coulissesContainerTransform.position = newPosition;

            if(_animationIndex > 9)
            {
                this.CancelInvoke("_AnimationStepMoveRight");
                _animationIndex = 0;
                this.CheckAndSetEnableForArrows();
            }


        }

        public void OnClickArrowLeft()
        {
            this.InvokeRepeating("_AnimationStepMoveLeft", 0f, 0.05f);
        }

        public void OnClickArrowRight()
        {
            this.InvokeRepeating("_AnimationStepMoveRight", 0f, 0.05f);
        }

        public void OnMessage(string messageName, string messageCommand, MonoHandler monoHandler)
        {

            switch (messageName)
            {
                case "magnifier-click-0":
                    if(messageCommand=="PLUS")
                    {
                        OnClickMagnifierPlus();
                    }
                    else if(messageCommand=="MINUS")
                    {
                        OnClickMagnifierMinus();
                    }
                    break;

                case "lock-click-0":
                    if(messageCommand == "ON")
                    {
                        OnClickLockON();
                    }
                    else if(messageCommand == "OFF")
                    {
                        OnClickLockOFF();
                    }
                    break;

                case "arrow-click":
                    if(IsInvoking("_AnimationStepMoveLeft") || IsInvoking("_AnimationStepMoveRight"))
                        break;
                    if(messageCommand == "LEFT")
                        OnClickArrowLeft();
                    else if(messageCommand == "RIGHT")
                        OnClickArrowRight();
                    break;
                case "CoulissePanel-tab-click":
                    if(IsInvoking("_MoveUp") || IsInvoking("_MoveDown"))
                        break;
                    if(this.Ejected)
                        ReEject();
                    else
                        Eject();
                    break;
            }
        }

        /// <summary>
        /// Clicks on the panel background itself do nothing; RelayClick reports false and ignores
        /// assignments.
        /// </summary>
        public void OnClickDown()
        {
            
        }

        public void OnClickUp()
        {
            
        }

        public bool RelayClick
        {
            get{ return false; }
            set {}
        }

    }
}
