/*
 * One Creadex entry: a creature's type, element, tier, seen flag, caught count and its chain of
 * linked creatures. Reading mirrors writing field for field, so the two methods have to change
 * together.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FCreadexEntry : FObject
    {
        public CreatureType name;
        public ElementType element;
        public int tier;
        public bool seen;
        public int caughtQuantity;
        public List<FCreadexChain> chain;

        public void ReadExternal(FInputStream stream)
        {
            name = (CreatureType)stream.ReadEnum(typeof(CreatureType));
            element = (ElementType)stream.ReadEnum(typeof(ElementType));
            tier = stream.ReadInt32();
            seen = stream.ReadBoolean();
            caughtQuantity = stream.ReadInt32();
            // The chain travels as a dynamic object and is cast back to a list of FCreadexChain on
            // read.
            chain = (List<FCreadexChain>)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteEnum(name);
            stream.WriteEnum(element);
            stream.WriteInt32(tier);
            stream.WriteBoolean(seen);
            stream.WriteInt32(caughtQuantity);
            stream.WriteDynamicObject(chain);
        }
    }
}
