// Stand-in for the Unity engine (not the real engine): audio clips and sources keep their state; nothing is played
// on a sound card. Every start of a sound is noted for the host to print.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        internal static AudioClip FromWav(string file)
        {
            var data = File.ReadAllBytes(file);
            int rate = 0, blockAlign = 1, dataSize = 0;
            for (int i = 12; i + 8 <= data.Length;)
            {
                var id = System.Text.Encoding.ASCII.GetString(data, i, 4);
                var size = System.BitConverter.ToInt32(data, i + 4);
                if (id == "fmt ") { rate = System.BitConverter.ToInt32(data, i + 12); blockAlign = System.BitConverter.ToInt16(data, i + 20); }
                if (id == "data") { dataSize = size; break; }
                i += 8 + size + (size & 1);
            }
            return new AudioClip
            {
                name = Path.GetFileNameWithoutExtension(file),
                length = rate > 0 ? dataSize / (float)blockAlign / rate : 0f,
            };
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Every sound started since the host last cleared the list.</summary>
        public static readonly List<string> Started = new List<string>();

        [NonCloned] bool _playing;
        [NonCloned] bool _paused;
        [NonCloned] float _startTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;
        public int priority { get; set; } = 128;

        public bool isPlaying => _playing && !_paused && clip != null && (loop || Time.time - _startTime < clip.length);

        public void Play()
        {
            _playing = true;
            _paused = false;
            _startTime = Time.time;
            Note(clip, loop ? " (loop)" : "");
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) => Note(oneShot, "");

        public void Stop() => _playing = false;
        public void Pause() => _paused = true;
        public void UnPause() => _paused = false;

        void Note(AudioClip c, string what)
        {
            if (c != null) Started.Add(c.name + what + (mute ? " (muted)" : "") + " on " + gameObject.name);
        }
    }
}
