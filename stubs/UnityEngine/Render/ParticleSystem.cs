// Stand-in for the Unity engine (UnityEngine.ParticleSystem): plain, no particles; it remembers whether it plays,
// and a system that does not loop stops once its duration and particles' lifetime have passed (stand-in frame time).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing_;
        bool paused_;
        float playedAt_;
        // Time simulated by Simulate while not playing.
        float simulated_;

        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public bool playOnAwake { get; set; } = true;

        public float startLifetime { get; set; } = 5f;

        public bool enableEmission { get; set; } = true;

        float Now { get { return Time.time; } }

        float Lifetime { get { return startLifetime; } }

        public float time
        {
            get
            {
                if (paused_) return pausedTime_;
                return playing_ ? Now - playedAt_ : simulated_;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!playing_ || paused_) return false;
                return loop || time < duration + Lifetime;
            }
        }


        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            if (isPlaying || paused_) return true;
            if (withChildren)
            {
                foreach (ParticleSystem ps in Children())
                {
                    if (ps.isPlaying || ps.paused_) return true;
                }
            }
            return false;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Affected(withChildren))
            {
                if (ps.paused_)
                {
                    ps.paused_ = false;
                    ps.playing_ = true;
                    ps.playedAt_ = ps.Now - ps.pausedTime_;
                    ps.simulated_ = 0f;
                    continue;
                }
                if (ps.isPlaying) continue;
                ps.playing_ = true;
                ps.playedAt_ = ps.Now;
                ps.simulated_ = 0f;
            }
        }

        float pausedTime_;

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Affected(withChildren))
            {
                if (!ps.isPlaying) continue;
                ps.pausedTime_ = ps.time;
                ps.paused_ = true;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Affected(withChildren))
            {
                ps.playing_ = false;
                ps.paused_ = false;
                ps.simulated_ = 0f;
            }
        }

        public void Clear() { Clear(true); }

        // No particles exist here, so there is nothing to clear.
        public void Clear(bool withChildren)
        {
        }

        public void Simulate(float t) { Simulate(t, true, true); }

        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        // Moves the system's time on by t (from zero when restart) and leaves it paused, as Unity does.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Affected(withChildren))
            {
                float from = restart ? 0f : ps.time;
                ps.playing_ = false;
                ps.simulated_ = from + t;
                ps.pausedTime_ = ps.simulated_;
                ps.paused_ = true;
            }
        }

        System.Collections.Generic.IEnumerable<ParticleSystem> Affected(bool withChildren)
        {
            yield return this;
            if (!withChildren) yield break;
            foreach (ParticleSystem ps in Children()) yield return ps;
        }

        System.Collections.Generic.IEnumerable<ParticleSystem> Children()
        {
            if (ReferenceEquals(gameObject_, null)) yield break;
            foreach (ParticleSystem ps in gameObject_.GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!ReferenceEquals(ps, this)) yield return ps;
            }
        }
    }
}
