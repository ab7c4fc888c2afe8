/*
 * Sets up a destination scenery piece by attaching animation handlers to the children named
 * primary and shadow and hiding the shadow when configured to. It also tells the primary sprite
 * which folder holds its animation. A click plays that animation, and BottomBorderCoordinate
 * reports the lowest collider edge.
 */
using Common;
using Common.UserInput;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace ColoredCrossroads {

	public class DestinationCoulisseHandler : MonoHandler, IUserInputConsumer {
		
		private DestinationCoulisseSpriteHandler _primarySprite;
		private DestinationCoulisseSpriteHandler _shadowSprite;

		public override void Initialize(IDictionary configurationDict) {
			base.Initialize (configurationDict);
			foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>()) {
				if (spriteRenderer.name.ToUpper () == "primary".ToUpper()) {
					_primarySprite = spriteRenderer.gameObject.AddComponent<DestinationCoulisseSpriteHandler> ();
					_primarySprite.SetName ("primary");
				} else if (spriteRenderer.name.ToUpper () == "shadow".ToUpper()) {
					_shadowSprite = spriteRenderer.gameObject.AddComponent<DestinationCoulisseSpriteHandler> ();
					_shadowSprite.SetName ("shadow");
					bool? showShadow = configurationDict.GetOrNull<bool?> ("shadow");
					// Only an explicit false hides the shadow; a missing key leaves it shown.
					if (showShadow != null && showShadow == false) {
						_shadowSprite.Hide ();
					}
				}
			}

			if (_primarySprite) {
				string prefabFolder = configurationDict.GetOrNull<string> ("prefab-reference");
				// Keeps the path up to the last slash, so A/B/piece gives A/B. A reference with no
				// slash makes LastIndexOf return -1, and then Substring throws.
				prefabFolder = prefabFolder.Substring (0, prefabFolder.LastIndexOf ("/"));
				_primarySprite.SetPrefabFolder (prefabFolder);
			}
		}

		public void PlayAnimation() {
			if (_primarySprite) {
				_primarySprite.PlayAnimation ();
			}
		}

		public float BottomBorderCoordinate {
			get {
				float bottom = transform.position.y;
				// Starts from the pivot height, so the result is never above the pivot. Children
				// without a PolygonCollider2D are ignored.
				foreach (Pseudo3dCoulisseSpriteHandler spriteHandler in GetComponentsInChildren<Pseudo3dCoulisseSpriteHandler>()) {
					PolygonCollider2D pc = spriteHandler.GetComponent<PolygonCollider2D> ();
					if (pc) {
						bottom = pc.bounds.min.y < bottom ? pc.bounds.min.y : bottom;
					}
				}
				return bottom;
			}
		}

		public void OnClickDown() {
			PlayAnimation ();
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
