/*
 * An experience loot entry: it adds no fields, uses the "exp" texture for its image, and is
 * serialized exactly as the base item. FLoot.GetExp totals the quantities of these entries.
 */
using System;
using ElriVex.Main;
using ElriVex.Serializer;
using Gen;
using UnityEngine.UI;

namespace ElriVex.Command
{
    public class FLootItemExp : FBaseLootItem
    {
        public override void SetSprite(RawImage rawImage)
        {
            rawImage.texture = Prefabs.sprites.GetCommonTexture("exp");
        }

        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
        }
    }
}
