using System;

namespace Util
{
    public static class Utils
    {
        /// <summary>
        /// Whole hit points, rounded up so a living creature never shows 0, but never shown as
        /// the full total while the creature is damaged.
        /// </summary>
        public static string FormatHPValue(float hp, float totalHp)
        {
            var shown = Math.Ceiling(hp);
            if (hp < totalHp && shown >= Math.Ceiling(totalHp)) shown = Math.Floor(hp);
            return shown.ToString();
        }

        public static string FormatHPValue(float hp)
        {
            return Math.Ceiling(hp).ToString();
        }
    }
}
