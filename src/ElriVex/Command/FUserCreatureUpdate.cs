/*
 * Result of an action on one creature: the updated creature, an FAvaUpdate, loot and level-up
 * loot, and creadex data, all written as dynamic objects in one order that ReadExternal repeats.
 * Its avaUpdate is the kind of object FUserCreature.GetCandyCount reads candy counts from.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FUserCreatureUpdate : FObject
    {
        public FUserCreature creature;
        public FAvaUpdate avaUpdate;
        public FLoot loot;
        public FLoot levelUpLoot;
        public FCreadex creadex;

        public void ReadExternal(FInputStream stream)
        {
            creature = (FUserCreature)stream.ReadDynamicObject();
            avaUpdate = (FAvaUpdate)stream.ReadDynamicObject();
            loot = (FLoot)stream.ReadDynamicObject();
            levelUpLoot = (FLoot)stream.ReadDynamicObject();
            creadex = (FCreadex)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDynamicObject(creature);
            stream.WriteDynamicObject(avaUpdate);
            stream.WriteDynamicObject(loot);
            stream.WriteDynamicObject(levelUpLoot);
            stream.WriteDynamicObject(creadex);
        }
    }
}
