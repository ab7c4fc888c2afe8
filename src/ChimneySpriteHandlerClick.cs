/*
 * A click spawns one smoke puff above the chimney with a sound, and further clicks do nothing
 * while that puff is still a child.
 */
using Common;
using Common.UserInput;
using UnityEngine;
using System;
using MiniJSON;

namespace ColoredCrossroads {
	public class ChimneySpriteHandlerClick : MonoBehaviour, IUserInputConsumer {

		public void OnClickDown() {
			// A Unity object converts to false when none is found, so at most one smoke child is
			// created per chimney.
			bool isSmoke = (bool)GetComponentInChildren<SmokeSpriteHandlerClick> ();
			if (!isSmoke) {
				GetComponentInChildren<Animator> ().SetTrigger ("makeSmoke");
				AudioClip audioClip = Resources.Load<AudioClip> ("Sounds/Caravan/smoke");
				SoundManager.instance.playSingleSound (audioClip);
				GameObject smoke = UnityEngine.Object.Instantiate (Resources.Load<GameObject> ("Textures/Caravan/Smoke/smoke-with-menu"));
				smoke.transform.parent = transform;
				// The puff is placed 0.6 units above the chimney's pivot.
				smoke.transform.position = transform.position + new Vector3 (0, 0.6f, 0);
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
