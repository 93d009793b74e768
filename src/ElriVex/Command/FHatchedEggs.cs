/*
 * Shows the hatched egg for its incubator and any loot the hatch produced.
 */
using System;
using Gen;
using UnityEngine;
using ElriVex.Main;
using Object = System.Object;
using Util;

namespace ElriVex.Command
{
    public class FHatchedEggs : FHatchedEggsBase
    {
        public override void Handle()
        {
            // The egg dialog is skipped only for an empty incubatorId. The loot result is shown
            // only when lootList holds at least one item.
            if (incubatorId != String.Empty) {
                WorldContext.i.HatchedEgg.Show(incubatorId, egg);
            }

            if (loot.lootList.Count > 0) {
                GameContext.i.lootController.ShowLootResult(loot);
            }
        }
    }
}
