/*
 * Dispatches a received encounter battle result on the event bus for its listeners.
 */
using Gen;
using Util;

namespace ElriVex.Command
{
    public class FEncounterBattleResult : FEncounterBattleResultBase
    {
        public override void Handle()
        {
            EventBus.SHOW_ENCOUNTER_BATTLE_RESULT.Dispatch(this);
        }
    }
}
