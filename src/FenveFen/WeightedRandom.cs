/*
 * Picks an index at random, with probability proportional to its weight. CalcLookups turns weights
 * into normalised running totals; for example, {1, 3} becomes {0.25, 1.0}. PrecalculatedRandomW
 * draws Random.value in [0, 1] and binary-searches for the first total that reaches it. For {0.25,
 * 1.0}, 0.5 gives 1 and 0.1 gives 0. RandomW rebuilds the table on every call, while callers can
 * cache CalcLookups output for repeated draws.
 */
using UnityEngine;

namespace FenveFen
{
    public static class WeightedRandom
    {
        public static float[] CalcLookups(float[] weights)
        {
            float total_weights_sum = 0f;
            for (int i = 0; i < weights.Length; i++)
                total_weights_sum += weights[i];

            float[] lookups = new float[weights.Length];
            for (int i = 0; i < weights.Length; i++)
                lookups[i] = weights[i] / total_weights_sum + (i == 0 ? 0f : lookups[i - 1]);
            return lookups;
        }

        private static int binary_search(float needle, float[] lookups)
        {
            int high = lookups.Length - 1;
            int low = 0;
            int middle = 0;

            // With one entry the answer is always 0, whatever the needle.
            if (lookups.Length < 2)
            {
                return 0;
            }

            while (low < high)
            {
                middle = (high + low) / 2;
                if (lookups[middle] < needle)
                {
                    low = middle + 1;
                }
                else if (lookups[middle] > needle)
                {
                    high = middle - 1;
                }
                else
                {
                    return middle;
                }
            }
            // The loop can end with high below low when the lower half is discarded. For needle
            // 0.1 on {0.25, 1.0}, high becomes -1, and the last middle, 0, is returned.
            if (low != high)
            {
                return (middle);
            }

            // When the search narrows to one slot whose total is still below the needle, the next
            // index is chosen.
            return (lookups[low] >= needle ? low : low + 1);
        }

        public static int RandomW(float[] weights)
        {
            float[] lookups = CalcLookups(weights);
            return PrecalculatedRandomW(lookups);
        }

        public static int PrecalculatedRandomW(float[] lookups)
        {
            if (lookups.Length > 0)
            {
                float needle = UnityEngine.Random.value;
                return binary_search(needle, lookups);
            }
            // An empty table yields -1, not a valid index.
            return -1;
        }
    }
}
