/*
 * An item loot entry. It adds the item type and a streak flag after the base fields and shows the
 * texture for that item.
 */
using System;
using ElriVex.Main;
using ElriVex.Serializer;
using Gen;
using UnityEngine.UI;

namespace ElriVex.Command
{
    public class FLootItemItem : FBaseLootItem
    {
        public ItemType item;
        public bool isStreak;

        public override void SetSprite(RawImage rawImage)
        {
            rawImage.texture = Prefabs.sprites.GetItemByName(item);
        }

        public override String GetLootGroup()
        {
            // The item type is added to the key, so FLoot.getGroupedLoot merges only entries of
            // the same item type, summing their quantities.
            return base.GetLootGroup() + "/" + item;
        }

        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
            item = (ItemType)stream.ReadEnum(typeof(ItemType));
            isStreak = stream.ReadBoolean();
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteEnum(item);
            stream.WriteBoolean(isStreak);
        }
    }
}
