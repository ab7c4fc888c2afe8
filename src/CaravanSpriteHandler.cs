/*
 * Drives the caravan's Animator between run-in, run-back, show and hide states and passes the
 * configured map rule to the child poster. Awake caches the Animator and poster, and Initialize
 * and the state methods use them, so Awake must run first. Start subscribes to the parrot's
 * next-map message, which fires the nextMap trigger. Clicks are accepted but do nothing.
 */
using Common;
using Common.Messages;
using Common.UserInput;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace ColoredCrossroads {

	public class CaravanSpriteHandler : MonoHandler, IMessageReciever, IUserInputConsumer {

		private Animator _animator;

		private PosterSpriteHandler _poster;

		/// <summary>
		/// ToShow clears this flag; nothing in this class sets it to true.
		/// </summary>
		public bool wasChangeSettings;

		public void Start() {
			MessagesManager.instance.RegisterMessageReciever ("caravan-parrot-next-map", this);
		}

		public void Awake() {
			SetName ("Caravan");
			_animator = transform.GetComponent<Animator>();
			_poster = GetComponentInChildren<PosterSpriteHandler>();
		}

		public override void Initialize(IDictionary caravanDict) {
			// A null dictionary only fades the half-opaque overlay, and no rule reaches the
			// poster.
			if (caravanDict == null) {
				_GoToTransparent ();
				return;
			}

			// The entrance runs only when start is exactly from-menu; any other value, or no start
			// key, fades the overlay at once.
			if (caravanDict.Contains ("start") && (string)caravanDict ["start"] == "from-menu") {
				RunFromMenu ();
				IDictionary dict = new Dictionary<string, object> ();
				// Clearing "start" marks the entry as handled in the passed dictionary, and a
				// fresh dictionary holding only the rule replaces the stored "caravan" item, so
				// the poster shows that rule after a reload.
				caravanDict ["start"] = "";
				dict ["map-rule"] = caravanDict ["map-rule"];
				GlobalData.instance.SetItem<IDictionary> ("caravan", dict);
			}
			else {
				_GoToTransparent ();
			}

			// The stored value must be a PlayRules, or the cast throws.
			if (caravanDict.Contains ("map-rule")) {
				_poster.Initialize ((PlayRules)caravanDict["map-rule"]);
			}
		}

		private void _GoToTransparent() {
			// Looks among the caravan's siblings, and does nothing when no overlay is found.
			if (transform.parent.Find ("Rect-half-opaque") != null) {
				transform.parent.Find("Rect-half-opaque").GetComponent<Animator> ().SetBool ("goTransparent", true);
			}
		}

		/// <summary>
		/// Stops the loop stored under the key caravan-run, which must match the key used in
		/// _PlayRunningSound.
		/// </summary>
		public void _StopRunningSound() {
			SoundManager.instance.stopLoopingSound ("caravan-run");
		}

		private void _PlayRunningSound() {
			AudioClip audioClip = Resources.Load<AudioClip> ("Sounds/Caravan/run");
			SoundManager.instance.playLoopingSound (audioClip, "caravan-run", 2, 1);
		}

		private void _PlayDoorSound() {
			AudioClip audioClip = Resources.Load<AudioClip> ("Sounds/Caravan/door");
			SoundManager.instance.playSingleSound (audioClip, 1);
		}

		/// <summary>
		/// All other state flags are cleared so only stayOnLeft and runFromMenu remain set. The
		/// running sound stops after 2 s, and the overlay fades 0.2 s after that.
		/// </summary>
		public void RunFromMenu() {
			_animator.SetBool ("runBackToMenu", false);
			_animator.SetBool ("toHide", false);
			_animator.SetBool ("toShow", false);
			_animator.SetBool ("stayOnRight", false);
			_animator.SetBool ("stayOnLeft", true);
			_animator.SetBool ("runFromMenu", true);
			Invoke ("_StopRunningSound", 2);
			Invoke ("_GoToTransparent", 2.2f);
		}

		public void RunBackToMenu() {
			_animator.SetBool ("toHide", false);
			_animator.SetBool ("toShow", false);
			_animator.SetBool ("stayOnRight", false);
			_animator.SetBool ("stayOnLeft", false);
			_animator.SetBool ("runFromMenu", false);
			_animator.SetBool ("runBackToMenu", true);
		}

		/// <summary>
		/// Unlike RunFromMenu, this sets stayOnRight and clears stayOnLeft, so the caravan rests on
		/// the right.
		/// </summary>
		public void ToShow() {
			wasChangeSettings = false;
			_animator.SetBool ("runFromMenu", false);
			_animator.SetBool ("runBackToMenu", false);
			_animator.SetBool ("toHide", false);
			_animator.SetBool ("stayOnLeft", false);
			_animator.SetBool ("stayOnRight", true);
			_animator.SetBool ("toShow", true);
		}

		public void ToHide() {
			_animator.SetBool ("runFromMenu", false);
			_animator.SetBool ("runBackToMenu", false);
			_animator.SetBool ("toShow", false);
			// stayOnLeft and stayOnRight keep whatever values they had.
			_animator.SetTrigger ("toHide");
		}

		public void OnMessage(string messageName, string messageCommand, MonoHandler monoHandler) {
			if (messageName == "caravan-parrot-next-map") {
				_animator.SetTrigger ("nextMap");
			}
		}

		public void OnClickDown() {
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
