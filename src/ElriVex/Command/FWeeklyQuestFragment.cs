/*
 * One quest fragment: its int number followed by its sbyte array as a dynamic object, read in the
 * same order WriteExternal writes them.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FWeeklyQuestFragment : FObject
    {
        public int fragmentNumber;
        public sbyte[] data;

        public void ReadExternal(FInputStream stream)
        {
            fragmentNumber = stream.ReadInt32();
            data = (sbyte[])stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteInt32(fragmentNumber);
            stream.WriteDynamicObject(data);
        }
    }
}
