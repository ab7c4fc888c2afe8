/*
 * Names this sprite handler "Shadow" once the base Awake has run.
 */
using Common;
using UnityEngine;
using MiniJSON;

namespace ColoredCrossroads {
	public class ShadowSpriteHandler : MonoSpriteHandler {

		public override void Awake() {
			base.Awake ();

			SetName ("Shadow");
		}
	}
}
