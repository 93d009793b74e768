/*
 * Builds a GeoCoordsWithAccuracy from a Coordinates value, copying latitude and longitude and
 * turning a null horizontalAccuracy into -1 before the cast to float.
 */
using GoShared;

namespace ElriVex.Command
{
    public partial class GeoCoordsWithAccuracy
    {
        /// <summary>
        /// A fix without accuracy gets -1, as in LocationSerializer.
        /// </summary>
        public static GeoCoordsWithAccuracy of(Coordinates coordinates)
        {
            return new GeoCoordsWithAccuracy
            {
                latitude = coordinates.latitude,
                longitude = coordinates.longitude,
                horizontalAccuracy = (float) (coordinates.horizontalAccuracy ?? -1)
            };
        }
    }
}
