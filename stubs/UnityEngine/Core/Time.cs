// Stand-in for the Unity engine (UnityEngine.Time): a fixed 1/60 s step per frame, so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        const double Step = 1.0 / 60.0;

        internal static double time_;
        internal static double unscaledTime_;
        static float timeScale_ = 1f;

        public static float time
        {
            get { return (float)time_; }
        }

        public static double timeAsDouble
        {
            get { return time_; }
        }

        public static float deltaTime
        {
            get { return (float)(Step * timeScale_); }
        }

        public static float smoothDeltaTime
        {
            // Gives deltaTime unchanged in this stub, unlike Unity, which smooths it over recent
            // frames.
            get { return deltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return (float)Step; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTime_; }
        }

        public static int frameCount
        {
            get { return PlayerLoop.frame_; }
        }

        public static float timeScale
        {
            get { return timeScale_; }
            set { timeScale_ = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            time_ += Step * timeScale_;
            unscaledTime_ += Step;
        }

        internal static void Reset()
        {
            time_ = 0;
            unscaledTime_ = 0;
            timeScale_ = 1f;
        }
    }
}
