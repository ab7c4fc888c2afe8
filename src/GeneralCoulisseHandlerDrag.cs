/*
 * Drag behaviour for a coulisse: a drag start records the pointer's world position and moves every
 * child sprite to the "Drag" sorting layer; a drag end either mirrors the object, for a tap with
 * no movement on a draggable coulisse that zooms on neither click, or reports the drag end by
 * message, and then restores each sprite's layer.
 */
namespace ColoredCrossroads
{
    using Common.UserInput;
    using Common.Messages;
    using System.Collections.Generic;
    using UnityEngine;

    public class GeneralCoulisseHandlerDrag : DragConsumer
    {
        private GeneralCoulisseHandler _coulisse;
        private Vector2 _onTouchStartPosition;

        private Dictionary<SpriteRenderer, string> _spriteRendererToOriginalSortingLayerNameDict;
        /// <summary>
        /// Only valid after OnUserDragStart has built the dictionary; before that it is null.
        /// </summary>
        public void ReturnToOriginLayer()
        {
            foreach (var pair in _spriteRendererToOriginalSortingLayerNameDict)
            {
                pair.Key.sortingLayerName = pair.Value;
            }
        }

        public void Awake()
        {
            _coulisse = GetComponent<GeneralCoulisseHandler>();
        }

        public override void OnUserDragStart()
        {
            base.OnUserDragStart();

            // Stored in world space so the end position can be compared in the same units.
            _onTouchStartPosition = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

            _spriteRendererToOriginalSortingLayerNameDict = new Dictionary<SpriteRenderer, string>();

            foreach (var spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
            {
                _spriteRendererToOriginalSortingLayerNameDict.Add(spriteRenderer, spriteRenderer.sortingLayerName);
                spriteRenderer.sortingLayerName = "Drag";
            }
        }
        public override void OnUserDragEnd()
        {
            base.OnUserDragEnd();

            var endPos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (_onTouchStartPosition == endPos &&
                _coulisse.Dragable && !_coulisse.ZoomInOnClick  && !_coulisse.ZoomOutOnClick)
            {
                // Negating the x scale mirrors the object; a second such tap mirrors it back.
                transform.localScale = new Vector3(transform.localScale.x * -1f , transform.localScale.y, transform.localScale.z);
            }
            else
                MessagesManager.instance.SendMessageCommand("general-coulisse-drag-end","", _coulisse);

            ReturnToOriginLayer();
        }
    }
}
