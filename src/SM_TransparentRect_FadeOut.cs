using UnityEngine;

namespace ColoredCrossroads
{
    /// <summary>
    /// End of the fade started by TransparentRectSpriteHandler.GetTransparentAndDestroy: the rectangle
    /// (and the arrow on it) is removed, so it no longer takes clicks.
    /// </summary>
    public class SM_TransparentRect_FadeOut : StateMachineBehaviour
    {
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Object.Destroy(animator.gameObject);
        }
    }
}
