#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace MiroDor
{
    /// <summary>
    /// Random numbers from one shared generator for the whole game.
    /// </summary>
    public static class BpRandom
    {
        #region Fields
        private static readonly Random random_ = new Random();
        #endregion

        #region Integers
        /// <summary>
        /// Gets a random integer between min and max, both included.
        /// If max is below min, min is returned.
        /// </summary>
        /// <param name="min">The smallest value</param>
        /// <param name="max">The largest value (inclusive)</param>
        /// <returns>A value in [min, max]</returns>
        public static int GetRandomInteger(int min, int max)
        {
            if (max < min)
                return min;
            return random_.Next(min, max + 1);
        }
        #endregion

        #region Floating Point
        /// <summary>
        /// Gets a random double in [0, 1).
        /// </summary>
        public static double GetRandomDouble()
        {
            return random_.NextDouble();
        }

        /// <summary>
        /// Gets a random double in [min, max).
        /// </summary>
        public static double GetRandomDouble(double min, double max)
        {
            return min + random_.NextDouble() * (max - min);
        }

        /// <summary>
        /// Gets a random float in [0, 1).
        /// </summary>
        public static float GetRandomFloat()
        {
            return random_.NextSingle();
        }

        /// <summary>
        /// Gets a random float in [min, max).
        /// </summary>
        public static float GetRandomFloat(float min, float max)
        {
            return min + random_.NextSingle() * (max - min);
        }

        /// <summary>
        /// Gets a random angle in radians in [0, 2 Pi).
        /// </summary>
        public static float GetRandomAngle()
        {
            return random_.NextSingle() * MathHelper.TwoPi;
        }

        /// <summary>
        /// Gets a vector of length 1 pointing in a random direction.
        /// </summary>
        public static Vector2 GetRandomUnitVector2()
        {
            float angle = GetRandomAngle();
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
        #endregion

        #region Booleans
        /// <summary>
        /// Answers true or false, each half of the time.
        /// </summary>
        public static bool FlipCoin()
        {
            return random_.Next(2) == 0;
        }
        #endregion
    }
}
