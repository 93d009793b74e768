/*
 * Wizard battle allowance: an int limit and an int used, two long time values and an enhanced
 * flag, serialized as int, int, long, long, bool. The class holds the values only; no remaining
 * count is derived here.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FWizardBattleInfo : FObject
    {
        public int limit;
        public int used;
        public long enhancedTime;
        public long timeToRefresh;
        public bool enhanced;

        public void ReadExternal(FInputStream stream)
        {
            limit = stream.ReadInt32();
            used = stream.ReadInt32();
            enhancedTime = stream.ReadInt64();
            timeToRefresh = stream.ReadInt64();
            enhanced = stream.ReadBoolean();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteInt32(limit);
            stream.WriteInt32(used);
            stream.WriteInt64(enhancedTime);
            stream.WriteInt64(timeToRefresh);
            stream.WriteBoolean(enhanced);
        }
    }
}
