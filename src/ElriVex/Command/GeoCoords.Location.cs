using GoShared;

namespace ElriVex.Command
{
    /// <summary>
    /// The conversions from and to the map's Coordinates.
    /// </summary>
    public partial class GeoCoords
    {
        public static GeoCoords of(Coordinates coordinates)
        {
            return new GeoCoords { latitude = coordinates.latitude, longitude = coordinates.longitude };
        }

        public Coordinates toGroundLevel()
        {
            return new Coordinates(latitude, longitude, 0);
        }
    }
}
