/*
 * Clicking the smoke destroys it and broadcasts caravan-back-to-menu. The click methods are
 * explicit interface implementations, so they can be called only through IUserInputConsumer.
 */
using Common;
using Common.Messages;
using Common.UserInput;
using UnityEngine;
using MiniJSON;

namespace ColoredCrossroads {
	public class SmokeSpriteHandlerClick : MonoBehaviour, IUserInputConsumer {

		void IUserInputConsumer.OnClickDown() {
			GameObject.Destroy (transform.gameObject);
			MessagesManager.instance.SendMessageCommand ("caravan-back-to-menu");
		}

		void IUserInputConsumer.OnClickUp() {
		}

		public bool RelayClick {
			get {
				return false;
			}
			set {
			}
		}
	}
}
