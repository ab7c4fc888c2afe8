/*
 * Places a balloon from configuration and drives its animations. Initialize reads the position and
 * sprite folder, moves the object, and loads the shadow and primary sprites into the two child
 * handlers. The trigger methods and IsOnIdle use the Animator cached in Awake.
 */
using Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColoredCrossroads
{
    public class BalloonObject : MonoHandler
    {
        public BalloonSpriteHandler _balloon;
        public ShadowSpriteHandler _shadow;
        private Animator _animator;

        public void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public override void Initialize(IDictionary configurationDict)
        {
            base.Initialize(configurationDict);

            float posX = configurationDict.GetOrNull<IDictionary>("local-position").GetOrThrow<float>("x");
            float posY = configurationDict.GetOrNull<IDictionary>("local-position").GetOrThrow<float>("y");
            // The configured y also becomes z, and the drawn y is 0.02 lower; for example, (1,
            // 1.5) gives (1, 1.48, 1.5).
            Vector3 newPos = new Vector3(posX, posY - 0.02f, posY);
            transform.position = newPos;

            string spriteFolder = configurationDict.GetOrNull<string>("sprite-folder");

            Sprite shadowSprite = Resources.Load<Sprite>(spriteFolder + "/shadow");
            _shadow.SetSprite(shadowSprite);

            Sprite balloonSprite = Resources.Load<Sprite>(spriteFolder + "/primary");
            _balloon.SetSprite(balloonSprite);

        }

        public void StartThomasTowards()
        {
            _animator.SetTrigger("thomasTowards");
            // Clearing a still-pending flyUp trigger keeps it from firing after the towards
            // transition.
            _animator.ResetTrigger("flyUp");
        }

        public void StartThomasUnder()
        {
            _animator.SetTrigger("flyUp");            
        }

        public void StartThomasGoAway()
        {
            _animator.SetTrigger("thomasGoAway");
        }

        public bool IsOnIdle()
        {
            // Checks only the base layer (index 0).
            return _animator.GetCurrentAnimatorStateInfo(0).IsName("On Idle");
        }
    }
}
