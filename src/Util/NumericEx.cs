using System;

namespace Util
{
    public static class NumericEx
    {
        /// <summary>
        /// Two missing values are equal; two present ones are equal when they differ by less than
        /// 1e-6.
        /// </summary>
        public static bool Equal(double? a, double? b)
        {
            if (a == null || b == null) return a == null && b == null;
            return Math.Abs(a.Value - b.Value) < 1e-6;
        }
    }
}
