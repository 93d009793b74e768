/*
 * The update for a finished quest. It carries the loot and an optional golden-egg update, and it
 * is handled by passing itself to the quest result controller. Both members go through the
 * dynamic-object path, after the base fields.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FQuestCompleted : FBaseItemUpdate
    {
        public FLoot loot;
        public FBaseItemUpdate goldenEgg;

        public override void Handle()
        {
            GameContext.i.QuestResultController.Show(this);
        }

        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
            loot = (FLoot)stream.ReadDynamicObject();
            goldenEgg = (FBaseItemUpdate)stream.ReadDynamicObject();
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteDynamicObject(loot);
            stream.WriteDynamicObject(goldenEgg);
        }
    }
}
