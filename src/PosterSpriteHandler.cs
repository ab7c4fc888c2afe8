/*
 * Shows and cycles the current play rule on the caravan poster. Initialize moves the Animator to a
 * stored rule. A click advances to the next rule, plays the poster sound and broadcasts
 * caravan-poster-change-rule with the new rule's name. Awake must run first, because it fetches
 * the Animator and the sound.
 */
using Common;
using Common.Messages;
using Common.UserInput;
using UnityEngine;
using MiniJSON;

namespace ColoredCrossroads {
	public class PosterSpriteHandler : MonoSpriteHandler, IUserInputConsumer {

		private Animator _animator;
		private PlayRules _playRule;
		public AudioClip audioClip;


		public override void Awake() {
			base.Awake ();

			SetName ("Poster");

			_animator = transform.GetComponent<Animator>();
			_playRule = PlayRules.A;
			audioClip = Resources.Load<AudioClip> ("Sounds/Caravan/poster");
		}

		public PlayRules ActualRule {
			get {
				return _playRule;
			}
		}

		public void Initialize(PlayRules playRule) {
			_playRule = playRule;
			// The flags are cumulative, so rule D sets toB, toC and toD and the Animator can pass
			// through each earlier state. A, or any other value, sets nothing.
			switch (_playRule) {
			case PlayRules.B:
				_animator.SetBool ("toB", true);
				break;
			case PlayRules.C:
				_animator.SetBool ("toB", true);
				_animator.SetBool ("toC", true);
				break;
			case PlayRules.D:
				_animator.SetBool ("toB", true);
				_animator.SetBool ("toC", true);
				_animator.SetBool ("toD", true);
				break;
			case PlayRules.E:
				_animator.SetBool ("toB", true);
				_animator.SetBool ("toC", true);
				_animator.SetBool ("toD", true);
				_animator.SetBool ("toE", true);
				break;
			case PlayRules.F:
				_animator.SetBool ("toB", true);
				_animator.SetBool ("toC", true);
				_animator.SetBool ("toD", true);
				_animator.SetBool ("toE", true);
				_animator.SetBool ("toF", true);
				break;
			}
		}

		public void SetNextRule() {
			// Every flag is cleared first so that only the flag for the next rule stays set.
			_animator.SetBool ("toA", false);
			_animator.SetBool ("toB", false);
			_animator.SetBool ("toC", false);
			_animator.SetBool ("toD", false);
			_animator.SetBool ("toE", false);
			_animator.SetBool ("toF", false);
			switch (_playRule) {
			case PlayRules.A:
				_animator.SetBool ("toB", true);
				_playRule = PlayRules.B;
				break;
			case PlayRules.B:
				_animator.SetBool ("toC", true);
				_playRule = PlayRules.C;
				break;
			case PlayRules.C:
				_animator.SetBool ("toD", true);
				_playRule = PlayRules.D;
				break;
			case PlayRules.D:
				_animator.SetBool ("toE", true);
				_playRule = PlayRules.E;
				break;
			case PlayRules.E:
				_animator.SetBool ("toF", true);
				_playRule = PlayRules.F;
				break;
			// F wraps around to A, so six clicks starting from A return to A.
			case PlayRules.F:
				_animator.SetBool ("toA", true);
				_playRule = PlayRules.A;
				break;
			}
		}

		public void OnClickDown() {
			SetNextRule ();
			SoundManager.instance.playSingleSound (audioClip);
			// The name sent is the new rule's, so a click from A sends B.
			MessagesManager.instance.SendMessageCommand ("caravan-poster-change-rule", ActualRule.ToString());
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
