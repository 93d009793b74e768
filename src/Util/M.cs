using System;

namespace Util
{
    public static class M
    {
        /// <summary>
        /// Rounds to the given number of decimal digits, halves away from zero.
        /// </summary>
        public static float Round(float value, int digits)
        {
            return (float)Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }
    }
}
