/*
 * Pairs an id string with a GeoCoords position; the id is a UTF string and the position a nested
 * dynamic object, in that order.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class IdAndCoords : FObject
    {
        public string id;
        public GeoCoords coords;

        public void ReadExternal(FInputStream stream)
        {
            id = stream.ReadUtfString();
            coords = (GeoCoords)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(id);
            stream.WriteDynamicObject(coords);
        }
    }
}
