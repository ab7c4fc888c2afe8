/*
 * Turns drag events into actions on the DummyDestinationCoulisse on the same GameObject. A frozen
 * coulisse refuses the drag and plays a refusal sound. Otherwise a drag start raises its sprites
 * to the Drag layer. A drag end broadcasts a message that carries the coulisse.
 */
using System;
using UnityEngine;
using Common;
using Common.Messages;
using Common.UserInput;

namespace ColoredCrossroads
{
	/// <summary>
	/// The object to drag and drop the coulisses
	/// </summary>
    public class DummyDestinationCoulisseDragHandler : MonoHandler, IDragConsumer
    {
		private DummyDestinationCoulisse _coulisse;
		

		public void Awake()
		{
            _coulisse = CheckAndAddComponent<DummyDestinationCoulisse>();
		}

		public void OnUserDragStart ()
		{
            if (_coulisse.Frozen)
            {
                // The integer Range excludes 5, so the value is 0 to 4 and "NotNow" plays on one
                // start in five.
                int value = UnityEngine.Random.Range(0, 5);
                var clip = Resources.Load<AudioClip>(value == 0 ? "Sounds/ColoredCrossroads/NotNow" : "Sounds/click-bad");
                SoundManager.instance.playSingleSound(clip, 1.0f);
                return;
            }
            if (_coulisse.Dragable)
            {
                _coulisse.BringToDragLayer();
            }
		}

		public void OnUserDragEnd ()
		{
            if (_coulisse.Frozen) return;
            MessagesManager.instance.SendMessageCommand(
                                    "dummy-destination-coulisse-drag-end", "",
                                    _coulisse);
        }

		public bool IsDraggable 
		{
			get
            {
                if (_coulisse.Frozen) return false;
                return _coulisse.Dragable;
            }
			// Assignments are ignored; draggability comes only from the coulisse's Frozen and
			// Dragable.
			set 
			{
			}
		}
	}
}
