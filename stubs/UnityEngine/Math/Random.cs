// Stand-in for Unity's math types (UnityEngine.Random): random numbers from System.Random so the game's code can run without the engine.

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>Restarts the sequence from a seed (same seed, same numbers).</summary>
        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>A number in [0, 1].</summary>
        public static float value => (float)generator.NextDouble();

        /// <summary>A number in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>An integer in [minInclusive, maxExclusive); minInclusive when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            return generator.Next(minInclusive, maxExclusive);
        }
    }
}
