/*
 * Forwards an arena battle state update to the building controller's OnArenaBattleStateUpdate.
 */
using Gen;
using ElriVex.Main;

namespace ElriVex.Command
{
    public class FArenaWithBattleUpdate : FArenaWithBattleUpdateBase
    {
        override public void Handle()
        {
            WorldContext.i.buildingController.OnArenaBattleStateUpdate(this);
        }
    }
}
