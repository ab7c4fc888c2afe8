using UnityEngine;

namespace Common {

  /// <summary>
  /// One persistent player shared through the static instance; it owns the one-shot source, the
  /// music source and a fixed pool of looping sources.
  /// </summary>
  public class SoundManager : MonoBehaviour {

    public static SoundManager instance;

    AudioSource singlePlaySource;
    AudioSource musicBackgroundSource;

    //The looping sound sources must be on a separate object
    static System.Collections.Generic.List<AudioSource> freeLoopingSources;
    /// <summary>
    /// A looping source sits in exactly one of the free list or this map, keyed by sound ID, so the
    /// two always sum to NUM_LOOPING_SOURCES.
    /// </summary>
    static System.Collections.Generic.Dictionary<string, AudioSource> usedLoopingSources;
    const int NUM_LOOPING_SOURCES = 32;
    const int LOOP_BASE_PRIORITY = 2;
    GameObject loopingSoundObject; //To allow looping sounds to co-exist with the non-looping, the looping sounds must be on a subsidary object

    /// <summary>
    /// The value is the looping priority that playLoopingSound gives the sound.
    /// </summary>
    public enum SoundType {
      EFFECTS = LOOP_BASE_PRIORITY
    }


    void Awake() {

      if (instance == null) {
        instance = this;
      } else if (instance != this) {
        Destroy(gameObject);
        return;
      }
      DontDestroyOnLoad(gameObject);

      //Create a subsidary object for all the looping sounds
      loopingSoundObject = new GameObject();
      loopingSoundObject.name = "Looping sound object";
      loopingSoundObject.transform.parent = this.transform;

      // Priorities 0 and 1 put one-shots and music above every looping source, which only accepts
      // 2 or more.
      singlePlaySource = addAudioSource(gameObject, 0);
      musicBackgroundSource = addAudioSource(gameObject, 1);

      freeLoopingSources = new System.Collections.Generic.List<AudioSource>(NUM_LOOPING_SOURCES);
      for (int i = 0; i < NUM_LOOPING_SOURCES; ++i) {
        AudioSource source = addAudioSource(loopingSoundObject, LOOP_BASE_PRIORITY);
        freeLoopingSources.Add(source);
      }

      usedLoopingSources = new System.Collections.Generic.Dictionary<string, AudioSource>();

    }

    public void playSingleSound(AudioClip clip, float volume = 1.0f) {
      singlePlaySource.PlayOneShot(clip, volume);
    }


    public float playSingleSound(AudioClip[] clips, float volume = 1.0f) {
      // The int overload of Random.Range excludes the maximum, so every index is valid; an empty
      // array throws here.
      int randomIndex = Random.Range(0, clips.Length);
      singlePlaySource.PlayOneShot(clips[randomIndex], volume);
      // Returns the chosen clip's length in seconds so the caller can wait for it to finish.
      return clips[randomIndex].length;
    }


    //looping sounds should have a priority of 2 or higher to make sure they don't conflict with non-looping sounds
    public void playLoopingSound(AudioClip clip, string soundID, int priority = LOOP_BASE_PRIORITY, float volume = 1.0f) {
      // Priorities 0 and 1 are kept for the one-shot and music sources, and Unity's AudioSource
      // priority tops out at 255.
      if (priority < LOOP_BASE_PRIORITY || priority > 255) {
        throw new System.Exception("Looping Audio Source priority should be in the range 2-255");
      }

      //If there's a source that's been used for this sound before, simply play the looping sound on that source
      if (usedLoopingSources.ContainsKey(soundID)) {
        var source = usedLoopingSources[soundID];

        // Reusing the ID's source replaces its clip and restarts it without taking a second source
        // from the pool.
        startLoopingSource(source, clip, priority, volume); //If it's already playing, there should be no discernable difference right? There may actually be a performance gain since we're not actually stopping/restarting.
        return;
      }

      // With all 32 sources already taken, a new ID throws instead of stealing one that is
      // playing.
      if (freeLoopingSources.Count < 1) {
        throw new System.Exception("All looping Audio Sources are in use.");
      }

      //Pick a source that hasn't been used yet and use it
      AudioSource unusedSource = freeLoopingSources[0];
      freeLoopingSources.Remove(unusedSource); //remove the chosen source from the free list
      usedLoopingSources.Add(soundID, unusedSource);

      startLoopingSource(unusedSource, clip, priority, volume);
    }

    public void playLoopingSound(AudioClip clip, string soundID, SoundType soundType, float volume = 1.0f) {
      playLoopingSound(clip, soundID, (int)soundType, volume);
    }

    public void playBackgroundMusic(AudioClip clip, float volume = 1.0f) {
      musicBackgroundSource.clip = clip;
      musicBackgroundSource.volume = volume;
      musicBackgroundSource.loop = true;
      musicBackgroundSource.Play();
    }

    public void stopBackgroundMusic() {
      musicBackgroundSource.Stop();
    }

    /// <summary>
    /// Unknown IDs are ignored, so calling stop twice is harmless.
    /// </summary>
    public void stopLoopingSound(string soundID) {
      if (!usedLoopingSources.ContainsKey(soundID)) //make sure the requested sound is playing
        return;

      var source = usedLoopingSources[soundID];
      source.Stop(); //stop the sound
      // Moving the source back to the free list lets the ID be reused later; when it is, the
      // source may be a different one.
      usedLoopingSources.Remove(soundID); //remove the audio source from the used list
      freeLoopingSources.Add(source); //add it to the free list, so it can be used again
    }

    public bool isPlayingLoopSound(string soundID) {
      return usedLoopingSources.ContainsKey(soundID);
    }

    /// <summary>
    /// Reading this reports only the one-shot source; setting it touches every pooled source,
    /// whether free or used, but never the music.
    /// </summary>
    public bool MuteAllSounds {
      get {
        return singlePlaySource.mute;
      }
      set {
        singlePlaySource.mute = value;
        foreach (var source in freeLoopingSources)
          source.mute = value;
        // A copy of the keys keeps the loop from depending on the map while it is being written.
        foreach (var soundID in new System.Collections.Generic.List<string>(usedLoopingSources.Keys))
          usedLoopingSources[soundID].mute = value;
      }
    }

    public bool MuteBackgroundMusic {
      get {
        return musicBackgroundSource.mute;
      }
      set {
        musicBackgroundSource.mute = value;
      }
    }

    /// <summary>
    /// Music and the free sources are left as they are, so background music keeps playing.
    /// </summary>
    public void PauseAllActualSounds() {

      singlePlaySource.Pause();
      foreach (string soundID in usedLoopingSources.Keys) {
        var source = usedLoopingSources[soundID];
        source.Pause();
      }
    }

    public void UnPauseAllActualSounds() {
      singlePlaySource.UnPause();
      foreach (string soundID in usedLoopingSources.Keys) {
        var source = usedLoopingSources[soundID];
        source.UnPause();
      }
    }

    /// <summary>
    /// Range-checked the same way as looping priorities, but here 0 and 1 are allowed.
    /// </summary>
    AudioSource addAudioSource(GameObject gameObject, int priority) {
      if (priority < 0 || priority > 255) {
        throw new System.Exception("Audio Source priority should be in the range 0-255");
      }

      AudioSource source = gameObject.AddComponent<AudioSource>();
      source.priority = priority;
      return source;
    }

    void startLoopingSource(AudioSource source, AudioClip clip, int priority, float volume) {
      source.loop = true;
      source.clip = clip;
      source.priority = priority;
      source.volume = volume;
      source.Play();
    }


  }
}
