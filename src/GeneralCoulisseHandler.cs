/*
 * Controls a placed scenery piece. Initialize attaches handlers to the primary and shadow
 * children, and Awake ensures a drag component that Dragable switches on and off. Clicks can zoom
 * the piece, and two timed animations either shrink and destroy it or shake it sideways. The top
 * and bottom borders come from the children's collider bounds.
 */
using Common;
using Common.Messages;
using Common.Primitives;
using Common.UserInput;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace ColoredCrossroads {

	public class GeneralCoulisseHandler : MonoHandler, IUserInputConsumer {
		
		private bool _dragable = false;
		private bool _zoomInOnClick = false;
		private bool _zoomOutOnClick = false;

		private int _animationDestroyIndex;
		private int _animationUnlockedIndex;
		private GeneralCoulisseSpriteHandler _primarySprite;
		private GeneralCoulisseSpriteHandler _shadowSprite;

		public void Awake() {
			// The drag component is added here so the Dragable setter can find it later.
			this.CheckAndAddComponent<GeneralCoulisseHandlerDrag> ();
		}


		public override void Initialize(IDictionary configurationDict) {
			base.Initialize (configurationDict);
			foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>()) {
				if (spriteRenderer.name.ToUpper () == "primary".ToUpper()) {
					_primarySprite = spriteRenderer.gameObject.AddComponent<GeneralCoulisseSpriteHandler> ();
					_primarySprite.SetName ("primary");
				} else if (spriteRenderer.name.ToUpper () == "shadow".ToUpper()) {
					_shadowSprite = spriteRenderer.gameObject.AddComponent<GeneralCoulisseSpriteHandler> ();
					_shadowSprite.SetName ("shadow");
					bool? showShadow = configurationDict.GetOrNull<bool?> ("shadow");
					if (showShadow != null && showShadow == false) {
						_shadowSprite.Hide ();
					}
				}
			}
		}

		private void _AnimationToDestroyStep() {
			_animationDestroyIndex ++;			
			// The factor drops each tick: 0.7, 0.5, 0.3, 0.1, then -0.1 at step 5, which mirrors
			// the scale. By that point the combined factor is about -0.00105.
			transform.localScale = transform.localScale * (0.9f - _animationDestroyIndex / 5f);
			// Destroys the object on the tenth tick, 0.45 s after the first.
			if (_animationDestroyIndex > 9) {
				_animationDestroyIndex = 0;
				CancelInvoke ("_AnimationToDestroyStep");
				GameObject.Destroy (transform.gameObject);
			}
		}

		public void AnimationToDestroy() {
			AudioClip audioClip = Resources.Load<AudioClip> ("Sounds/ColoredCrossroads/Coulisse/coulisse-to-destroy");
			SoundManager.instance.playSingleSound (audioClip);
			InvokeRepeating ("_AnimationToDestroyStep", 0, 0.05f);
		}

		private void _AnimationToUnlockedStep() {
			_animationUnlockedIndex ++;	
			Vector3 position = transform.position;
			float diffPosition;
			// Alternates left and right with shrinking steps. Step 1 moves by about -0.185
			// (11^1.01 / 61), step 2 by about +0.185, step 3 by about -0.151 (9^1.01 / 61), and so
			// on down to ±0.016.
			if (_animationUnlockedIndex % 2 == 0) {
				diffPosition = Mathf.Pow (13 - _animationUnlockedIndex, 1.01f) / 61;
			} else {
				diffPosition = -1 * Mathf.Pow (13 - _animationUnlockedIndex - 1, 1.01f) / 61;
			}
			position.x = position.x + diffPosition;
			transform.position = position;
			// Stopping after step 12 completes six left-right pairs that cancel, so the piece ends
			// where it started, up to rounding.
			if (_animationUnlockedIndex > 11) {
				_animationUnlockedIndex = 0;
				CancelInvoke ("_AnimationToUnlockedStep");
			}
		}

		public void AnimationToUnlocked() {
			InvokeRepeating ("_AnimationToUnlockedStep", 0, 0.05f);
		}

		public float TopBorderCoordinate {
			get {
				float top = transform.position.y;
				foreach (GeneralCoulisseSpriteHandler spriteHandler in GetComponentsInChildren<GeneralCoulisseSpriteHandler>()) {
					PolygonCollider2D pc = spriteHandler.GetComponent<PolygonCollider2D> ();
					if (pc) {
						top = pc.bounds.max.y > top ? pc.bounds.max.y : top;
					}
				}
				return top;
			}
		}

		public float BottomBorderCoordinate {
			get {
				float bottom = transform.position.y;
				foreach (GeneralCoulisseSpriteHandler spriteHandler in GetComponentsInChildren<GeneralCoulisseSpriteHandler>()) {
					PolygonCollider2D pc = spriteHandler.GetComponent<PolygonCollider2D> ();
					if (pc) {
						bottom = pc.bounds.min.y < bottom ? pc.bounds.min.y : bottom;
					}
				}
				return bottom;
			}
		}

		public float Height {
			get {
				return TopBorderCoordinate - BottomBorderCoordinate;
			}
		}

		public bool Dragable {
			get {
				return _dragable;
			}
			set {
				_dragable = value;
				// Keeps the drag component's flag in step with the stored value.
				GetComponent<GeneralCoulisseHandlerDrag> ().IsDraggable = value;
			}
		}

		public bool ZoomInOnClick {
			get {
				return _zoomInOnClick;
			}
			set {
				_zoomInOnClick = value;
			}
		}

		public bool ZoomOutOnClick {
			get {
				return _zoomOutOnClick;
			}
			set {
				_zoomOutOnClick = value;
			}
		}

		public void OnClickDown() {
			if (ZoomInOnClick || ZoomOutOnClick) {
				// Zoom in wins when both flags are set. Each click multiplies the scale, so three
				// zoom-in clicks give 1.1^3 ≈ 1.33.
				float change = ZoomInOnClick ? 1.1f : 0.9f;
				transform.localScale = transform.localScale * change;
			}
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
