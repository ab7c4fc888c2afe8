/*
 * Drag handling for the Mole: on drag start it saves the sprite's sorting layer, moves it to
 * "Drag" and plays the hanging pose; on release it restores the layer and either lets the mole
 * rise home, when dropped within 0.6 units of its home local position, or sends "mole-drag-end".
 */
namespace ColoredCrossroads
{
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using UnityEngine.EventSystems;
    using Common.UserInput;
    using Common.Messages;

    public class MoleDrag : MonoHandler, IDragConsumer
    {
        private Mole _mole;

        private string _layerName;
        public void Awake()
        {
            _mole = this.CheckAndAddComponent<Mole>();
        }
        
        public bool IsDraggable { get { return true; } set { } }

        public void OnUserDragStart()
        {
            _layerName = _mole.GetComponent<SpriteRenderer>().sortingLayerName;
            _mole.GetComponent<SpriteRenderer>().sortingLayerName = "Drag";

            _mole.GetHang();
        }
        public void OnUserDragEnd()
        {
            _mole.GetComponent<SpriteRenderer>().sortingLayerName = _layerName;

            if(Vector3.Distance(_mole.HomePosition, _mole.transform.localPosition) < 0.6f)
                _mole.AriseToHome();
            else
                MessagesManager.instance.SendMessageCommand("mole-drag-end", "", null);
        }
    }
}
