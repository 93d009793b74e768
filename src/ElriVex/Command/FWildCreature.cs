/*
 * Wild creature on the map: id, creature type, position as GeoCoords, a float ttl, the ids of a
 * related building and an incense user, a first-creature flag, a collider scale and a creadex
 * entry. Strings, floats, the enum and the flag are fixed fields, while coords and entry travel as
 * nested dynamic objects.
 */
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FWildCreature : FObject
    {
        public string id;
        public CreatureType name;
        public GeoCoords coords;
        public float ttl;
        public string relatedBuildingId;
        public string incenseUserId;
        public bool isFirstCreature;
        public float scaleCollider;
        public FCreadexEntry entry;

        public void ReadExternal(FInputStream stream)
        {
            id = stream.ReadUtfString();
            name = (CreatureType)stream.ReadEnum(typeof(CreatureType));
            // GeoCoords has its own two-double form, but here it is read as a dynamic object
            // rather than inline.
            coords = (GeoCoords)stream.ReadDynamicObject();
            ttl = stream.ReadFloat();
            relatedBuildingId = stream.ReadUtfString();
            incenseUserId = stream.ReadUtfString();
            isFirstCreature = stream.ReadBoolean();
            scaleCollider = stream.ReadFloat();
            entry = (FCreadexEntry)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(id);
            stream.WriteEnum(name);
            stream.WriteDynamicObject(coords);
            stream.WriteFloat(ttl);
            stream.WriteUtfString(relatedBuildingId);
            stream.WriteUtfString(incenseUserId);
            stream.WriteBoolean(isFirstCreature);
            stream.WriteFloat(scaleCollider);
            stream.WriteDynamicObject(entry);
        }
    }
}
