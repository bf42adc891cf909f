// Stand-in for Phx's MersenneTwister (Phx): a real MT19937 pseudo-random generator.
using System;

namespace Phx
{
    /// <summary>
    /// The 32-bit Mersenne Twister (MT19937), seeded as in its published reference
    /// (init_genrand). The same seed always gives the same sequence. Next works like
    /// System.Random.Next: the upper bound is exclusive.
    /// </summary>
    public class MersenneTwister
    {
        private const int N = 624;
        private const int M = 397;
        private readonly uint[] mt = new uint[N];
        private int index;

        public MersenneTwister(int seed)
        {
            mt[0] = (uint)seed;
            for (int i = 1; i < N; i++)
                mt[i] = 1812433253u * (mt[i - 1] ^ (mt[i - 1] >> 30)) + (uint)i;
            index = N;
        }

        /// <summary>A number in [0, maxValue).</summary>
        public int Next(int maxValue)
        {
            if (maxValue < 0)
                throw new ArgumentOutOfRangeException("maxValue");
            return (int)(((ulong)NextUInt32() * (ulong)maxValue) >> 32);
        }

        /// <summary>A number in [minValue, maxValue).</summary>
        public int Next(int minValue, int maxValue)
        {
            if (minValue > maxValue)
                throw new ArgumentOutOfRangeException("minValue");
            ulong range = (ulong)((long)maxValue - minValue);
            return (int)(minValue + (long)(((ulong)NextUInt32() * range) >> 32));
        }

        /// <summary>The next 32-bit output of the generator.</summary>
        private uint NextUInt32()
        {
            if (index >= N)
                Twist();
            uint y = mt[index++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680u;
            y ^= (y << 15) & 0xefc60000u;
            y ^= y >> 18;
            return y;
        }

        private void Twist()
        {
            for (int i = 0; i < N; i++)
            {
                uint y = (mt[i] & 0x80000000u) | (mt[(i + 1) % N] & 0x7fffffffu);
                mt[i] = mt[(i + M) % N] ^ (y >> 1) ^ ((y & 1u) != 0 ? 0x9908b0dfu : 0u);
            }
            index = 0;
        }
    }
}
