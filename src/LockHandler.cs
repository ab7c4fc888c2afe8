/*
 * Shows a lock toggle that starts locked and swaps between two sprites as its state changes. Each
 * press flips the state, plays the click sound and sends "lock-click-0": OFF when it has just
 * locked and ON when it has just unlocked. CoulissesPanel turns that into disabling or enabling
 * the magnifiers.
 */
using UnityEngine;
using Common;
using Common.UserInput;
using Common.Messages;

namespace ColoredCrossroads
{
    public class LockHandler: MonoSpriteHandler, IUserInputConsumer
    {
        private Sprite _lockedSprite;
        private Sprite _unlockedSprite;
        private bool _locked;
        private AudioClip _clickAudio;

        public override void Awake()
        {
            base.Awake();

            this.SetName("Lock");
            this.SortingLayer = "Panel";

            this._clickAudio = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Coulisse/lock");
        }

        public void InitializeSprites(string pathFolder)
        {
            // Sprite 01 is the locked look and 02 the unlocked one; InitializeSprites always
            // leaves the lock locked.
            this._lockedSprite = Resources.Load<Sprite>(pathFolder+"/01");
            this._unlockedSprite = Resources.Load<Sprite>(pathFolder+"/02");
            this.SetSprite(this._lockedSprite);
            this._locked = true;
            this.CheckAndAddComponent<BoxCollider2D>();
        }

        public void PlayClickSound()
        {
            SoundManager.instance.playSingleSound(this._clickAudio, 1f);
        }

        public bool Locked
        {
            // Setting the state always swaps the sprite to match, even when the value is
            // unchanged, and plays no sound.
            set
            {
                _locked = value;
                if(value)
                    this.SetSprite(this._lockedSprite);
                else
                    this.SetSprite(this._unlockedSprite);
            }
            get
            {
                return _locked;
            }
        }

        public void OnClickDown()
        {
            Locked = !Locked;
            PlayClickSound();
            string commandStr = (Locked) ? "OFF" : "ON";
            MessagesManager.instance.SendMessageCommand("lock-click-0", commandStr);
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
