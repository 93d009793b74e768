/*
 * Position with horizontal accuracy, written as latitude and longitude doubles and then the float
 * accuracy; the other partial adds the factory that fills it from Coordinates.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public partial class GeoCoordsWithAccuracy : FObject
    {
        public double latitude;
        public double longitude;
        public float horizontalAccuracy;

        public void ReadExternal(FInputStream stream)
        {
            latitude = stream.ReadDouble();
            longitude = stream.ReadDouble();
            horizontalAccuracy = stream.ReadFloat();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDouble(latitude);
            stream.WriteDouble(longitude);
            stream.WriteFloat(horizontalAccuracy);
        }
    }
}
