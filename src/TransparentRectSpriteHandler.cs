/*
 * A clickable sprite: a press sends "caravan-to-hide" with an empty argument, and
 * GetTransparentAndDestroy only sets the animator's goTransparent flag. The click methods are
 * explicit interface members, reachable only through IUserInputConsumer.
 */
using UnityEngine;
using Common;
using Common.Messages;
using Common.UserInput;

namespace ColoredCrossroads
{
    public class TransparentRectSpriteHandler : MonoSpriteHandler, IUserInputConsumer
    {
		public void GetTransparentAndDestroy()
		{
			GetComponent<Animator>().SetBool("goTransparent",true);
		}
		
        void IUserInputConsumer.OnClickDown()
        {
			MessagesManager.instance.SendMessageCommand("caravan-to-hide","",null);
        }

        void IUserInputConsumer.OnClickUp()
        {
        }

        public bool RelayClick
        {
            get { return false; }
            set { ; }
        }
    }
}
