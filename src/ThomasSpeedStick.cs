/*
 * A two-state toggle drawn with per-world sprites. Initialize must run first, since it loads both
 * sprites, places the stick and ensures a BoxCollider2D. SetOn and SetOff swap the sprite, record
 * the state and rebuild the collider. A click while Interactable flips the state, plays a sound
 * and sends "speed-stick-click" with the new state's name.
 */
using UnityEngine;

using Common;
using Common.Messages;
using Common.UserInput;

namespace ColoredCrossroads
{
    public class ThomasSpeedStick : MonoSpriteHandler
    {
        private Sprite _spriteOn;
        private Sprite _spriteOff;
        private SpeedStickState _state;

        public override void Awake()
        {
            base.Awake();
            _state = SpeedStickState.OFF;
            SetName("SpeedStick");

        }

		public void Initialize(WorldType worldType)
		{
			// Sprite folders are named from the WorldType value; "01" is the off sprite and "02"
			// the on sprite.
			string speedstickOFF = "Textures/ColoredCrossroads/" + worldType.ToString() + "/SpeedStick/01";
			_spriteOff=  Resources.Load<Sprite>(speedstickOFF);
			
			string speedstickON = "Textures/ColoredCrossroads/" + worldType.ToString() + "/SpeedStick/02";
			_spriteOn = Resources.Load<Sprite>(speedstickON);
			
			SetSprite(_spriteOff);
			transform.position = new Vector3(4.94f,-6.1f,0f);
			
			SortingLayer = "Panel";					
			this.CheckAndAddComponent<BoxCollider2D>();
		}
		
        private void ResetCollider()
        {
            // Rebuilding lets the new BoxCollider2D fit the sprite just set. The old one lingers
            // until frame end because Destroy is deferred.
            Destroy(GetComponent<Collider2D>());
            gameObject.AddComponent<BoxCollider2D>();
        }
        
        public void SetOn()
        {
            SetSprite(_spriteOn);
            
            _state = SpeedStickState.ON;
            
            ResetCollider();
        }

        public void SetOff()
        {
            SetSprite(_spriteOff);
                        
            _state = SpeedStickState.OFF;
            
            ResetCollider();
        }

        public SpeedStickState State
        {
            get { return _state; }
        }

        public void OnMouseUpAsButton()
        {
            if (!Interactable) return;
            if (_state == SpeedStickState.ON)
                SetOff();
            else
                SetOn();

			var clip = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/speed-stick");
			SoundManager.instance.playSingleSound(clip);

            // The state sent is the one after toggling: a click while OFF sends "ON".
            MessagesManager.instance.SendMessageCommand("speed-stick-click", _state.ToString(), null);
        }
    }
}
