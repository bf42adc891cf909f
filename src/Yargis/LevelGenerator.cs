/*
 * Keeps one shared MersenneTwister for level generation. The static constructor seeds it from
 * System.Random. Setting LevelGeneratorRandomSeed replaces the generator, so reusing a seed
 * repeats the same sequence.
 */
using System;
using Phx;

namespace Yargis
{
    public static class LevelGenerator
    {
        static LevelGenerator()
        {
            LevelGeneratorRandomize();
        }

        private static int _randomSeed;
        private static MersenneTwister _random;

        public static MersenneTwister LevelGeneratorRandom
        {
            get { return _random; }
            private set { _random = value; }
        }

        public static int LevelGeneratorRandomSeed
        {
            get { return LevelGenerator._randomSeed; }
            set
            {
                // A new generator is created before the seed is stored, so the two always match
                // after a set.
                LevelGenerator.LevelGeneratorRandom = new MersenneTwister(value);
                LevelGenerator._randomSeed = value;
            }
        }

        public static void LevelGeneratorRandomize()
        {
            LevelGenerator.LevelGeneratorRandomSeed = new Random().Next();
        }
    }
}
