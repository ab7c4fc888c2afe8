/*
 * Turns clicks on a coulisse into actions on the DummyDestinationCoulisse on the same GameObject.
 * A frozen coulisse ignores clicks, and one that can't be dragged plays its animation instead. For
 * a draggable coulisse, the press records the pointer's world point. The release mirrors the
 * coulisse, but only when the pointer hasn't moved and the coulisse is off the panel.
 */
using System.Linq;
using UnityEngine;
using Common;
using Common.UserInput;

namespace ColoredCrossroads
{
    /// <summary>
    /// The object to modulate the scale of the width from true to negative to
    /// mirror the sprite
    /// </summary>
    public class DummyDestinationCoulisseClickHandler : MonoSpriteHandler, IUserInputConsumer
    {
        private DummyDestinationCoulisse _coulisse;

        private Vector2 _onTouchStartPosition;

        public override void Awake()
        {
            _coulisse = CheckAndAddComponent<DummyDestinationCoulisse>();
        }

        public void OnClickDown()
        {
            if (_coulisse.Frozen) return;
            if (!_coulisse.Dragable)
            {
                _coulisse.PlayAnimation();
                return;
            }
            _onTouchStartPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        public void OnClickUp()
        {
            if (!_coulisse.Dragable ||_coulisse.Frozen) return;
            // The 2D world points are compared, so a press that became a drag doesn't also flip
            // the coulisse.
            if (_onTouchStartPosition != (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition)) return;
            if (_coulisse.IsOnPanel)return;
            // Negating the x scale mirrors the coulisse and all its child sprites;
            // AnimationCollapseAndFlyHome later restores a positive x with Math.Abs.
            transform.localScale = new Vector3(transform.localScale.x * -1,
                transform.localScale.y, transform.localScale.z);
        }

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
