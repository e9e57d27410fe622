// Stand-in for C5's random generator: a seeded, deterministic generator whose state can be copied (battle randomness).
using System;

namespace C5 {

    public class C5Random {

        private ulong state;

        /// <summary>Seeded from the clock.</summary>
        public C5Random() : this(DateTime.Now.Ticks) { }

        /// <summary>The same seed always gives the same sequence.</summary>
        public C5Random(long seed) {
            this.state = (ulong)seed ^ 0x9E3779B97F4A7C15UL;
        }

        /// <summary>A copy that continues the same sequence as other, independently.</summary>
        public C5Random(C5Random other) {
            this.state = other.state;
        }

        /// <summary>Continues from other's current point of the sequence.</summary>
        public void CopyFrom(C5Random other) {
            this.state = other.state;
        }

        /// <summary>Uniform in [0, 1).</summary>
        public double NextDouble() => (this.NextULong() >> 11) * (1.0 / (1UL << 53));

        private ulong NextULong() {
            // splitmix64
            var z = this.state += 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            return z ^ (z >> 31);
        }

    }

}
