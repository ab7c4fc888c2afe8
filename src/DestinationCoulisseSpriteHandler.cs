/*
 * Animates a destination sprite on demand. The first PlayAnimation loads frames, sounds and a JSON
 * frame sequence from the folder given to SetPrefabFolder. It then steps through that sequence
 * every 0.1 s and plays one of the sounds. Update keeps z equal to y every frame.
 */
using Common;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace ColoredCrossroads {

	public class DestinationCoulisseSpriteHandler : MonoSpriteHandler {

		private Transform _hotspotTransform;

		public Sprite[] _framesOfAnimation;
		public AudioClip[] _sounds;
		private bool _initializedAnimation;

		private int _animationIndex;
		private IList _animationSequence;
		private string _prefabFolder;

		public override void Awake() {
			base.Awake ();
			SortingLayer = "Coulisse";
		}

		public void Update() {
			Vector3 position = transform.position;
			position.z = transform.position.y;
			transform.position = position;
		}
		public void SetPrefabFolder(string prefabFolder) {
			_prefabFolder = prefabFolder;
		}

		private void InitializeAnimation(string prefabFolder) {
			_framesOfAnimation = Resources.LoadAll<Sprite> (prefabFolder + "/Animation");
			_sounds = Resources.LoadAll<AudioClip> (prefabFolder + "/Sounds");
			TextAsset animationDef = Resources.Load<TextAsset> (prefabFolder + "/Animation/_animation");
			if (_framesOfAnimation.Length > 0) {
				// The sequence is parsed only when frames exist. It lists frame indexes, so [0, 2,
				// 1] shows frames 0, 2 and 1 in that order.
				_animationSequence = Json.Deserialize (animationDef.ToString()) as IList;
			}
		}

		private void _AnimationStep() {
			int actualNumberInSequence = Convert.ToInt32 (_animationSequence[_animationIndex]);
			SetSprite (_framesOfAnimation [actualNumberInSequence]);
			_animationIndex++;
			// After the last entry, the repeat stops and the index resets, so the next click
			// replays the animation from the start.
			if (_animationIndex >= _animationSequence.Count) {
				CancelInvoke ("_AnimationStep");
				_animationIndex = 0;
			}
		}

		public void PlayAnimation() {
			if (!_initializedAnimation) {
				InitializeAnimation (_prefabFolder);
				_initializedAnimation = true;
			}
			if (_framesOfAnimation.Length > 0) {
				InvokeRepeating ("_AnimationStep", 0, 0.1f);
				if (_sounds.Length > 0) {
					SoundManager.instance.playSingleSound (_sounds);
				}
			}
		}
	}
}
