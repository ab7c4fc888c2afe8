/*
 * Manages a draggable copy of a scenery piece shown on a panel. Initialize reads the required
 * prefab reference, attaches sprite handlers to the primary and shadow children, and shrinks the
 * piece to at most maxHeight tall. The border properties measure the children's collider bounds,
 * and SetLeftBottomOnPosition uses them to anchor the piece and record its home. Dragging enlarges
 * the piece; releasing it broadcasts dummy-coulisse-drag-end, restores its scale and sends it
 * home.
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

	public class DummyGeneralCoulisseHandler : MonoHandler, IDragConsumer {

		private DummyGeneralCoulisseSpriteHandler _primarySprite;
		private DummyGeneralCoulisseSpriteHandler _shadowSprite;
		public const float maxHeight = 1.2f;
		/// <summary>
		/// Scale factor chosen in Initialize. Drag start adds 0.1 to it, and drag end restores it.
		/// </summary>
		private float _originalScale;
		private Vector3 _homeLocalPosition;
		public string prefabPath;

		public override void Initialize(IDictionary configurationDict) {
			base.Initialize (configurationDict);
			prefabPath = configurationDict.GetOrThrow<string> ("prefab-reference");
			foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>()) {
				if (spriteRenderer.name.ToUpper () == "primary".ToUpper()) {
					_primarySprite = spriteRenderer.gameObject.AddComponent<DummyGeneralCoulisseSpriteHandler> ();
					_primarySprite.SetName ("primary");
				} else if (spriteRenderer.name.ToUpper () == "shadow".ToUpper()) {
					_shadowSprite = spriteRenderer.gameObject.AddComponent<DummyGeneralCoulisseSpriteHandler> ();
					_shadowSprite.SetName ("shadow");
				}
			}

			// A piece 2.4 units tall gets 1.2 / 2.4 = 0.5, while one 1.0 unit tall keeps 1. Height
			// is measured before this scale is applied.
			_originalScale = Height > maxHeight ? maxHeight / Height : 1;
			SetScale (_originalScale);
		}

		public void GotoHomePosition() {
			transform.localPosition = _homeLocalPosition;
		}

		public void SetLeftBottomOnPosition(Vector3 position) {
			Vector3 leftBottom = new Vector3 (LeftBorderCoordinate, BottomBorderCoordinate, 0);
			// Shifts the piece by the offset between its pivot and its lower-left corner, so that
			// corner lands on position. For example, a corner 1 unit left of and 0.5 below the
			// pivot places the pivot at position + (1, 0.5).
			transform.position = position - (leftBottom - transform.position);
			_homeLocalPosition = transform.position;
		}

		public float Height {
			get {
				return TopBorderCoordinate - BottomBorderCoordinate;
			}
		}

		public float Width {
			get {
				return RightBorderCoordinate - LeftBorderCoordinate;
			}
		}

		public float RightBorderCoordinate {
			get {
				// Each border starts from the pivot, so the measured bounds always include it.
				// Children without a PolygonCollider2D are ignored.
				float right = transform.position.x;
				foreach (DummyGeneralCoulisseSpriteHandler spriteHandler in GetComponentsInChildren<DummyGeneralCoulisseSpriteHandler>()) {
					PolygonCollider2D pc = spriteHandler.GetComponent<PolygonCollider2D> ();
					if (pc) {
						right = pc.bounds.max.x > right ? pc.bounds.max.x : right;
					}
				}
				return right;
			}
		}

		public float LeftBorderCoordinate {
			get {
				float left = transform.position.x;
				foreach (DummyGeneralCoulisseSpriteHandler spriteHandler in GetComponentsInChildren<DummyGeneralCoulisseSpriteHandler>()) {
					PolygonCollider2D pc = spriteHandler.GetComponent<PolygonCollider2D> ();
					if (pc) {
						left = pc.bounds.min.x < left ? pc.bounds.min.x : left;
					}
				}
				return left;
			}
		}

		public float TopBorderCoordinate {
			get {
				float top = transform.position.y;
				foreach (DummyGeneralCoulisseSpriteHandler spriteHandler in GetComponentsInChildren<DummyGeneralCoulisseSpriteHandler>()) {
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
				foreach (DummyGeneralCoulisseSpriteHandler spriteHandler in GetComponentsInChildren<DummyGeneralCoulisseSpriteHandler>()) {
					PolygonCollider2D pc = spriteHandler.GetComponent<PolygonCollider2D> ();
					if (pc) {
						bottom = pc.bounds.min.y < bottom ? pc.bounds.min.y : bottom;
					}
				}
				return bottom;
			}
		}


		public float OriginalScale {
			get {
				return _originalScale;
			}
		}

		public bool IsDraggable {
			get {
				return true;
			}
			set {
			}
		}

		public void OnUserDragStart () {
			AudioClip audioClip = Resources.Load<AudioClip> ("Sounds/ColoredCrossroads/Coulisse/on-click");
			SoundManager.instance.playSingleSound (audioClip);
			// The 0.1 is added to the factor, not multiplied, so a factor of 0.5 becomes 0.6.
			SetScale (OriginalScale + 0.1f);
		}

		public void OnUserDragEnd () {
			MessagesManager.instance.SendMessageCommand ("dummy-coulisse-drag-end", "", this);
			SetScale (OriginalScale);
			GotoHomePosition ();
		}
	}
}
