/*
 * Decides random events: each overload returns true with roughly the given probability, drawing
 * from one shared generator.
 */
using System;

namespace TorteNor
{
    static class Helpers
    {
        private static Random random_ = new Random();

        public static bool GetExperimentResult(float probability)
        {
            return random_.NextDouble() <= probability;
        }

        public static bool GetExperimentResult(double probability)
        {
            return random_.NextDouble() <= probability;
        }
    }
}
