/*
 * After base initialization, every child renderer named primary, compared case-insensitively, is
 * moved onto the Coulisse sorting layer and given a depth taken from its height.
 */
using Common;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace ColoredCrossroads {

	public class BridgeObjectHandler : MonoHandler {

		public override void Initialize(IDictionary configurationDict) {
			base.Initialize (configurationDict);
			foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>()) {
				if (spriteRenderer.name.ToUpper () == "primary".ToUpper()) {
				
					spriteRenderer.gameObject.GetComponent<SpriteRenderer> ().sortingLayerName = "Coulisse";
					// z copies y so depth follows height on screen; for example, a sprite at y =
					// -2 gets z = -2.
					spriteRenderer.transform.position = new Vector3 (spriteRenderer.transform.position.x, spriteRenderer.transform.position.y, spriteRenderer.transform.position.y);
				}
			}
		}
	}
}
