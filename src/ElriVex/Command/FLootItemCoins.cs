/*
 * A coin loot entry: it adds no fields to the base item and only picks the coin texture for its
 * image. Reading and writing hand off entirely to the base, so it goes over the wire exactly as a
 * base item does.
 */
using System;
using ElriVex.Main;
using ElriVex.Serializer;
using Gen;
using UnityEngine.UI;

namespace ElriVex.Command
{
    public class FLootItemCoins : FBaseLootItem
    {
        public override void SetSprite(RawImage rawImage)
        {
            rawImage.texture = Prefabs.sprites.GetCommonTexture("coin_78x78");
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
