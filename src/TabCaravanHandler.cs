/*
 * Shows the caravan tab for a given world on the Panel layer. It slides the tab between a hidden
 * and a shown height in 0.1-unit steps every 0.05 s. Clicking the tab broadcasts
 * tab-caravan-clicked.
 */
using Common;
using Common.Messages;
using Common.UserInput;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace ColoredCrossroads {
	public class TabCaravanHandler : MonoSpriteHandler, IUserInputConsumer {

		private float _hidePositionY = -6.5f;
		private float _showPositionY = -5.747f;
		private float _positionX = -7.074f;

		public void Initialize(string world) {

			IDictionary initializationDict = new Dictionary<string, object>();
			initializationDict ["sprite-reference"] = "Textures/ColoredCrossroads/" + world + "/caravan-tab";
			initializationDict ["sorting-layer-name"] = "Panel";
			base.Initialize (initializationDict);
			// The tab starts at the shown height.
			SetLocalPosition (new Vector3(_positionX, _showPositionY, 0));
			this.CheckAndAddComponent<BoxCollider2D> ();
		}

		public void Eject (){
			InvokeRepeating ("MoveUp", 0.1f, 0.05f); 
		}
		private void MoveUp() {
			transform.localPosition += new Vector3(0, 0.1f, 0);
			// From the hidden height of -6.5, it takes 8 steps to pass -5.747, the last at 0.45 s
			// including the 0.1 s delay. The tab is then snapped to exactly -5.747.
			if (transform.localPosition.y > _showPositionY) {
				CancelInvoke ("MoveUp");
				transform.localPosition = new Vector3(_positionX, _showPositionY, 0);
			}

		}

		public void ReEject () {
			InvokeRepeating ("MoveDown", 0.1f, 0.05f); 
		}
		private void MoveDown() {
			transform.localPosition += new Vector3(0, -0.1f, 0);
			// Once past the hidden height, the tab is snapped to exactly -6.5, which removes an
			// overshoot of up to 0.1.
			if (transform.localPosition.y < _hidePositionY) {
				CancelInvoke ("MoveDown");
				transform.localPosition = new Vector3(_positionX, _hidePositionY, 0);
			}

		}
		public void OnClickDown() {
			MessagesManager.instance.SendMessageCommand ("tab-caravan-clicked");
		}
			
		public void OnClickUp() {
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
