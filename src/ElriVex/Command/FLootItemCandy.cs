/*
 * Candy loot entry that shows the sprite for its candy type and keys loot by that type.
 */
using System;
using UnityEngine;
using Object = System.Object;
using UnityEngine.Events;
using UnityEngine.UI;
using Util;
using Gen;
using ElriVex.Main;

namespace ElriVex.Command
{
    public class FLootItemCandy : FLootItemCandyBase
    {
        public override void SetSprite(RawImage rawImage)
        {
            rawImage.texture = Prefabs.sprites.GetCandyByName(candyType);
        }

        public override String GetLootGroup()
        {
            // All candies with the same candyType get one key: the type name followed by "/" and
            // the candyType.
            return base.GetLootGroup() + "/" + candyType;
        }
    }
}
