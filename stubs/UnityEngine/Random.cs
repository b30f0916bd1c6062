// Stand-in for UnityEngine.Random: a seeded System.Random, written from its callers.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>
        /// The same seed gives a different sequence in this stub than in Unity.
        /// </summary>
        public static void InitState(int seed) { _random = new System.Random(seed); }

        // [0, 1], both ends included as in Unity.
        public static float value => _random.Next(0, 0x1000001) / (float)0x1000000;

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return _random.Next(minInclusive, maxExclusive);
            // reversed bounds: Unity returns a value in (max, min]
            return (int)(maxExclusive + 1L + (long)(_random.NextDouble() * ((long)minInclusive - maxExclusive)));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
