using System;

namespace Util
{
    public static class DayNightHelper
    {
        /// <summary>
        /// Night is from 20:00 to 6:00 local time.
        /// </summary>
        public static bool IsNight()
        {
            var hour = DateTime.Now.Hour;
            return hour >= 20 || hour < 6;
        }
    }
}
