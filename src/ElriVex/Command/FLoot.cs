/*
 * Holds a batch of loot items and can merge, group and total them. Handle passes the loot to the
 * loot controller. AddLoot appends another batch, getGroupedLoot folds items with the same group
 * key into summed copies, and GetExp and GetDust add up the quantities of one item type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ElriVex.Main;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FLoot : FBaseItemUpdate
    {
        public List<FBaseLootItem> lootList;

        /// <summary>
        /// MemberwiseClone is protected, so it is called through reflection. It gives a shallow
        /// copy of an item of its real runtime type.
        /// </summary>
        private static readonly MethodInfo Clone = typeof(Object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Loot that arrives inside a server update waits until the open panel closes.
        /// </summary>
        public override void Handle()
        {
            GameContext.i.lootController.ShowGroupedDelayedLootResult(this);
        }

        public void AddLoot(FLoot loot)
        {
            // Items are appended as they are, with no merging; duplicates only fold together in
            // getGroupedLoot. Both lists have to be non-null.
            lootList.AddRange(loot.lootList);
        }

        /// <summary>
        /// One item per loot group, in order of first appearance, with the quantities summed. The
        /// items are copies, so this loot keeps its own quantities.
        /// </summary>
        public FLoot getGroupedLoot()
        {
            // Example: two items with the same group key and quantities 10 and 20 become one copy
            // with quantity 30, placed where the first one stood.
            var grouped = new FLoot { lootList = new List<FBaseLootItem>() };
            var groups = new Dictionary<String, FBaseLootItem>();
            foreach (FBaseLootItem item in lootList)
            {
                FBaseLootItem first;
                if (groups.TryGetValue(item.GetLootGroup(), out first))
                {
                    first.qty += item.qty;
                }
                else
                {
                    // Only the clone's quantity is changed afterward, so the originals in lootList
                    // keep their values. Fields that hold references stay shared with the
                    // original.
                    first = (FBaseLootItem) Clone.Invoke(item, null);
                    groups[item.GetLootGroup()] = first;
                    grouped.lootList.Add(first);
                }
            }
            return grouped;
        }

        public int GetExp()
        {
            // The type test counts FLootItemExp and any subclass of it, adding their quantities.
            return Sum<FLootItemExp>();
        }

        public int GetDust()
        {
            return Sum<FLootItemDust>();
        }

        private int Sum<T>() where T : FBaseLootItem
        {
            int sum = 0;
            foreach (FBaseLootItem item in lootList)
            {
                if (item is T)
                {
                    sum += item.qty;
                }
            }
            return sum;
        }

        public override void ReadExternal(FInputStream stream)
        {
            base.ReadExternal(stream);
            // The base fields are read first, then the list, matching the order WriteExternal
            // writes them.
            lootList = (List<FBaseLootItem>)stream.ReadDynamicObject();
        }

        public override void WriteExternal(FOutputStream stream)
        {
            base.WriteExternal(stream);
            stream.WriteDynamicObject(lootList);
        }
    }
}
