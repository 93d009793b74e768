/*
 * Buff loot entry that shows the sprite for the buff type and keys loot by type, strength and
 * duration.
 */
using System;
using UnityEngine;
using Object = System.Object;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;
using ElriVex.Main;
using Gen;
using Prefabs = ElriVex.Main.Prefabs;
#pragma warning disable 108,114

namespace ElriVex.Command
{
    public class FLootItemBuff : FLootItemBuffBase
    {
        public override void SetSprite(RawImage rawImage)
        {
            rawImage.texture = Prefabs.sprites.GetBuff(buff.type);
        }

        public override String GetLootGroup()
        {
            // Buffs that differ in type, valuePercent or durationMs get different keys, so only
            // buffs matching in all three share a group.
            return base.GetLootGroup() + "/" + buff.type + "/" + buff.valuePercent + "/" + buff.durationMs;
        }
    }
}
