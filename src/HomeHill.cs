/*
 * Draggable home hill carrying the Mole and the Spade as children: Initialize places it, stores
 * that spot as home and sets up both children, the InteractableAllStuff setter switches the hill
 * and both children together, and a drag moves its sprites to the "Drag" layer, then on release
 * sends "mole-homehill-drag-end" and restores them. Mole and Spade route their own
 * InteractableAllStuff through this setter.
 */
namespace ColoredCrossroads
{
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using UnityEngine.EventSystems;
    using Common.UserInput;
    using Common.Messages;
    using System.Collections.Generic;

    public class HomeHill : MonoSpriteHandler, IDragConsumer
    {
        private Mole _mole;
        private Spade _spade;
        private Vector3 _homePosition;
        private float _zOrderPosition;

        private Dictionary<SpriteRenderer, string> _spriteRendererToOriginalSortingLayerNameDict;
        public override void Awake()
        {
            base.Awake();
            SetName("HomeHill");
            // Default home used until Initialize replaces it.
            _homePosition = new Vector3(-6.75f, -0.5f, 0f);
        }

        public void Update()
        {
            Vector3 newPos = transform.position;
            // Z follows y every frame, so objects lower on screen get a smaller z.
            newPos.z = transform.position.y;
            transform.position = newPos;
        }


        public void Initialize(Vector3 position)
        {
            SetLocalPosition(position);

            _homePosition = position;

            _mole = GetComponentInChildren<Mole>();
            // Mole.Initialize turns interaction off through this hill; on a first call _spade is
            // still null here, so the guard in InteractableAllStuff skips it.
            _mole.Initialize();

            _spade = GetComponentInChildren<Spade>();
        }

        public void GotoHomePosition()
        {
            SetLocalPosition(_homePosition);
        }

        public bool InteractableAllStuff
        {
            set 
            {
                Interactable = value;
                if (_mole)
                    _mole.Interactable = value;
                if (_spade)
                    _spade.Interactable = value;
            }
        }

        public Mole Mole { get { return _mole; } }
        public Spade Spade { get { return _spade; } }


        //*********************************/
        //        IDragConsumer
        //*********************************/
        public void OnUserDragStart()
        {
            _spriteRendererToOriginalSortingLayerNameDict = new Dictionary<SpriteRenderer, string>();

            foreach (var spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
            {
                _spriteRendererToOriginalSortingLayerNameDict.Add(spriteRenderer, spriteRenderer.sortingLayerName);
                spriteRenderer.sortingLayerName = "Drag";
            }
        }
        public void OnUserDragEnd()
        {
            MessagesManager.instance.SendMessageCommand("mole-homehill-drag-end", "", null);

            // Assumes OnUserDragStart ran first to fill the dictionary.
            foreach (var pair in _spriteRendererToOriginalSortingLayerNameDict)
            {
                pair.Key.sortingLayerName = pair.Value;
            }
        }

        public bool IsDraggable { get { return true; } set { } }
    }
}
