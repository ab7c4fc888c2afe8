/*
 * A speech bubble sprite with a black TextMesh child, placed relative to the owl's position and
 * drawn on the Drag layer. The owl's height chooses the sprite variant and the text offset, and an
 * owl at positive x gets a bubble mirrored toward the left.
 */
using Common;
using UnityEngine;

namespace ColoredCrossroads
{
    public class OwlTextBubble : MonoSpriteHandler
    {
        private Sprite _sprite;
        private MonoHandler _text;

        public override void Awake()
        {
            base.Awake();
            SetName("OwlTextBubble");
        }

        public void Initialize(Vector3 position, string text)
        {
            var spriteName = position.y > 2.5f ? "02" : "01";
            _sprite = Resources.Load<Sprite>("Textures/ColoredCrossroads/Owl/TextBubble/" + spriteName);
            SetSprite(_sprite);

            SortingLayer = "Drag";
            SortingOrder = 9;

            var newPosition = new Vector3(position.x + .45f, position.y + .90f, position.z);

            // Owls at positive x get a mirrored bubble moved 0.9 left, so it sits at x - 0.45
            // instead of x + 0.45.
            if (position.x > 0)
            {
                HorizontalFlip = true;
                newPosition.x -= .90f;
            }
            transform.position = newPosition;


            _text = new GameObject().AddComponent<MonoHandler>();
            _text.transform.gameObject.AddComponent<TextMesh>();
            _text.transform.GetComponent<TextMesh>().text = text;

            var posChange_x = position.y > 2.5f ? 1.40f : 2.40f;
            posChange_x = position.x > 0 ? posChange_x * -1f : posChange_x;
            // Example: an owl at (1, 3) gives offsets -1.40 and 1.85, so the text sits at (-0.4,
            // 4.85).
            var posChange_y = position.y > 2.5f ? 1.85f : 2.65f;

            var newTextPosition = new Vector3(position.x + posChange_x, position.y + posChange_y, position.z);
            _text.transform.position = newTextPosition;
            _text.SetParent(transform);

            var tm = _text.transform.GetComponent<TextMesh>();
            tm.color = Color.black;
            tm.characterSize = .2f;
            tm.fontSize = 11;
            tm.alignment = TextAlignment.Center;
            tm.anchor = TextAnchor.MiddleCenter;

            _text.transform.GetComponent<Renderer>().sortingLayerName = "Drag";
            // Order 10 draws the text over the bubble's 9 on the same layer.
            _text.transform.GetComponent<Renderer>().sortingOrder = 10;
        }
    }
}
