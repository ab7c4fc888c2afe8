/*
 * Draggable hill object with a fixed home position, applied by both Initialize and
 * GotoHomePosition; it does nothing on drag start and sends "MoleDummy-OnDragEnd" when a drag
 * ends.
 */
namespace ColoredCrossroads
{
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using UnityEngine.EventSystems;
    using Common.UserInput;
    using Common.Messages;

    public class HomeHill_Dummy : MonoHandler, IDragConsumer
    {
        Vector3 _homePosition;

        public void Awake()
        {
            SetName("HomeHill-Dummy");
            // Slightly lower y than HomeHill's default of -0.5.
            _homePosition = new Vector3( -6.75f, -0.6f, 0f);
        }

        public void Initialize()
        {
            SetLocalPosition(_homePosition);
        }

        public void GotoHomePosition()
        {
            SetLocalPosition(_homePosition);
        }




        public bool IsDraggable { get { return true; } set { } }
        public void OnUserDragStart() {}
        public void OnUserDragEnd() 
        {  
            MessagesManager.instance.SendMessageCommand("MoleDummy-OnDragEnd", "", null);
        }
    }
}
