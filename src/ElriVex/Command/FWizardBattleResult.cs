/*
 * Outcome of a wizard battle delivered as an update item: victory flag, loot and level-up loot,
 * the attacking creature types with a float list of hit points, candy types and a delay for the
 * result screen. Handle publishes the whole object on EventBus.SHOW_WIZARD_BATTLE_RESULT instead
 * of acting on it itself.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using Gen;
using Util;

namespace ElriVex.Command
{
    public class FWizardBattleResult : FBaseItemUpdate
    {
        public bool victory;
        public FLoot loot;
        public FLoot levelUpLoot;
        public List<CreatureType> attackerTypes;
        public List<float> attackerHps;
        public List<CreatureType> candies;
        public float resultScreenDelay;

        public override void Handle()
        {
            EventBus.SHOW_WIZARD_BATTLE_RESULT.Dispatch(this);
        }

        public override void ReadExternal(FInputStream stream)
        {
            // Base-class fields are read first, so this order follows FBaseItemUpdate's own and
            // must match WriteExternal below.
            base.ReadExternal(stream);
            victory = stream.ReadBoolean();
            loot = (FLoot)stream.ReadDynamicObject();
            levelUpLoot = (FLoot)stream.ReadDynamicObject();
            attackerTypes = (List<CreatureType>)stream.ReadDynamicObject();
            attackerHps = (List<float>)stream.ReadDynamicObject();
            candies = (List<CreatureType>)stream.ReadDynamicObject();
            resultScreenDelay = stream.ReadFloat();
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteBoolean(victory);
            stream.WriteDynamicObject(loot);
            stream.WriteDynamicObject(levelUpLoot);
            stream.WriteDynamicObject(attackerTypes);
            stream.WriteDynamicObject(attackerHps);
            stream.WriteDynamicObject(candies);
            stream.WriteFloat(resultScreenDelay);
        }
    }
}
