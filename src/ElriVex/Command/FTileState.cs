/*
 * Snapshot of a tile's buildings with a long time value, sent as the time first and then the
 * building list as a dynamic object.
 */
using System.Collections.Generic;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FTileState : FObject
    {
        public long time;
        public List<FBuilding> buildings;

        public void ReadExternal(FInputStream stream)
        {
            time = stream.ReadInt64();
            buildings = (List<FBuilding>)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteInt64(time);
            stream.WriteDynamicObject(buildings);
        }
    }
}
