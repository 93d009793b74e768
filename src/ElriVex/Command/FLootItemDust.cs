/*
 * A dust loot entry that shows the dust texture. To the base fields it adds a streak flag, which
 * is written after the base fields and read back in the same place.
 */
using System;
using ElriVex.Main;
using ElriVex.Serializer;
using Gen;
using UnityEngine.UI;

namespace ElriVex.Command
{
    public class FLootItemDust : FBaseLootItem
    {
        public bool isStreak;

        public override void SetSprite(RawImage rawImage)
        {
            rawImage.texture = Prefabs.sprites.GetCommonTexture("dust");
        }

        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
            // Read after the base fields, in the same order WriteExternal writes it.
            isStreak = stream.ReadBoolean();
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteBoolean(isStreak);
        }
    }
}
