using System;
using System.Linq;

namespace GP.Helpers
{
    /// <summary>
    /// This class just makes it easy for us to get random numbers from
    /// within our game project.  Because you can't seed c#'s Random class
    /// with the same seed twice, we're creating our own random number class
    /// that will only be seeded at the start of the application. Then we can
    /// wrap the functionality we need it for into different methods for the
    /// rest of our game to use.
    /// </summary>
    internal static class RandomHelper
    {
        // Creating a new static Random object for other files to use for random number generation
        static Random Random;

        // Static constructor is called the very first time this class is used
        // Using the Environment.TickCount will seed the random object based off tick time
        // This means the random generator will not repeat between program executions.
        static RandomHelper()
        {
            // One Random instance is shared by every caller for the whole run, so all helpers
            // below draw from a single sequence.
            Random = new Random(Environment.TickCount);
        }

        /// <summary>
        /// Gets the random int.
        /// </summary>
        /// <returns></returns>
        public static int NextInt()
        {
            return Random.Next();
        }


        /// <summary>
        /// Gets the random int.
        /// </summary>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        public static int NextInt(int max)
        {
            // Returns 0 to max - 1. A max of 0 returns 0, and a negative max throws
            // ArgumentOutOfRangeException.
            return Random.Next(max);
        }


        /// <summary>
        /// Gets the random int. This is where the library uses Min <= x < Max
        /// </summary>
        /// <param name="min">The min.</param>
        /// <param name="max">The max.</param>
        /// <returns></returns>
        public static int NextInt(int min, int max)
        {
            // min is inclusive and max is exclusive. When min equals max, min is returned.
            return Random.Next(min, max);
        }


        /// <summary>
        /// Nexts the float.
        /// </summary>
        /// <returns></returns>
        public static float NextFloat()
        {
            // The double lies in 0 (inclusive) to 1 (exclusive) before it is narrowed to float.
            return (float)Random.NextDouble();
        }


        /// <summary>
        /// Nexts the float with an ascending range of 0 to Max
        /// </summary>
        /// <returns></returns>
        public static float NextFloat(float max)
        {
            return max * NextFloat();
        }


        /// <summary>
        /// Nexts the float with the range of Min to Max
        /// </summary>
        /// <returns></returns>
        public static float NextFloat(float min, float max)
        {
            // Linear mapping: with min 2, max 6 and a draw of 0.25, the result is 4 * 0.25 + 2 =
            // 3.
            return (max - min) * NextFloat() + min;
        }


        /// <summary>
        /// Nexts bool.
        /// </summary>
        /// <returns></returns>
        public static bool NextBool()
        {
            // Next(2) yields 0 or 1 with equal odds, so true comes up about half the time.
            return NextInt(2) == 1;
        }


        /// <summary>
        /// Variations the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="variation">The variation.</param>
        /// <returns></returns>
        public static float Variation(float value, float variation)
        {
            // variation is a fraction of value: value 10 with variation 0.2 gives a range of 8 to
            // 12.
            float minValue = value - variation * value;
            float maxValue = value + variation * value;

            return NextFloat(minValue, maxValue);
        }


        /// <summary>
        /// Variations the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="variation">The variation.</param>
        /// <returns></returns>
        public static int Variation(int value, float variation)
        {
            float minValue = value - variation * value;
            float maxValue = value + variation * value;

            // Both bounds are truncated and the upper one is exclusive. Value 10 with variation
            // 0.25 gives 7.5..12.5, which becomes Next(7, 12), so 7 to 11. A variation of 0
            // returns value.
            return Random.Next((int)minValue, (int)maxValue);
        }


        /// <summary>
        /// Chooses the specified values.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        public static int Choose(params int[] values)
        {
            // An empty array makes NextInt(0) return 0, and indexing then throws
            // IndexOutOfRangeException.
            int index = NextInt(values.Length);
            return values[index];
        }


        /// <summary>
        /// Chooses the specified values.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        public static float Choose(params float[] values)
        {
            int index = NextInt(values.Length);
            return values[index];
        }

        /// <summary>
        /// Chooses.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        public static T Choose<T>(params T[] values)
        {
            // Each element has the same chance, so listing a value twice doubles its odds.
            int index = NextInt(values.Length);
            return values[index];
        }
    }
}
