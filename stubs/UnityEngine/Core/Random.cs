// Stand-in for the Unity engine (UnityEngine.Random): seeded, so runs repeat exactly.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random random_ = new System.Random(0);

        public static void InitState(int seed)
        {
            random_ = new System.Random(seed);
        }

        /// <summary>A float in [0, 1] (both ends included, as in Unity).</summary>
        public static float value
        {
            get { return (float)(random_.Next(0, 16777217) / 16777216.0); }
        }

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int in [min, max); min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return random_.Next(min, max);
        }
    }
}
