// Stand-in for the Unity engine (UnityEngine.ParticleSystem): plain, no particles; it remembers whether it plays,
// and a system that does not loop stops once its duration and particles' lifetime have passed (stand-in frame time).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Plain fields (Unity has properties of these names), so that a prefab file can set them by name.
        // Defaults as in a new Unity particle system.
        public bool loop = true;
        public float duration = 5f;
        public float startLifetime = 5f;
        public bool enableEmission = true;

        bool playing_;
        bool paused_;
        // Frame time when the current play started (moved on resume so that time continues).
        float playedAt_;
        // Where time stands while paused (also after Simulate).
        float pausedTime_;

        // Seconds since Play.
        public float time
        {
            get
            {
                if (paused_) return pausedTime_;
                return playing_ ? Time.time - playedAt_ : 0f;
            }
        }

        public bool isPlaying
        {
            get { return !paused_ && HasParticles; }
        }

        // Started (playing or paused) and not yet past its duration and the last particles' lifetime.
        bool HasParticles
        {
            get { return playing_ && (loop || time < duration + startLifetime); }
        }

        // Itself or, withChildren, one of the systems below it still has particles.
        public bool IsAlive(bool withChildren)
        {
            if (HasParticles) return true;
            if (withChildren)
            {
                foreach (ParticleSystem ps in Children())
                {
                    if (ps.HasParticles) return true;
                }
            }
            return false;
        }

        public void Play() { Play(true); }

        // Starts from the beginning, or resumes a paused system; one already playing goes on.
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Affected(withChildren))
            {
                if (ps.paused_)
                {
                    ps.paused_ = false;
                    ps.playing_ = true;
                    ps.playedAt_ = Time.time - ps.pausedTime_;
                    continue;
                }
                if (ps.isPlaying) continue;
                ps.playing_ = true;
                ps.playedAt_ = Time.time;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Affected(withChildren))
            {
                ps.playing_ = false;
                ps.paused_ = false;
            }
        }

        // Moves the system's time on by t (from zero when restart) and leaves it paused, as Unity does.
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Affected(withChildren))
            {
                float from = restart ? 0f : ps.time;
                ps.playing_ = true;
                ps.pausedTime_ = from + t;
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
