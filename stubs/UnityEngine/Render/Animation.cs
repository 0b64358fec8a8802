// Stand-in for the Unity engine (UnityEngine.Animator, Animation, AnimationClip, AnimationState, RuntimeAnimatorController):
// plain, nothing moves; they remember what is played and for how long, on the stand-in's frame time.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public enum WrapMode
    {
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Nothing animates here.
        public void Play(string stateName)
        {
        }
    }

    // One clip's playback in an Animation: time runs on the stand-in's frame time while enabled.
    public class AnimationState
    {
        float time_;
        float startedAt_;
        float speed_ = 1f;
        bool running_;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; private set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        public float speed
        {
            get { return speed_; }
            set
            {
                time_ = time;
                startedAt_ = Time.time;
                speed_ = value;
            }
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
            get { return running_ ? time_ + (Time.time - startedAt_) * speed_ : time_; }
            set
            {
                time_ = value;
                startedAt_ = Time.time;
            }
        }

        // Enabled, and (unless its clip loops) not yet past the clip's end.
        internal bool Playing
        {
            get
            {
                if (!running_) return false;
                WrapMode w = clip != null ? clip.wrapMode : WrapMode.Default;
                if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
                return speed_ >= 0f ? time < length : time > 0f;
            }
        }
    }

    public class Animation : Behaviour
    {
        // The clips as Unity's serialized data names them (a prefab file may set them: "m_Animations": [...]);
        // each clip is a state under its own name.
        AnimationClip m_Animation;
        AnimationClip[] m_Animations = new AnimationClip[0];
        List<AnimationState> states_ = new List<AnimationState>();

        // The default clip.
        public AnimationClip clip
        {
            get { return m_Animation; }
            set { m_Animation = value; }
        }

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

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s != null ? s.clip : null;
        }

        void SyncStates()
        {
            AddState(m_Animation);
            foreach (AnimationClip c in m_Animations) AddState(c);
        }

        void AddState(AnimationClip c)
        {
            if (c == null) return;
            foreach (AnimationState s in states_)
            {
                if (s.name == c.name) return;
            }
            states_.Add(new AnimationState(c, c.name));
        }

        public bool isPlaying
        {
            get
            {
                SyncStates();
                foreach (AnimationState s in states_)
                {
                    if (s.Playing) return true;
                }
                return false;
            }
        }

        public bool Play()
        {
            if (m_Animation == null) return false;
            return Play(m_Animation.name);
        }

        // Stops the other clips and plays this one: from its start, unless it is playing already (then it goes
        // on, as in Unity). False when there is no such clip.
        public bool Play(string animation)
        {
            AnimationState target = this[animation];
            if (target == null) return false;
            foreach (AnimationState s in states_)
            {
                if (s != target) Stop(s);
            }
            if (!target.Playing)
            {
                target.time = 0f;
                target.enabled = true;
            }
            return true;
        }

        // Nothing is blended here: a cross-fade switches at once.
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        // Stopping rewinds the clip.
        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null) Stop(s);
        }

        static void Stop(AnimationState s)
        {
            s.enabled = false;
            s.time = 0f;
        }
    }
}
