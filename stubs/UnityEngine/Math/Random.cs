// Stand-in for UnityEngine.Random: Unity's random helpers, backed by a System.Random.
namespace UnityEngine
{
    /// <summary>Random numbers and directions; InitState reseeds for repeatable runs.</summary>
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => rng.Next(0x1000001) / (float)0x1000000;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>An int in [min, max); min when equal; in (max, min] when min > max (as Unity).</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive <= maxExclusive)
            {
                return minInclusive == maxExclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
            }
            return maxExclusive + 1 + rng.Next(minInclusive - maxExclusive);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (v.sqrMagnitude > 1f);
                return v;
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 v;
                do
                {
                    v = insideUnitSphere;
                }
                while (v.sqrMagnitude < 1e-4f);
                return v.normalized;
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                Vector2 v;
                do
                {
                    v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                }
                while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
