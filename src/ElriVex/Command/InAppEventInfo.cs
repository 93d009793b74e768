/*
 * Carries a single InAppEventType, written with WriteEnum and read back through ReadEnum, which is
 * given the enum type for the cast.
 */
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class InAppEventInfo : FObject
    {
        public InAppEventType type;

        public void ReadExternal(FInputStream stream)
        {
            type = (InAppEventType)stream.ReadEnum(typeof(InAppEventType));
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteEnum(type);
        }
    }
}
