/*
 * Shows a zoom button that can be disabled, enabled or blinking, using three sprites from one
 * folder. It starts disabled, and a press sends "magnifier-click-0" with its type name only while
 * enabled. CoulissesPanel enables it and toggles its blinking.
 */
using UnityEngine;
using Common;
using Common.UserInput;
using Common.Messages;

namespace ColoredCrossroads
{
	public enum MagnifierType
	{
		PLUS,
		MINUS
	};

    public class MagnifierSpriteHandler: MonoSpriteHandler, IUserInputConsumer
    {
		private Sprite _disableSprite;
		private Sprite _normalSprite;
		private Sprite _glareSprite;

        private bool _enabled = false;

		private bool _isBlink = false;

		private MagnifierType _type;

        public override void Awake()
        {
			base.Awake();

            this.SetName("Magnifier");
            this.SortingLayer = "Panel";
		}

	    public void InitializeSprites(string pathFolder)
	    {
			this._disableSprite = Resources.Load<Sprite>(pathFolder+"/01");
			this._normalSprite = Resources.Load<Sprite>(pathFolder+"/02");
			this._glareSprite = Resources.Load<Sprite>(pathFolder+"/03");
			this.SetSprite(this._disableSprite);
			// The type comes from the folder path: any path containing "plus", such as
			// ".../magnifier-plus", gives PLUS, and every other path gives MINUS.
			this._type = (pathFolder.Contains("plus")) ? MagnifierType.PLUS : MagnifierType.MINUS;
			this.CheckAndAddComponent<BoxCollider2D>();
	    }

		private void BlinkStep()
		{
			// Alternates between the normal and glare sprites; any other current sprite switches
			// to normal.
			if(this.GetSpriteRenderer().sprite == _normalSprite)
			{
				SetSprite(_glareSprite);
			}
			else
			{
				SetSprite(_normalSprite);
			}
		}

		public void StartBlink()
		{
			this._isBlink = true;
			this.SetSprite(_glareSprite);
			// Glare shows at once, then the sprite flips every 0.2 s until StopBlink cancels it.
			this.InvokeRepeating("BlinkStep", 0.2f, 0.2f);
		}

		public void StopBlink()
		{
			this._isBlink = false;
			this.CancelInvoke("BlinkStep");
			this.SetSprite(this._normalSprite);
		}

		public MagnifierType Type
		{
			get
			{
				return _type;
			}
		}

		public bool IsBlink
		{
			get
			{
				return _isBlink;
			}
		}

        public bool Enabled
        {
            set
            {
                if(value)
                {
                    this.SetSprite(this._normalSprite);
                }
                else
                {
                    // StopBlink leaves the normal sprite, so the disabled sprite must be set after
                    // it.
                    this.StopBlink();
					this.SetSprite(this._disableSprite);

                }
                this._enabled = value;
            }
            get{ return _enabled; }
        }

        public void OnClickDown()
        {
            if(this.Enabled)
            {
                // Type.ToString() yields "PLUS" or "MINUS", the commands CoulissesPanel.OnMessage
                // checks.
                MessagesManager.instance.SendMessageCommand("magnifier-click-0", Type.ToString());
            }
        }

        public void OnClickUp()
        {
            
        }

        public bool RelayClick
        {
            get{ return false; }
            set {}
        }
    }
}
