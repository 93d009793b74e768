/*
 * An instant-use item loot entry. It adds which item it is, written after the base fields, and
 * looks up the image for that item.
 */
using System;
using ElriVex.Main;
using ElriVex.Serializer;
using Gen;
using UnityEngine.UI;

namespace ElriVex.Command
{
    public class FLootItemInstantUseItem : FBaseLootItem
    {
        public InstantUseItem item;

        public override void SetSprite(RawImage rawImage)
        {
            rawImage.texture = Prefabs.sprites.GetInstantUseItem(item);
        }

        public override String GetLootGroup()
        {
            // Adding the item to the group key keeps different instant-use items apart when
            // FLoot.getGroupedLoot merges entries.
            return base.GetLootGroup() + "/" + item;
        }

        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
            item = (InstantUseItem)stream.ReadEnum(typeof(InstantUseItem));
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteEnum(item);
        }
    }
}
