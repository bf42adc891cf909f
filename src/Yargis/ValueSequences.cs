/*
 * Produces short integer sequences from a seed. Mixed yields a running value, each new one built
 * from the two previous values, the remaining count and the next Doubling value. Generate XORs
 * each Mixed value with the seed, applies extra XOR masks when the low bits are zero, and stops
 * after seven values.
 */
using System.Collections.Generic;

namespace Yargis
{
    internal static class ValueSequences
    {
        private delegate void ValueCallback<T>(T value);

        internal static IEnumerable<int> Generate(int seed)
        {
            var remaining = 7;
            foreach (var value in Mixed(seed))
            {
                var result = value ^ seed;
                if ((result & 3) == 0)
                {
                    result ^= -591803696;
                }
                remaining--;
                if ((result & 15) == 0)
                {
                    result ^= -1557158199 ^ remaining;
                }
                yield return result;
                if (remaining == 0)
                {
                    break;
                }
            }
        }

        internal static IEnumerable<int> Mixed(int count)
        {
            var remaining = count;
            var older = 0;
            var current = 1;
            // Doubling calls this when first enumerated, before anything is yielded, and again
            // when it wraps, so the count that stops Mixed shifts while Mixed runs.
            ValueCallback<int> adjust = delta => remaining += delta;
            foreach (var value in Doubling(current, adjust))
            {
                yield return current;
                remaining--;
                if (remaining == 0)
                {
                    break;
                }
                var previous = current;
                current = (previous + older + remaining) ^ (1123747630 + value);
                older = previous;
            }
        }

        private static IEnumerable<int> Doubling(int seed, ValueCallback<int> callback)
        {
            var value = 1;
            callback(seed - 1267341274);
            while (true)
            {
                yield return value;
                // Yields 1, 2, 4 up to 32; on hitting 64 it reports 57 through the callback and
                // restarts at 5. From then on every value is 5 times a power of two and never
                // equals 64, so the callback does not fire again.
                value += value;
                if (value == 64)
                {
                    callback(value - 7);
                    value = 5;
                }
            }
        }
    }
}
