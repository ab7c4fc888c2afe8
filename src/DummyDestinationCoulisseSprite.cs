using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using MiniJSON;
using Common;
using Common.Messages;

namespace ColoredCrossroads
{
    /// <summary>
    /// Sprites of a coulisse for primary, shadow and the original primary sprite
    /// </summary>
    public class DummyDestinationCoulisseSprite : MonoSpriteHandler
    {
        private bool _isOnPanel = true;

        public Sprite[] _framesOfAnimation;
        public AudioClip[] _sounds;
        private bool _initializedAnimation;
        private int _animationIndex;
        private IList _animationSequence;

        private string _prefabFolder;

        private float _soundLength;

        public override void Awake()
        {
            base.Awake();

            // New sprites start on the panel layer; the coulisse changes layer and order when the
            // piece moves.
            SortingOrder = 1;
            SortingLayer = "Panel";
        }

        public void SetPrefabFolder(string prefabFolder)
        {
            _prefabFolder = prefabFolder;
        }

        /// <summary>
        /// Initialize the animation with an array of indicies for sprite array.
        /// Without a animation config it would be an empty array.
        /// The PolygonCollider2D during the initialization allow a proper size of the
        /// object to balance it over the blackcovere.
        /// Process the animation then with InvokeRepeating and CancelInvoke in the method _AnimationStep
        /// To decide the type of animation, with or wihout sequence, add a method _AnimationStepForFairytale
        /// </summary>
        /// <param name="prefabFolder">
        /// The media folder with the _animation.json
        /// </param>
        void InitializeAnimation(string prefabFolder)
        {
            _framesOfAnimation = Resources.LoadAll<Sprite>(prefabFolder + "/Animation");
            _sounds = Resources.LoadAll<AudioClip>(prefabFolder + "/Sounds");

            var animationSequence = Resources.Load<TextAsset>(prefabFolder + "/Animation/_animation");
            if (_framesOfAnimation.Length > 0 && animationSequence != null)
            {
                // A sequence is used only when frames exist and _animation is present; otherwise
                // it stays null and PlayAnimation chooses the sound-driven mode.
                _animationSequence = (IList)Json.Deserialize(animationSequence.ToString());
            }
            // The collider is created here, so coulisse border sizes are correct only after the
            // first PlayAnimation.
            gameObject.AddComponent<PolygonCollider2D>();
        }

        /// <summary>
        /// _AnimationStep() is the animation of the coulisse
        /// The animation will be computed by sprite index
        /// and the JSON config file _animation
        /// </summary>
        void _AnimationStep()
        {
            // Each JSON entry is an index into the frames array loaded in name order.
            var index = Convert.ToInt32(_animationSequence[_animationIndex]);
            SetSprite(_framesOfAnimation[index]);
            ++_animationIndex;
            if (_animationIndex >= _animationSequence.Count)
            {
                CancelInvoke("_AnimationStep");
                _animationIndex = 0;
            }
        }

        /// <summary>
        /// _AnimationStepForFairytale() plays the animation
        /// only with a sound file
        /// </summary>
        void _AnimationStepForFairytale()
        {
            // The int Range excludes the max, so the index stays within 0..Length-1.
            int index = UnityEngine.Random.Range(0, _framesOfAnimation.Length);
            SetSprite(_framesOfAnimation[index]);
            // Subtracts the 0.3 s repeat interval, so the frames keep changing for as long as the
            // sound plays and then return to frame 0.
            _soundLength -= 0.3f;
            if (_soundLength <= 0f)
            {
                CancelInvoke("_AnimationStepForFairytale");
                _soundLength = 0f;
                SetSprite(_framesOfAnimation[0]);
            }
        }

        public void PlayAnimation()
        {
            if (!_initializedAnimation)
            {
                // Loading is deferred to the first play, so SetPrefabFolder has to be called
                // before it.
                InitializeAnimation(_prefabFolder);
                _initializedAnimation = true;
            }
            if (_framesOfAnimation.Length == 0)
            {
                return;
            }
            if (_animationSequence != null)
            {
                InvokeRepeating("_AnimationStep", 0f, 0.1f);
                if (_sounds.Length > 0)
                {
                    SoundManager.instance.playSingleSound(_sounds, 1.0f);
                }
            }
            else if (_framesOfAnimation.Length > 0 && _sounds.Length > 0)
            {
                InvokeRepeating("_AnimationStepForFairytale", 0f, 0.3f);
                _soundLength = SoundManager.instance.playSingleSound(_sounds, 1.0f);
            }
        }

        public bool IsOnPanel
        {
            set { _isOnPanel = value; }
        }

    }
}
