/*
 * Plays the caravan's two departures through animator flags and sound clips. GotoTheWorld plays a
 * random spoken clip for the chosen world, waits for its length, then switches the animator to
 * leaving and plays the door sound. GotoExit sets the leaving flags at once and schedules the door
 * and running sounds with delayed Invoke calls.
 */
using UnityEngine;

using Common;
using Common.Messages;

namespace ColoredCrossroads.Menu
{
    public class CaravanHandler : MonoHandler
    {
		Animator _animator;
	
        public void Awake()
        {
            SetName("Caravan");
			_animator = transform.GetComponent<Animator>();
        }
		
		/// <summary>
		/// Picks one clip at random from the world's folder and returns its length in seconds. Int
		/// Random.Range excludes its upper bound, so the index is 0..Length-1, and the folder must
		/// not be empty.
		/// </summary>
		public float SayIamGoingToTheWorld(string world)
		{			
			_animator.SetBool("thomasTalking",true);
			_animator.SetBool("onIdle",false);
			_animator.SetBool("goAway",false);
			
			var clips = Resources.LoadAll<AudioClip>("Sounds/ColoredCrossroads/Thomas/go-to-"+world);
			var clip = clips[Random.Range(0,clips.Length)];
			SoundManager.instance.playSingleSound(clip);
			
			return clip.length;
		}
		

		private void _PlayRunSound()
		{       
            if (!SoundManager.instance.isPlayingLoopSound("caravan-run"))
            {
                var runClip = Resources.Load<AudioClip>("Sounds/Caravan/run");
                SoundManager.instance.playLoopingSound(runClip, "caravan-run", SoundManager.SoundType.EFFECTS);
            }
                                    
		}
		
		private void _StopRunSound()
		{
			SoundManager.instance.stopLoopingSound("caravan-run");
		}
		
		private void _PlayDoorSound()
		{
			var doorClip = Resources.Load<AudioClip>("Sounds/Caravan/door");
			SoundManager.instance.playSingleSound(doorClip);
		}

		public void _StopGesticulationAndGo()
		{
			_animator.SetBool("thomasTalking",false);	
			_animator.SetBool("onIdle",false);
			_animator.SetBool("goAway",true);	
			_animator.SetBool("gotoWorld",true);
			
			var doorClip = Resources.Load<AudioClip>("Sounds/Caravan/door");
			SoundManager.instance.playSingleSound(doorClip);
		}
		
		public float GotoTheWorld(string world)
		{
			var time = SayIamGoingToTheWorld(world);					
			Invoke("_StopGesticulationAndGo", time);		
			
			return time;
		}

		public void GotoExit()
		{
            _animator.SetBool("thomasTalking", true);
            _animator.SetBool("goAway", true);
            _animator.SetBool("gotoExit", true);
									
			// Timeline from the call: the door sounds at 0.25 s, and the running loop plays from
			// 0.85 s until it is stopped at 2.75 s. Invoke finds each method by its string name.
			Invoke("_PlayDoorSound",0.25f);
			Invoke("_PlayRunSound",0.85f);
			Invoke("_StopRunSound",2.75f);	
		}			
    }
}
