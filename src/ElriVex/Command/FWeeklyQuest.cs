/*
 * Weekly quest state: completed and allOpen flags, open fragments keyed by int with an sbyte array
 * each, a digFragments int list, the currentFragment int and a long nextWeeklyQuestIn. The two
 * flags lead and the int and long trail the two collections, and ReadExternal mirrors
 * WriteExternal exactly.
 */
using System.Collections.Generic;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FWeeklyQuest : FObject
    {
        public bool completed;
        public bool allOpen;
        public Dictionary<int, sbyte[]> openFragments;
        public List<int> digFragments;
        public int currentFragment;
        public long nextWeeklyQuestIn;

        public void ReadExternal(FInputStream stream)
        {
            completed = stream.ReadBoolean();
            allOpen = stream.ReadBoolean();
            openFragments = (Dictionary<int, sbyte[]>)stream.ReadDynamicObject();
            digFragments = (List<int>)stream.ReadDynamicObject();
            currentFragment = stream.ReadInt32();
            nextWeeklyQuestIn = stream.ReadInt64();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteBoolean(completed);
            stream.WriteBoolean(allOpen);
            stream.WriteDynamicObject(openFragments);
            stream.WriteDynamicObject(digFragments);
            stream.WriteInt32(currentFragment);
            stream.WriteInt64(nextWeeklyQuestIn);
        }
    }
}
