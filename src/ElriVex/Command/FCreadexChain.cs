/*
 * One link of a Creadex chain: a creature type and whether it has been seen and caught. The fields
 * are written and read in the same order, enum first and then the two flags.
 */
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FCreadexChain : FObject
    {
        public CreatureType creature;
        public bool seen;
        public bool caught;

        public void ReadExternal(FInputStream stream)
        {
            creature = (CreatureType)stream.ReadEnum(typeof(CreatureType));
            seen = stream.ReadBoolean();
            caught = stream.ReadBoolean();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteEnum(creature);
            stream.WriteBoolean(seen);
            stream.WriteBoolean(caught);
        }
    }
}
