/*
 * Hatching state: a list of eggs, an int max and a list of incubators. The int sits between the
 * two lists on the wire, so both methods go list, int, list in that order.
 */
using System.Collections.Generic;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FUserHatchingInfo : FObject
    {
        public List<FEgg> eggs;
        public int max;
        public List<FIncubator> incubators;

        public void ReadExternal(FInputStream stream)
        {
            eggs = (List<FEgg>)stream.ReadDynamicObject();
            max = stream.ReadInt32();
            incubators = (List<FIncubator>)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDynamicObject(eggs);
            stream.WriteInt32(max);
            stream.WriteDynamicObject(incubators);
        }
    }
}
