/*
 * Names the parrot and loads its sound set. On a click it plays one of those sounds and broadcasts
 * caravan-parrot-next-map, which the caravan turns into its nextMap trigger.
 */
using Common;
using Common.Messages;
using Common.UserInput;
using UnityEngine;
using MiniJSON;

namespace ColoredCrossroads {
	public class ParrotSpriteHandler : MonoSpriteHandler, IUserInputConsumer {

		private Animator _animator;
		private PlayRules _playRule;
		private AudioClip[] _sounds;


		public override void Awake() {
			base.Awake ();

			SetName ("Parrot");

			_animator = transform.GetComponent<Animator>();
			// Set to A here and never changed in this class, so ActualRule always reports A.
			_playRule = PlayRules.A;
			_sounds = Resources.LoadAll<AudioClip> ("Sounds/Caravan/parrot");
		}

		public PlayRules ActualRule {
			get {
				return _playRule;
			}
		}

		public void PlaySoundNextMap() {
			SoundManager.instance.playSingleSound (_sounds);
		}

		public void OnClickDown() {
			PlaySoundNextMap ();
			MessagesManager.instance.SendMessageCommand ("caravan-parrot-next-map");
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
