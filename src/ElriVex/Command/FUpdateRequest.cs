/*
 * Update request holding a client request, the client platform, a blackScreen flag and a cache of
 * tiles mapped to long values; ReadExternal and WriteExternal keep these four in the same order.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FUpdateRequest : FObject
    {
        public FClientRequest clientRequest;
        public ClientPlatform clientPlatform;
        public bool blackScreen;
        /// <summary>
        /// Keyed by FTile, whose Equals and GetHashCode compare tile and dungeonId, so a freshly
        /// built FTile finds the entry for the same tile.
        /// </summary>
        public Dictionary<FTile, long> tilesCache;

        public void ReadExternal(FInputStream stream)
        {
            clientRequest = (FClientRequest)stream.ReadDynamicObject();
            clientPlatform = (ClientPlatform)stream.ReadEnum(typeof(ClientPlatform));
            blackScreen = stream.ReadBoolean();
            tilesCache = (Dictionary<FTile, long>)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDynamicObject(clientRequest);
            stream.WriteEnum(clientPlatform);
            stream.WriteBoolean(blackScreen);
            stream.WriteDynamicObject(tilesCache);
        }
    }
}
