/*
 * A client request carrying a location with its accuracy and a 64-bit time. The coordinates are
 * written as a dynamic object and read back with a cast, before the time in both directions.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public partial class FClientRequest : FObject
    {
        public GeoCoordsWithAccuracy coordsWithAccuracy;
        public long time;

        public void ReadExternal(FInputStream stream)
        {
            coordsWithAccuracy = (GeoCoordsWithAccuracy)stream.ReadDynamicObject();
            time = stream.ReadInt64();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDynamicObject(coordsWithAccuracy);
            stream.WriteInt64(time);
        }
    }
}
