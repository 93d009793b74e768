/*
 * A scout request: the coordinates to scout, together with the client request that carries the
 * player's own location and time. Both travel as dynamic objects, in the same order both ways.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FScoutRequest : FObject
    {
        public GeoCoords scoutCoords;
        public FClientRequest clientRequest;

        public void ReadExternal(FInputStream stream)
        {
            scoutCoords = (GeoCoords)stream.ReadDynamicObject();
            clientRequest = (FClientRequest)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDynamicObject(scoutCoords);
            stream.WriteDynamicObject(clientRequest);
        }
    }
}
