// Stand-in for Unity's sound: AudioClip, AudioSource and UnityEngine.Audio.AudioMixer as plain state, nothing is
// heard. A source plays for its clip's length in unscaled time (for ever when it loops); PlayOneShot keeps what it played
// until the host's `show` takes it.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Stand-in: the clip's length in seconds, as the loader that makes the clip gives it (blank clips: 0).
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        float startedAt;
        bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - startedAt < clip.length);

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() { playing = false; }

        /// <summary>Not a Unity API: what PlayOneShot played (the clip, and the source muted or its volume then), for the host.</summary>
        public readonly List<string> StandInPlayed = new List<string>();

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || !isActiveAndEnabled) return;  // Unity reports these and plays nothing
            StandInPlayed.Add(clip.name + (mute ? ", muted" : ", volume " + volume.ToString("0.00", CultureInfo.InvariantCulture)));
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
