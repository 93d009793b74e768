/*
 * Details of an obelisk: its id, coordinates, daily and weekly quests, a weekly quest fragment and
 * a just-opened flag. As an item update it is handled by passing itself to GameContext's obelisk
 * view. The reference-type members go through the dynamic-object path and are cast back on read.
 * Reading and writing share one field order after the base fields, so any new field has to be
 * added to both at the same place.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FObeliskDetails : FBaseItemUpdate
    {
        public string id;
        public GeoCoords coords;
        public FDailyQuest dailyQuest;
        public FWeeklyQuest weeklyQuest;
        public FWeeklyQuestFragment fragment;
        public bool justOpened;

        /// <summary>
        /// Opens the obelisk panel, or refreshes it when it is already open.
        /// </summary>
        public override void Handle()
        {
            GameContext.i.Obelisk.Show(this);
        }

        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
            id = stream.ReadUtfString();
            coords = (GeoCoords)stream.ReadDynamicObject();
            dailyQuest = (FDailyQuest)stream.ReadDynamicObject();
            weeklyQuest = (FWeeklyQuest)stream.ReadDynamicObject();
            fragment = (FWeeklyQuestFragment)stream.ReadDynamicObject();
            // The flag comes last in both directions, after the fragment.
            justOpened = stream.ReadBoolean();
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteUtfString(id);
            stream.WriteDynamicObject(coords);
            stream.WriteDynamicObject(dailyQuest);
            stream.WriteDynamicObject(weeklyQuest);
            stream.WriteDynamicObject(fragment);
            stream.WriteBoolean(justOpened);
        }
    }
}
