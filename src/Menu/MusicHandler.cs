/*
 * Two menu buttons toggle background music and all sounds. In Start, each picks its sprite from
 * the matching SoundManager mute flag. On a click, each sends a message asking for the opposite of
 * what its sprite shows; the sprite itself changes only through SetDefaultSprite or SetMuteSprite.
 */
using UnityEngine;

using Common;
using Common.Messages;
using Common.UserInput;

namespace ColoredCrossroads.Menu
{
	public class EventButtonMusicHandler : MonoBehaviour, IUserInputConsumer
	{
		public Sprite _defaultSprite;
		public Sprite _muteSprite;
		
		private SpriteRenderer _spriteRenderer;
		
		public void Start()
		{
			_spriteRenderer = GetComponent<SpriteRenderer>();
            _spriteRenderer.sprite = SoundManager.instance.MuteBackgroundMusic ? _muteSprite : _defaultSprite;
        }
		
		public void SetDefaultSprite()
		{
			_spriteRenderer.sprite = _defaultSprite;
		}

		public void SetMuteSprite()
		{
			_spriteRenderer.sprite = _muteSprite;		
		}
					
		public void OnClickDown()
		{	
			// The shown sprite decides the request, not the SoundManager flag. The default sprite
			// means sound is on, so the click asks for "mute"; any other sprite sends "loud".
			var param = _spriteRenderer.sprite == _defaultSprite ? "mute" : "loud";
			MessagesManager.instance.SendMessageCommand("button-music-clicked", param , null);
		}

		public void OnClickUp()
		{
		}

		/// <summary>
		/// Always false; assignments are ignored.
		/// </summary>
		public bool RelayClick
		{
			get { 
				return false;
			}
			set { ;}
		}	
	}
	
	
	public class EventButtonSoundsHandler : MonoBehaviour, IUserInputConsumer
	{
		public Sprite _defaultSprite;
		public Sprite _muteSprite;
		
		private SpriteRenderer _spriteRenderer;
		
		public void Start()
		{		
			_spriteRenderer = GetComponent<SpriteRenderer>();		
			_spriteRenderer.sprite = SoundManager.instance.MuteAllSounds ? _muteSprite : _defaultSprite;
		}
		
		public void SetDefaultSprite()
		{
			_spriteRenderer.sprite = _defaultSprite;
		}

		public void SetMuteSprite()
		{
			_spriteRenderer.sprite = _muteSprite;		
		}
					
		public void OnClickDown()
		{	
			var param = _spriteRenderer.sprite == _defaultSprite ? "mute" : "loud";
			MessagesManager.instance.SendMessageCommand("button-sounds-clicked", param , null);
		}

		public void OnClickUp()
		{
		}

		public bool RelayClick
		{
			get {
				return false;
			}
			set { ;}
		}	
	}
}
