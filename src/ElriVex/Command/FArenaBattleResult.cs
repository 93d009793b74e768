/*
 * Dispatches a received arena battle result on the event bus for its listeners.
 */
using Gen;
using Util;

namespace ElriVex.Command
{
    public class FArenaBattleResult : FArenaBattleResultBase
    {
        public override void Handle()
        {
            EventBus.SHOW_ARENA_BATTLE_RESULT.Dispatch(this);
        }
    }
}
