// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip): no sound; a source "plays" its clip for the
// clip's length (over pitch) on the stand-in's unscaled frame time, or on and on when it loops.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // The sound files are not here: a blank clip is silent and 0 seconds long unless given a length.
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing_;
        float startedAt_;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying
        {
            get
            {
                if (!playing_ || clip == null || !isActiveAndEnabled) return false;
                if (loop) return true;
                return (Time.unscaledTime - startedAt_) * Mathf.Abs(pitch) < clip.length;
            }
        }

        // From the start of the clip.
        public void Play()
        {
            playing_ = true;
            startedAt_ = Time.unscaledTime;
        }

        public void Stop()
        {
            playing_ = false;
        }
    }
}
