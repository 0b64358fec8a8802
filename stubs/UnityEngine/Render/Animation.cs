// Stand-in for the Unity engine (UnityEngine.Animator, Animation, AnimationClip, AnimationState, RuntimeAnimatorController):
// plain, nothing moves; they remember what is played and for how long, on the stand-in's frame time.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // The state last asked for by Play, and the frame time when it was.
        internal string playingState_;
        internal float playingSince_;

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            playingState_ = stateName;
            playingSince_ = Time.time;
        }
    }

    // One clip's playback in an Animation: time runs on the stand-in's frame time while enabled.
    public class AnimationState
    {
        float time_;
        float startedAt_;
        bool running_;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        internal WrapMode EffectiveWrapMode
        {
            get { return wrapMode != WrapMode.Default ? wrapMode : (clip != null ? clip.wrapMode : WrapMode.Default); }
        }

        public bool enabled
        {
            get { return running_; }
            set
            {
                if (value == running_) return;
                time_ = time;
                startedAt_ = Time.time;
                running_ = value;
            }
        }

        public float time
        {
            get { return running_ ? time_ + (Time.time - startedAt_) * speed : time_; }
            set
            {
                time_ = value;
                startedAt_ = Time.time;
            }
        }

        // A clip that does not loop ends once its time passes its length.
        internal bool Finished
        {
            get
            {
                WrapMode w = EffectiveWrapMode;
                if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return false;
                return speed >= 0f ? time >= length : time <= 0f;
            }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states_ = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                SyncStates();
                foreach (AnimationState s in states_)
                {
                    if (s.name == name) return s;
                }
                return null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            var s = new AnimationState(clip, newName);
            s.wrapMode = wrapMode;
            states_.Add(s);
        }

        public void RemoveClip(string clipName)
        {
            states_.RemoveAll(s => s.name == clipName);
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s != null ? s.clip : null;
        }

        // The default clip is always one of the states, under its own name.
        void SyncStates()
        {
            if (clip == null) return;
            foreach (AnimationState s in states_)
            {
                if (s.name == clip.name) return;
            }
            states_.Add(new AnimationState(clip, clip.name));
        }

        public bool isPlaying
        {
            get
            {
                SyncStates();
                foreach (AnimationState s in states_)
                {
                    if (s.enabled && !s.Finished) return true;
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled && !s.Finished;
        }

        public bool Play()
        {
            if (clip == null) return false;
            return Play(clip.name);
        }

        // Stops the other clips and plays this one from the start; false when there is no such clip.
        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null) return false;
            foreach (AnimationState s in states_)
            {
                if (s != target) s.enabled = false;
            }
            target.enabled = true;
            target.time = 0f;
            target.weight = 1f;
            return true;
        }

        // Nothing is blended here: a cross-fade switches at once.
        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in states_)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s == null) return;
            s.enabled = false;
            s.time = 0f;
        }

        public IEnumerator GetEnumerator()
        {
            SyncStates();
            return new List<AnimationState>(states_).GetEnumerator();
        }
    }
}
