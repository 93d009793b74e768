/*
 * A bag item entry as exchanged with the server: item type, count and two flags. ReadExternal
 * reads the fields in exactly the order WriteExternal writes them, so any new field has to be
 * added to both at the same position.
 */
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FBagItem : FObject
    {
        public ItemType type;
        public int count;
        public bool stack;
        public bool removable;

        public void ReadExternal(FInputStream stream)
        {
            type = (ItemType)stream.ReadEnum(typeof(ItemType));
            count = stream.ReadInt32();
            stack = stream.ReadBoolean();
            removable = stream.ReadBoolean();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteEnum(type);
            stream.WriteInt32(count);
            stream.WriteBoolean(stack);
            stream.WriteBoolean(removable);
        }
    }
}
