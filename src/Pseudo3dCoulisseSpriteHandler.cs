/*
 * Sprite handler base for pseudo-3D depth: every frame it copies the y coordinate into z, so lower
 * objects get a smaller z; Initialize only passes the configuration on.
 */
namespace ColoredCrossroads
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Common;
    using Common.UserInput;
    using Common.Messages;

    public class Pseudo3dCoulisseSpriteHandler : MonoSpriteHandler
    {
        public override void Initialize(IDictionary configurationDict)
        {
            base.Initialize(configurationDict);
        }
        public virtual void Update()
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y);
        }

    }
}
