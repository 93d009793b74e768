/*
 * Latitude and longitude in degrees, with a conversion to a map tile name and a fixed six-decimal
 * text form; on the wire it is two doubles, latitude first.
 */
using System;
using System.Globalization;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public partial class GeoCoords : FObject
    {
        public double latitude;
        public double longitude;

        /// <summary>
        /// The slippy-map tile at zoom 16 that holds this point, as "x/y".
        /// </summary>
        public string toTile()
        {
            double n = 1 << 16;
            double latRad = latitude * Math.PI / 180;
            int x = (int) Math.Floor((longitude + 180) / 360 * n);
            // Web Mercator row; for latitude 0 and longitude 0 both x and y are 32768 of 65536,
            // giving "32768/32768".
            int y = (int) Math.Floor((1 - Math.Log(Math.Tan(latRad) + 1 / Math.Cos(latRad)) / Math.PI) / 2 * n);
            return x + "/" + y;
        }

        public string ToUserString()
        {
            // The invariant culture keeps a decimal point on every device locale, e.g. "51.500000,
            // -0.120000".
            return latitude.ToString("0.000000", CultureInfo.InvariantCulture) + ", " + longitude.ToString("0.000000", CultureInfo.InvariantCulture);
        }

        public void ReadExternal(FInputStream stream)
        {
            latitude = stream.ReadDouble();
            longitude = stream.ReadDouble();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDouble(latitude);
            stream.WriteDouble(longitude);
        }
    }
}
