/*
 * Draws these sprites on the Panel sorting layer at order 3, set when the component wakes.
 */
using Common;
using UnityEngine;
using MiniJSON;

namespace ColoredCrossroads {
	public class DummyGeneralCoulisseSpriteHandler : MonoSpriteHandler {

		public override void Awake() {
			base.Awake ();
			SortingOrder = 3;
			SortingLayer = "Panel";
		}
	}
}
