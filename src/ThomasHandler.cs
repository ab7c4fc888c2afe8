/*
 * Drives the walking character: animator parameters for walking, talking, crying, sitting and joy,
 * the sound clips that go with them, a speech bubble holding one symbol, and per-frame depth.
 * _walkMode is shared state: StartWalking, SetWalkingFast, SetWalkingNormal and WalkReverse all
 * take animator speed from it. The walking loop is always keyed "thomas-walk", so any of them can
 * stop or swap it. setStateFromDict places and orients the character, and Update then rewrites z
 * every frame. At most one bubble is kept in _bubble; DestroyBubble clears it, and the talking
 * methods call it.
 */
using UnityEngine;
using System.Collections;
using Common;

namespace ColoredCrossroads
{
    public class ThomasHandler : MonoSpriteHandler
    {
        private Animator _animator = null;
        /// <summary>
        /// The bubble now shown, or null. It is parented to this transform, so it moves with the
        /// character and is destroyed with it.
        /// </summary>
        private MonoSpriteHandler _bubble = null;
        private bool _walkReverse = false;
        /// <summary>
        /// When set, Update uses it instead of the current y as the depth source. setStateFromDict
        /// resets it to null when its dictionary lacks the key.
        /// </summary>
        private float? _tmpHotSpotY = null;
        private WalkMode _walkMode = WalkMode.NORMAL;
        private Directions _actualDirection;
        private bool _wasSitDownBeforeTalking;


        public override void Awake()
        {
            base.Awake();
            SetName("Sprite(Thomas)");
            _tmpHotSpotY = null;
            _walkMode = WalkMode.NORMAL;
            _animator = GetComponent<Animator>();
        }

		public Directions ActualDirection
		{
			get { return _actualDirection; }
		}        

        public bool WalkReverse
        {
            get { return _walkReverse; }
            // Reverse or FAST mode gives speed 3, otherwise 1: true gives 3, false with FAST gives
            // 3, false with NORMAL gives 1. Setting it neither starts nor stops walking.
            set { _animator.speed = value || _walkMode == WalkMode.FAST ? 3 : 1;_walkReverse = value; }
        }

        /// <summary>
        /// Replacing the collider makes Unity size the new BoxCollider2D to the sprite shown at
        /// that moment; an object without a collider gets none. Destroy takes effect at frame end,
        /// so both colliders exist until then.
        /// </summary>
        private void _UpdateCollider()
        {
            var collider = transform.GetComponent<BoxCollider2D>();
            if (collider != null)
            {
                Destroy(collider);
                gameObject.AddComponent<BoxCollider2D>();
            }
        }

        public void UpdateCollider()
        {
            // Runs _UpdateCollider after 0.25 s; Invoke finds it by name, so the string must
            // match.
            Invoke("_UpdateCollider",0.25f);
        }

        public float? TmpHotSpotY
        {
            get { return _tmpHotSpotY; }
            set { _tmpHotSpotY = value; }
        }

        public void PlaySimpleSound(string name)
        {
			var clips = Resources.LoadAll<AudioClip>("Sounds/ColoredCrossroads/Thomas/"+name);
			SoundManager.instance.playSingleSound(clips);
        }

        public void StartWalking()
        {
			// NORMAL uses the "walk" clip at animator speed 1, and FAST uses "walk-fast" at speed
			// 3.
			string name = _walkMode == WalkMode.NORMAL ? "walk":"walk-fast";

			var clip = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Thomas/"+name);
			SoundManager.instance.playLoopingSound(clip, "thomas-walk", SoundManager.SoundType.EFFECTS);

            _animator.speed = _walkMode == WalkMode.NORMAL ? 1 : 3;
            _animator.SetBool("Walking", true);
            
           
        }

        /// <summary>
        /// Unlike StartWalking, it plays no sound and always uses speed 3, whatever _walkMode
        /// holds.
        /// </summary>
        public void StartWalkingReverse()
        {
            _animator.speed = 3;
            _animator.SetBool("Walking", true);
        }

        public void StopWalking()
        {
            SoundManager.instance.stopLoopingSound("thomas-walk");
            
            _animator.SetBool("Walking", false);
            _animator.SetTrigger("OnIdle");
			            
        }

        /// <summary>
        /// The Is* checks read only layer 0's current state by name. While a transition runs, that
        /// is still the state being left.
        /// </summary>
        public bool IsSitting()
        {
            return _animator.GetCurrentAnimatorStateInfo(0).IsName("Sit Down");
        }

        public bool IsWalking()
        {
            return _animator.GetCurrentAnimatorStateInfo(0).IsName("Walking");
        }

        public bool IsOnIdle()
        {
            return _animator.GetCurrentAnimatorStateInfo(0).IsName("On Idle");
        }

        public bool IsCrying()
        {
            return _animator.GetCurrentAnimatorStateInfo(0).IsName("Cry");
        }


        public void SetWalkingFast()
        {
			_walkMode = WalkMode.FAST;
            // When not walking, only the mode changes, and the next StartWalking applies it. While
            // walking, speed and clip switch at once by stopping and restarting the "thomas-walk"
            // loop.
            if (IsWalking())
            {
				_animator.speed = 3;
                
                SoundManager.instance.stopLoopingSound("thomas-walk");
                var clip = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Thomas/walk-fast");
				SoundManager.instance.playLoopingSound(clip, "thomas-walk", SoundManager.SoundType.EFFECTS);
			}
        }

        public void SetWalkingNormal()
        {
			_walkMode = WalkMode.NORMAL;
            if (IsWalking())
            {
				_animator.speed = 1;
                
                SoundManager.instance.stopLoopingSound("thomas-walk");
                var clip = Resources.Load<AudioClip>("Sounds/ColoredCrossroads/Thomas/walk");
				SoundManager.instance.playLoopingSound(clip, "thomas-walk", SoundManager.SoundType.EFFECTS);
				
			}
        }

		public void StartJoyance()
		{
			// Resets the mode to NORMAL, so a later StartWalking walks at speed 1.
			_walkMode = WalkMode.NORMAL;
			_animator.speed = 1;
			_animator.SetBool("Walking", false);
			_animator.SetTrigger("Joyance");
			
			var clips = Resources.LoadAll<AudioClip>("Sounds/ColoredCrossroads/Thomas/come-to-finish");
			SoundManager.instance.playSingleSound(clips);
		}     
		
		public void StopTalking()
		{		
			_animator.SetBool("Talking",false);
			_animator.SetTrigger("OnIdle");						
		}
		
        /// <summary>
        /// Returns the clip time from SoundManager and schedules StopTalking after that time, so
        /// the talk animation ends with the speech. Any bubble is removed.
        /// </summary>
        public float StartTalking(string soundName)
        {
			var clips = Resources.LoadAll<AudioClip>("Sounds/ColoredCrossroads/Thomas/"+soundName);
			var time = SoundManager.instance.playSingleSound(clips);			
           
			_animator.speed = 1;
			_animator.SetBool("Walking",false);
			_animator.SetTrigger("OnIdle");
			_animator.SetBool("Talking",true);
			
			DestroyBubble();
			
			Invoke("StopTalking", time);
            return time;
        }

        /// <summary>
        /// Unlike StartTalking, nothing is scheduled: the Cry trigger is set after Talking, and the
        /// character stays there until StopCrying sets OnIdle. The returned clip time lets callers
        /// time that.
        /// </summary>
        public float StartTalkingAndCry(string soundName)
        {
            var clips = Resources.LoadAll<AudioClip>("Sounds/ColoredCrossroads/Thomas/" + soundName);
            var time = SoundManager.instance.playSingleSound(clips);

            _animator.speed = 1;
            _animator.SetBool("Walking", false);
            _animator.SetTrigger("Talking");

            DestroyBubble();

            _animator.SetTrigger("Cry");
            return time;
        }

        public void StopCrying()
        {
            _animator.SetTrigger("OnIdle");
        }

        public void StartTalkingBeforeOwl()
        {
            var clips = Resources.LoadAll<AudioClip>("Sounds/ColoredCrossroads/Thomas/stop-before-owl");
            SoundManager.instance.playSingleSound(clips);

            _animator.speed = 1;
            _animator.SetBool("Walking", false);
            _animator.SetTrigger("TalkingBeforeOwl");
        }

		/// <summary>
		/// Direction 1 is the value setStateFromDict uses for RIGHT, so the character ends facing
		/// right.
		/// </summary>
		public void OnFinishJoyance()
		{
			_animator.SetBool("Walking",false);
			_animator.SetTrigger("OnIdle");	
			_animator.SetFloat("Direction", 1f);	
		}

		/// <summary>
		/// Also ends talking. lookToRight turns the character right (Direction 1); otherwise the
		/// facing is kept.
		/// </summary>
		public void StandUp(bool lookToRight = false)
		{
			StopWalking();
			_animator.SetBool("Talking",false);
			_animator.SetTrigger("OnIdle");	
			if (lookToRight)
				_animator.SetFloat("Direction", 1f);
			
		}

        /// <summary>
        /// Each key is optional, and z is always kept. Values are unboxed with casts, so X, Y,
        /// Scale and TmpHotSpotY must hold boxed floats, as a boxed double or int throws
        /// InvalidCastException.
        /// </summary>
        public void setStateFromDict(System.Collections.IDictionary stateDict)
        {
            
            Vector3 tmpVector = new Vector3(gameObject.transform.position.x, 
                                            gameObject.transform.position.y, 
                                            gameObject.transform.position.z);
            if (stateDict.Contains("X"))
            {
                tmpVector.x = (float)stateDict["X"];
            }
            if (stateDict.Contains("Y"))
            {
                tmpVector.y = (float)stateDict["Y"];
            }

            gameObject.transform.position = tmpVector;

            if (stateDict.Contains("Direction"))
            {
                _actualDirection = (Directions)stateDict["Direction"];
                // Animator Direction codes are UP 0, RIGHT 1, DOWN 2 and LEFT 3. Any other value
                // updates _actualDirection but leaves the animator as it was.
                switch ((Directions)stateDict["Direction"])
                {
                    case Directions.UP:
                        _animator.SetFloat("Direction", 0f);
                        break;
                    case Directions.RIGHT:
                        _animator.SetFloat("Direction", 1f);
                        break;
                    case Directions.DOWN:
                        _animator.SetFloat("Direction", 2f);
                        break;
                    case Directions.LEFT:
                        _animator.SetFloat("Direction", 3f);
                        break;
                    default:
                        break;
                }
                                              
            }

            if (stateDict.Contains("Scale"))
            {
                float scale = (float)stateDict["Scale"];
                // Scale is uniform on all three axes; for example, 0.8 gives (0.8, 0.8, 0.8).
                gameObject.transform.localScale = new Vector3(scale, scale, scale);
            }

            if (stateDict.Contains("TmpHotSpotY"))
                _tmpHotSpotY = (float)stateDict["TmpHotSpotY"];
            else
                _tmpHotSpotY = null;
        }


        /// <summary>
        /// Z follows y (or TmpHotSpotY when set) minus 0.0001; for example, at y = 2, z becomes
        /// 1.9999. Depth therefore tracks vertical position, offset just below the reference value.
        /// </summary>
        public void Update()
        {
            var updatedPosition = transform.position;
            updatedPosition.z = _tmpHotSpotY.HasValue ? (float)_tmpHotSpotY : transform.position.y;
            updatedPosition.z -= 0.0001f;
            transform.position = updatedPosition;
        }

        public void CreateBubbleWith(string spriteCommandName, string worldName)
        {
            // An existing bubble is kept unchanged, with its old symbol.
            if (_bubble) return;
            // Above y 3.1 the smaller prefab is used; for example, y = 3.5 picks Smaller and
            // places the symbol at (0.55, 0.55).
            var bubbleName = transform.position.y > 3.1f ? "Smaller" : "Default";
            var spriteBubble = Resources.Load<GameObject>("Textures/ColoredCrossroads/Thomas/_bubble/" + bubbleName);
            _bubble = Instantiate(spriteBubble).GetComponent<MonoSpriteHandler>();
            _bubble.SetName("Bubble");
            _bubble.SetParent(transform);
            // Right of x = 0 the bubble shifts left and mirrors: x = 2 gives local position
            // (-0.15, 1.21, 0) and scale (-1, 1, 1). The symbol is a child, so it mirrors with it.
            _bubble.transform.localPosition = new Vector3((transform.position.x > 0 ? -1 : 1) * 0.15f, 1.21f, 0);
            _bubble.transform.localScale = new Vector3(transform.position.x > 0 ? -1 : 1, 1, 1);

            _bubble.SortingLayer = "Panel";
            _bubble.SortingOrder = 4;

            // The symbol is a new empty object parented to the bubble. Order 5 on the same layer
            // draws it above the bubble's 4.
            var symbolToCommand = new GameObject().AddComponent<MonoSpriteHandler>();
            // The path is built from the world and command names; a missing asset gives a null
            // sprite.
            var symbolToCommandSprite = Resources.Load<Sprite>("Textures/ColoredCrossroads/" + worldName + "/Panel/Command/Destination/" + spriteCommandName + "/primary");
            symbolToCommand.SetSprite(symbolToCommandSprite);
            symbolToCommand.SetName("symbol");
            symbolToCommand.SetParent(_bubble.transform);

            if (bubbleName == "Default")
                symbolToCommand.transform.localPosition = new Vector3(0.9f,0.9f,0);
            else
                symbolToCommand.transform.localPosition = new Vector3(0.55f,0.55f,0);

            symbolToCommand.SortingLayer = "Panel";
            symbolToCommand.SortingOrder = 5;
        }
		
		public void SitdownWithMonocular()
        {
            _animator.SetBool("Walking", false);
			_animator.SetBool("Talking",false);
			_animator.SetTrigger("SitDown");
            _animator.SetFloat("SitDownMode", 2f);
        }

        public void SitdownWithPaper()
        {
            _animator.SetBool("Walking", false);
			_animator.SetBool("Talking",false);
			_animator.SetTrigger("SitDown");
            _animator.SetFloat("SitDownMode", 1f);
        }

		/// <summary>
		/// The sit-down flags are always set; only bubble creation is skipped when one exists,
		/// which leaves the old bubble and symbol. This variant uses threshold 3.3 and a
		/// question-mark symbol.
		/// </summary>
		public void SitdownAndCreateBubbleWithQ(string worldName)
		{
			_animator.SetBool("Walking",false);
			_animator.SetBool("Talking",false);
			_animator.SetTrigger("SitDown");
			_animator.SetFloat("SitDownMode", 0f);

			if (_bubble) return;
			var bubbleName = transform.position.y > 3.3f ? "Smaller" : "Default";
			var spriteBubble = Resources.Load<GameObject>("Textures/ColoredCrossroads/Thomas/_bubble/" + bubbleName);
			_bubble = Instantiate(spriteBubble).GetComponent<MonoSpriteHandler>();
			_bubble.SetName("Bubble");
			_bubble.SetParent(transform);			
			_bubble.SortingLayer = "Panel";
			_bubble.SortingOrder = 4;			
			_bubble.transform.localPosition = new Vector3(-0.1f, 0.75f, 0);
			_bubble.transform.localScale = new Vector3(transform.position.x > 0 ? -1 : 1, 1, 1);

			var symbolToCommand = new GameObject().AddComponent<MonoSpriteHandler>();
			var symbolToCommandSprite = Resources.Load<Sprite>("Textures/ColoredCrossroads/" + worldName + "/Panel/Route/Symbols/questionmark");
			symbolToCommand.SetSprite(symbolToCommandSprite);
			symbolToCommand.SetName("symbol");
			symbolToCommand.SetParent(_bubble.transform);

			if (bubbleName== "Default" )
				symbolToCommand.transform.localPosition = new Vector3(0.93f,0.85f,0);
			else
				symbolToCommand.transform.localPosition = new Vector3(0.52f,0.55f,0);

			symbolToCommand.SortingLayer = "Panel";
			symbolToCommand.SortingOrder = 5;
		}

		/// <summary>
		/// A bubble already shown is replaced by the new one.
		/// </summary>
		public void SitdownAndCreateBubbleWith(string spriteCommandName, string worldName)
		{
			_animator.SetBool("Walking",false);
			_animator.SetBool("Talking",false);
			_animator.SetTrigger("SitDown");
			_animator.SetFloat("SitDownMode", 0f);

			DestroyBubble();

            // The size threshold here is y 2.85, lower than the 3.1 and 3.3 used by the other
            // bubble methods.
            var bubbleName = transform.position.y > 2.85f ? "Smaller" : "Default";
			var spriteBubble = Resources.Load<GameObject>("Textures/ColoredCrossroads/Thomas/_bubble/" + bubbleName);
			_bubble = Instantiate(spriteBubble).GetComponent<MonoSpriteHandler>();
			_bubble.SetName("Bubble");
			_bubble.SetParent(transform);						
			_bubble.transform.localPosition = new Vector3(-0.1f, 0.75f, 0);
			_bubble.SortingLayer = "Panel";
			_bubble.SortingOrder = 4;
			_bubble.transform.localScale = new Vector3(transform.position.x > 0 ? -1 : 1, 1, 1);

			var symbolToCommand = new GameObject().AddComponent<MonoSpriteHandler>();
			var symbolToCommandSprite = Resources.Load<Sprite>("Textures/ColoredCrossroads/" + worldName + "/Panel/Command/Destination/" + spriteCommandName + "/primary");
			symbolToCommand.SetSprite(symbolToCommandSprite);
			symbolToCommand.SetName("symbol");
			symbolToCommand.SetParent(_bubble.transform);

			if (bubbleName== "Default" )
				symbolToCommand.transform.localPosition = new Vector3(0.93f,0.85f,0);
			else
				symbolToCommand.transform.localPosition = new Vector3(0.52f,0.55f,0);

			symbolToCommand.SortingLayer = "Panel";
			symbolToCommand.SortingOrder = 5;
		}

		public void DestroyBubble()
		{
            // Unity's overloaded != also treats an already destroyed object as null. Destroy runs
            // at frame end, but clearing _bubble at once lets a new bubble be created in the same
            // frame.
            if (_bubble != null)
            {
                Destroy(_bubble.gameObject);
                _bubble = null;
            }
		}

    }
}
