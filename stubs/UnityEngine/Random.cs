// Stand-in for the game engine (UnityEngine): Random, a seedable xorshift generator (seed 0 after Headless.Reset, so runs repeat).
namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random() { InitState(0); }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // In [0, 1], both ends included.
        public static float value { get { return (Next() & 0x7FFFFF) / 8388607f; } }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (maxInclusive - minInclusive) * value; }

        // maxExclusive excluded; min when the range is empty.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return (int)(minInclusive + Next() % (long)((long)maxExclusive - minInclusive));
            return (int)(minInclusive - Next() % (long)((long)minInclusive - maxExclusive));
        }
    }
}
