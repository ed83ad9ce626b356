// Stand-in for Unity's sound: AudioClip, AudioSource and UnityEngine.Audio.AudioMixer as plain state, nothing is
// heard. A source plays for its clip's length in unscaled time (for ever when it loops).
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

        public void PlayOneShot(AudioClip clip) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
}
