using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Common;
using Common.Messages;
using Common.UserInput;

namespace ColoredCrossroads
{
    /// <summary>
    /// A DummyDestinationCoulisse is an object on the route panel.
    /// It has sprites as children.
    /// </summary>
    public class DummyDestinationCoulisse : MonoHandler
    {
        /// <summary>
        /// There can be three sprites on PrimarySprite object
        /// primary: primary sprite with all colors
        /// shadow: gray, shadow sprite
        /// head-original: primary sprite but black, just to SRP sandglass
        /// </summary>
        DummyDestinationCoulisseSprite _primarySprite;
        DummyDestinationCoulisseSprite _shadowSprite;
        DummyDestinationCoulisseSprite _headSprite;

        // Prefix name of coulisse from config world_01.coulisses.xml
        public string PrefixName;

        /// <summary>
        /// Starts true so Update leaves the sprites' z alone until SendToField moves the piece onto
        /// the board.
        /// </summary>
        private bool _isOnPanel = true;

        private Vector3 _panelScale;
        private Vector3 _homeLocalPosition;
        private Vector3 _animationSizeVector = new Vector3();
        private Vector3 _animationMoveVector = new Vector3();

        private bool _dragable = true;
        private bool _frozen = false;
        private int _blickIndex;

        public void Awake()
        {
            // Both input handlers are added here so every coulisse can be dragged and clicked
            // without extra setup in the prefab.
            CheckAndAddComponent<DummyDestinationCoulisseDragHandler>();
            CheckAndAddComponent<DummyDestinationCoulisseClickHandler>();
        }

        public override void Initialize(System.Collections.IDictionary configurationDict)
        {
            base.Initialize(configurationDict);

            //
            // Get children as a sprite handler, coulisse shadow and primary
            //
            foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>())
            {
                /// Add the component DummyDestinationCoulisseSprite only to the
                /// primary sprite
                if (s.name.ToUpper() == ("primary").ToUpper())
                {
                    // The sprite component is attached at runtime, so Initialize must run before
                    // any call that relies on these fields; until then they stay null and the
                    // guarded calls do nothing.
                    _primarySprite = s.gameObject.AddComponent<DummyDestinationCoulisseSprite>();
                    _primarySprite.SetName("primary");
                }
                else if (s.name.ToUpper() == ("shadow").ToUpper())
                {
                    _shadowSprite = s.gameObject.AddComponent<DummyDestinationCoulisseSprite>();
                    _shadowSprite.SetName("shadow");
                }
                else if (s.name.ToUpper() == ("original").ToUpper())
                {
                    // Only the matching child gets a field; a child with another name is skipped,
                    // and a second child with the same name replaces the first.
                    _headSprite = s.gameObject.AddComponent<DummyDestinationCoulisseSprite>();
                    _headSprite.SetName("head-original");
                    // Reparenting makes the head a direct child, so it keeps following the
                    // coulisse on its own.
                    _headSprite.transform.parent = transform;
                }
            }
        }

        public void SetPrefabFolderForPrimary(string prefabFolder)
        {
            if (_primarySprite)
            {
                _primarySprite.SetPrefabFolder(prefabFolder);
            }
        }

        /// <summary>
        /// Update() sets the z coordinate of the sprites from their
        /// y coordinate to get the effect to move in front of
        /// another coulisse
        /// </summary>
        public void Update()
        {
            // For primary sprite
            if (_isOnPanel) return;
            // On the board z follows y, so a piece lower on the screen (smaller y) gets a smaller
            // z and is drawn in front of pieces above it.
            if (_primarySprite)
            {
                var v = _primarySprite.transform.position;
                v.z = _primarySprite.transform.position.y;
                _primarySprite.transform.position = v;
            }
            if (_shadowSprite)
            {
                // For shadow
                var v = _shadowSprite.transform.position;
                v.z = _shadowSprite.transform.position.y;
                _shadowSprite.transform.position = v;
            }
            if (_headSprite)
            {
                // For head, to be slightly above the primary sprite
                var v = _headSprite.transform.position;
                // The head uses the primary's y, not its own, and sits 0.0001 closer to the
                // camera, so it always draws just in front of the primary. This assumes
                // _primarySprite exists whenever _headSprite does.
                v.z = _primarySprite.transform.position.y - 0.0001f;
                _headSprite.transform.position = v;
            }
        }

        public bool Frozen
        {
            get {return _frozen;}
            set {_frozen = value;}
        }

        public bool Dragable
        {
            get {return _dragable;}
            set {_dragable = value;}
        }

        public bool IsOnPanel
        {
            get {return _isOnPanel;}
        }

        #region BORDER
        public float Height
        {
            // The border values are world coordinates taken from the children's PolygonCollider2D
            // bounds, which are added on first animation; without colliders every border falls
            // back to the pivot and Height and Width are 0.
            get{ return TopBorderCoordinate - BottomBorderCoordinate; }
        }
        public float Width
        {
            get {return RightBorderCoordinate - LeftBorderCoordinate; }
        }
        public float RightBorderCoordinate
        {
            get
            {
                // Starting at the pivot means the result always includes the pivot, even when all
                // colliders lie to one side of it.
                float right = transform.position.x;
                foreach(DummyDestinationCoulisseSprite spriteChild in GetComponentsInChildren<DummyDestinationCoulisseSprite>())
                {
                    var collider2D = spriteChild.GetComponent<PolygonCollider2D>();
                    if (collider2D)
                    {
                        right = collider2D.bounds.max.x > right ? collider2D.bounds.max.x : right;
                    }
                }
                return right;
            }
        }
        public float LeftBorderCoordinate
        {
            get
            {
                float left = transform.position.x;
                foreach(DummyDestinationCoulisseSprite spriteChild in GetComponentsInChildren<DummyDestinationCoulisseSprite>())
                {
                    var collider2D = spriteChild.GetComponent<PolygonCollider2D>();
                    if (collider2D)
                    {
                        left = collider2D.bounds.min.x < left ? collider2D.bounds.min.x : left;
                    }
                }
                return left;
            }
        }
        public float TopBorderCoordinate
        {
            get
            {
                float top = transform.position.y;
                foreach(DummyDestinationCoulisseSprite spriteChild in GetComponentsInChildren<DummyDestinationCoulisseSprite>())
                {
                    var collider2D = spriteChild.GetComponent<PolygonCollider2D>();
                    if (collider2D)
                    {
                        top = collider2D.bounds.max.y > top ? collider2D.bounds.max.y : top;
                    }
                }
                return top;
            }
        }
        public float BottomBorderCoordinate
        {
            get
            {
                float bottom = transform.position.y;
                foreach(DummyDestinationCoulisseSprite spriteChild in GetComponentsInChildren<DummyDestinationCoulisseSprite>())
                {
                    var collider2D = spriteChild.GetComponent<PolygonCollider2D>();
                    if (collider2D)
                    {
                        bottom = collider2D.bounds.min.y < bottom ? collider2D.bounds.min.y : bottom;
                    }
                }
                return bottom;
            }
        }

        public void SetLeftBottomOnPosition(Vector3 position)
        {
            Vector3 leftBottom = new Vector3(LeftBorderCoordinate, BottomBorderCoordinate, 0);
            // Shifts the object by the offset between its pivot and its left-bottom corner, so
            // that corner lands on position. For example, a pivot at (2,1) with the corner at
            // (1,0) and a target of (5,5) moves the pivot to (6,6).
            transform.position = position - (leftBottom - transform.position);
            // The home position is saved here, so BackToHome and the fly-home animation return to
            // the last placement made by this method.
            _homeLocalPosition = transform.localPosition;
        }
        #endregion

        /// <summary>
        /// Blinking the object with the same time:
        /// Small hide, long visible
        /// The method _BlickStep will  be call repeated 
        /// on 9 times and depends on the _blickIndex.
        /// Don't miss the cancellation of the repeating
        /// on end via CancelInvoke()
        /// </summary>
        void _BlickStep()
        {
            _blickIndex++;

            // With calls every 0.2 s, indices 3, 6 and 9 hide the sprites and the others show
            // them, giving short gaps between longer visible spells.
            if (_blickIndex % 3 == 0) // Hide after 3 calls
            {
                if (_primarySprite) _primarySprite.Hide();
                if (_shadowSprite) _shadowSprite.Hide();
                if (_headSprite) _headSprite.Hide();
            }
            else
            {
                if (_primarySprite) _primarySprite.Show();
                if (_shadowSprite) _shadowSprite.Show();
                if (_headSprite) _headSprite.Show();
            }
            // The repeat stops on the tenth call (index 10, shown), so the piece always ends up
            // visible. The index is reset so the next StartBlick starts from the beginning again.
            if (_blickIndex > 9) 
            {
                _blickIndex = 0;// reset dex
                CancelInvoke("_BlickStep");
            }
        }

        /// <summary>
        /// Start the blick proces of a coulisse
        /// </summary>
        public void StartBlick()
        {
            // The first step runs at once. Calling this again while a blink is running adds a
            // second repeat on the same shared index.
            InvokeRepeating("_BlickStep", 0, 0.2f);
        }


        /// <summary>
        /// Set the scale of the object to the exact one on panel
        /// </summary>
        /// <param name="scale">The factor of the scale</param>
        public void SetPanelScale(float scale)
        {
            _panelScale = new Vector3(scale, scale, scale);
            transform.localScale = _panelScale;
        }

        /// <summary>
        /// Bring to drag layer
        /// </summary>
        public void BringToDragLayer()
        {
            if (_primarySprite)
            {
                _primarySprite.SortingLayer = "Drag";
                // Order 3 puts the dragged piece above the order 1 (panel) and order 0 (board)
                // used elsewhere.
                _primarySprite.SortingOrder = 3; // high, in front of another sprite
            }
            if (_shadowSprite)
            {
                _shadowSprite.SortingLayer = "Drag";
                _shadowSprite.SortingOrder = 3; // high, in front ofanother sprite
            }
            if (_headSprite)
            {
                _headSprite.SortingLayer = "Drag";
                _headSprite.SortingOrder = 3; // high, in front of another sprite
            }
        }

        /// <summary>
        /// Back to home means, the coulisse was dragged to the panel, 
        /// without the drag layer
        /// </summary>
        public void BackToHome()
        {
            // Snaps back at once without animation, and restores layer, order and panel state for
            // all three sprites together.
            _isOnPanel = true;
            transform.localPosition = _homeLocalPosition;
            transform.localScale = _panelScale;
            if (_primarySprite)
            {
                _primarySprite.SortingLayer = "Panel";
                _primarySprite.SortingOrder = 1;
                _primarySprite.IsOnPanel = true;
            }
            if (_shadowSprite)
            {
                _shadowSprite.SortingLayer = "Panel";
                _shadowSprite.SortingOrder = 1;
                _shadowSprite.IsOnPanel = true;
            }
            if (_headSprite)
            {
                _headSprite.SortingLayer = "Panel";
                _headSprite.SortingOrder = 1;
                _headSprite.IsOnPanel = true;
            }
        }

        /// <summary>
        /// Send the coulisse from panel to the board in front of
        /// every other thing
        /// </summary>
        public void SendToField()
        {
            if (_isOnPanel)
            {
                // The collider size is divided by the current scale to get the unscaled area; a
                // piece whose unscaled area is over 5 goes onto the board at 0.8, others at 1. A
                // piece already on the board keeps its scale.
                float factorScale = Width / transform.localScale.x * (Height / transform.localScale.y) > 5f ? 0.8f : 1f;
                transform.localScale = new Vector3(factorScale, factorScale, factorScale);
            }
            _isOnPanel = false;
            if (_primarySprite)
            {
                _primarySprite.SortingLayer = "Coulisse";
                _primarySprite.SortingOrder = 0;
                _primarySprite.IsOnPanel = false;
            }
            if (_shadowSprite)
            {
                _shadowSprite.SortingLayer = "Coulisse";
                _shadowSprite.SortingOrder = 0;
                _shadowSprite.IsOnPanel = false;
            }
            if (_headSprite)
            {
                _headSprite.SortingLayer = "Coulisse";
                _headSprite.SortingOrder = 0;
                _headSprite.IsOnPanel = false;
            }
        }
        #region ANIMATION
        void _AnimationFlyToHomeStep()
        {
            transform.localPosition += _animationMoveVector;
            // The position has to come within 0.3 of home to stop. With 11 equal steps it reaches
            // home on the 11th step, and BackToHome then snaps it exactly into place.
            if (Vector3.Distance(transform.localPosition, _homeLocalPosition) < 0.3f)
            {
                CancelInvoke("_AnimationFlyToHomeStep");
                BackToHome();
            }
        }

        /// <summary>
        /// Scaling until original size
        /// </summary>
        void _AnimationChangeSizeStep()
        {
            transform.localScale -= _animationSizeVector;
            // Only x is compared, so this assumes x shrinks no slower than the other axes; the
            // scale is then set exactly to the panel scale and the fly step begins.
            if (transform.localScale.x <= _panelScale.x)
            {
                CancelInvoke("_AnimationChangeSizeStep");
                transform.localScale = _panelScale;
                InvokeRepeating("_AnimationFlyToHomeStep", 0, 0.03f);
            }
        }

        public void AnimationCollapseAndFlyHome()
        {
            if (_primarySprite)
            {
                _primarySprite.SortingLayer = "Panel";
                _primarySprite.SortingOrder = 1;
            }
            if (_shadowSprite)
            {
                _shadowSprite.SortingLayer = "Panel";
                _shadowSprite.SortingOrder = 1;
            }
            if (_headSprite)
            {
                _headSprite.SortingLayer = "Panel";
                _headSprite.SortingOrder = 1;
            }
            // Removes any mirroring from clicks, so x is positive before the size step is worked
            // out and the shrink compares positive values.
            transform.localScale = new Vector3(Math.Abs(transform.localScale.x),
                transform.localScale.y, transform.localScale.z);
            // The distance is split into 11 steps for the move and 9 steps for the shrink, each
            // run every 0.03 s; the move starts only after the shrink ends.
            _animationMoveVector = (_homeLocalPosition - transform.localPosition) / 11;
            _animationSizeVector = (transform.localScale - _panelScale) / 9;
            InvokeRepeating("_AnimationChangeSizeStep", 0, 0.03f);
        }

        /// <summary>
        /// Plays the animation if the prefab has one
        /// </summary>
        public void PlayAnimation()
        {
            if (_primarySprite) _primarySprite.PlayAnimation();
        }
        #endregion
   }
}
