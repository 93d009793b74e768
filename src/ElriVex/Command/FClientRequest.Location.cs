using System;

namespace ElriVex.Command
{
    public partial class FClientRequest
    {
        /// <summary>
        /// The player's current fix, stamped with the Unix time in milliseconds.
        /// </summary>
        public static FClientRequest CurrentLocation()
        {
            return new FClientRequest
            {
                coordsWithAccuracy = GeoCoordsWithAccuracy.of(GameContext.i.locationManager.currentLocation),
                time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
        }
    }
}
