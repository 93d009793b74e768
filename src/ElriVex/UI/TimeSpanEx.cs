/*
 * Formats durations as localized timer strings in the time units of the Util.Dhms constants.
 * formatTimer floors the value to the requested precision and picks the coarsest localized pattern
 * that still loses no shown detail.
 */
using System;
using ElriVex.Component.Localization;

namespace ElriVex.UI
{
    public class TimeSpanEx
    {
        public static string ToUserString(float value)
        {
            // Converts seconds into Dhms units before formatting at one-second precision.
            return formatTimer(value*Util.Dhms.s);
        }

        public static string formatTimer(float timeMs)
        {
            return formatTimer(timeMs, Util.Dhms.s);
        }

        /// <summary>
        /// Days are folded into hours, so 90000 seconds gives "25:00:00".
        /// </summary>
        public static string ToStandardString(float value){
    		TimeSpan ts = TimeSpan.FromSeconds(value);
    		return String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds);
    	}

        public static string formatTimer(float timeMsPrecise, float precision)
        {
            // Adds 1 input unit before flooring to a multiple of precision. Negative results are
            // then clamped to zero.
            double timeMs = (Math.Floor((timeMsPrecise + 1f) / precision)) * precision;
            if (timeMs < 0)
            {
                timeMs = 0;
            }
            if (timeMs < Util.Dhms.m && precision < Util.Dhms.m)
            {
                return LocalizationManager.GetLocalizedValue("key.timer.format.S", (int)(timeMs / Util.Dhms.s));
            }
            // Under an hour with no leftover seconds, only minutes are shown. For example, 120
            // seconds gives M with 2.
            if (timeMs < Util.Dhms.h && (int)((timeMs % Util.Dhms.m) / Util.Dhms.s) == 0 && precision < Util.Dhms.h)
            {
                return LocalizationManager.GetLocalizedValue("key.timer.format.M", (int)(timeMs / Util.Dhms.m));
            }
            // For example, 90 seconds at one-second precision gives M_S with 1 and 30.
            if (timeMs < Util.Dhms.h && precision < Util.Dhms.m)
            {
                return LocalizationManager.GetLocalizedValue("key.timer.format.M_S", (int)(timeMs / Util.Dhms.m), (int)((timeMs % Util.Dhms.m )/ Util.Dhms.s));
            }
            if (timeMs < Util.Dhms.d && (int)((timeMs % Util.Dhms.h) / Util.Dhms.m) == 0 && precision < Util.Dhms.d)
            {
                return LocalizationManager.GetLocalizedValue("key.timer.format.H", (int)(timeMs / Util.Dhms.h));
            }
            if (timeMs < Util.Dhms.d && precision < Util.Dhms.d)
            {
                return LocalizationManager.GetLocalizedValue("key.timer.format.H_M", (int)(timeMs / Util.Dhms.h), (int)((timeMs % Util.Dhms.h) / Util.Dhms.m));
            }
            // Day-level formats apply at any precision once the value reaches a day.
            if (((int) ((timeMs % Util.Dhms.d) / Util.Dhms.h)) == 0)
            {
                return LocalizationManager.GetLocalizedValue("key.timer.format.D", (int)(timeMs / Util.Dhms.d));
            }

            return LocalizationManager.GetLocalizedValue("key.timer.format.D_H", (int)(timeMs / Util.Dhms.d), (int)((timeMs % Util.Dhms.d)/ Util.Dhms.h));
        }
    }
}
