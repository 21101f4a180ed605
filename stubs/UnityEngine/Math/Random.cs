// Stand-in for UnityEngine.Random: Unity's random helpers, backed by a System.Random.
namespace UnityEngine
{
    /// <summary>Random numbers as Unity gives them.</summary>
    public static class Random
    {
        private static System.Random rng = new System.Random();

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
    }
}
