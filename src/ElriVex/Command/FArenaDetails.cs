/*
 * Opens the arena view for the arena details received from the server.
 */
using System;
using Gen;
using Object = System.Object;
using ElriVex.Main;
using UnityEngine.Events;

namespace ElriVex.Command
{
    public class FArenaDetails : FArenaDetailsBase
    {
        public override void Handle()
        {
            // With at least one defender, the view opens behind a flashing panel transition. With
            // null or empty defenders, it opens straight away.
            if (defenders != null && defenders.Count > 0)
            {
                GameContext.i.FlashingPanelChange(() => WorldContext.i.Arena.Show(this), () => {});
            }
            else
            {
                WorldContext.i.Arena.Show(this);
            }
        }
    }
}
