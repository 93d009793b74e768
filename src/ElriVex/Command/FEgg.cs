/*
 * Formats an egg's hatching progress as localized text, with separate formats for roost eggs and
 * ordinary eggs.
 */
using System;
using UnityEngine;
using Util;
using ElriVex.Component.Localization;
using Object = System.Object;
using Gen;

namespace ElriVex.Command
{
    public class FEgg : FEggBase
    {
        public String GetProgressTxt()
        {
            if (isEggForRoost == true)
            {
                // Roost example: passedDistance 2.5 gives 2 and floor(0.5 * 60) = 30 as the first
                // two arguments.
                int km = (int) passedDistance;
                int m = Mathf.FloorToInt((passedDistance - km) * 60);
                return LocalizationManager.GetLocalizedValue("key.egg.passedDistance.roost", km, m, totalDistance);
            }
            // Otherwise both distances are divided by 1000. For example, 1234 and 5000 give 1.23
            // and 5.
            return LocalizationManager.GetLocalizedValue("key.egg.passedDistance.simple",
                Math.Round(passedDistance/1000, 2), Math.Round(totalDistance/1000, 1));
        }
    }
}
