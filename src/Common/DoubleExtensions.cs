/*
 * Clamps a value into the range min to max; if min exceeds max, the result is always max.
 */
using System;

namespace RenroFen.Common
{
    public static class DoubleExtensions
    {
        public static double Clamp(this double self, double min, double max)
        {
            return Math.Min(max, Math.Max(self, min));
        }
    }
}
