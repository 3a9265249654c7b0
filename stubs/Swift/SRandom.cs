// Working replacement for the Swift framework's SRandom: a seeded random stream (same seed, same numbers).
using System;

namespace Swift
{
    public class SRandom
    {
        private ulong state;

        public int Seed { get; private set; }

        public SRandom() : this(Guid.NewGuid().GetHashCode())
        {
        }

        public SRandom(int seed)
        {
            Seed = seed;
            state = (ulong)(uint)seed;
        }

        /// <summary>
        /// 0 .. int.MaxValue (SplitMix64).
        /// </summary>
        public int Next()
        {
            ulong z = state += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return (int)((z ^ (z >> 31)) >> 33);
        }

        /// <summary>
        /// 0 .. max-1 (0 when max &lt;= 0).
        /// </summary>
        public int Next(int max) => max <= 0 ? 0 : (int)((long)Next() * max >> 31);

        /// <summary>
        /// 0 .. 1 (1 excluded).
        /// </summary>
        public float NextFloat() => (Next() >> 7) / 16777216f;

        public float NextFloat(float min, float max) => min + (max - min) * NextFloat();
    }
}
