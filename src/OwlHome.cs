/*
 * The draggable owl house that holds the Owl as a child, keeps its z equal to its y every frame,
 * plays a hoot on Initialize, and passes horizontal flips on to the owl. During a drag every child
 * sprite moves to the Drag sorting layer. On release the original layers are restored and
 * "owl-drag-end" is sent.
 */
using Common;
using Common.Messages;
using Common.UserInput;
using System.Collections.Generic;
using UnityEngine;

namespace ColoredCrossroads
{
    public class OwlHome : MonoSpriteHandler, IDragConsumer
    {
        private Vector3 _homePosition;
        private Owl _owl;
        private Dictionary<SpriteRenderer, string> _spriteRendererToOriginalSortingLayerNameDict;

        public override void Awake()
        {
            base.Awake();
            SetName("OwlHome");
        }

        public void Update()
        {
            Vector3 position = transform.position;
            // z follows y on every frame, so depth keeps tracking height while the house is
            // dragged.
            position.z = transform.position.y;
            transform.position = position;
        }

        public void Initialize(Vector3 position)
        {
            SetLocalPosition(position);
            _homePosition = position;

            var clips = Resources.LoadAll<AudioClip>("Sounds/ColoredCrossroads/Owl/Huuu");
            SoundManager.instance.playSingleSound(clips, 1);

            _owl = GetComponentInChildren<Owl>();
            // Initialize must run before HorizontalFlip is set, since the flip is forwarded to the
            // owl found here.
            _owl.Initialize();
        } 

        public override bool HorizontalFlip
        {
            set
            {
                base.HorizontalFlip = value;
                _owl.HorizontalFlip = value;
            }
        }
        public Owl Owl { get { return _owl; } }

        public void OnUserDragStart()
        {
            // Rebuilt at each drag start, so the restore covers exactly the renderers present when
            // that drag began.
            _spriteRendererToOriginalSortingLayerNameDict = new Dictionary<SpriteRenderer, string>();
            var sprites = GetComponentsInChildren<SpriteRenderer>();
            foreach (var sprite in sprites)
            {
                _spriteRendererToOriginalSortingLayerNameDict.Add(sprite, sprite.sortingLayerName);
                sprite.sortingLayerName = "Drag";
            }
        }

        public void OnUserDragEnd()
        {
            MessagesManager.instance.SendMessageCommand("owl-drag-end", "");
            foreach (var kv in _spriteRendererToOriginalSortingLayerNameDict)
            {
                kv.Key.sortingLayerName = kv.Value;
            }
        }

        public bool IsDraggable { get { return true; } set { } }
    }

}
