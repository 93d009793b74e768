using ElriVex.Command;
using ElriVex.UI;
using Gen;
using Service;

namespace ElriVex.Cached
{
    /// <summary>
    /// The player's bag. Local edits keep the copy in step with a request before the server
    /// answers; a bag not read yet is left alone.
    /// </summary>
    public class BagCache : AbstractCache<FBagUpdate>
    {
        protected override Async<FBagUpdate> ReadFromServer()
        {
            return Services.player.GetBag().OnFail(FadeNotification.ShowError);
        }

        public FBagItem GetCachedItem(ItemType type)
        {
            var bag = GetCachedValue();
            return bag == null ? null : bag.items.Find(item => item.type == type);
        }

        /// <summary>
        /// An item whose count drops to zero leaves the bag.
        /// </summary>
        public void RemoveFromCache(ItemType type, int count)
        {
            var item = GetCachedItem(type);
            if (item == null) return;
            item.count -= count;
            if (item.count <= 0)
            {
                GetCachedValue().items.Remove(item);
            }
        }

        /// <summary>
        /// Adds count to the bag's item of that type; when the bag has none, the given item is
        /// put back with count.
        /// </summary>
        public void AddToCache(FBagItem item, int count)
        {
            if (GetCachedValue() == null) return;
            var cached = GetCachedItem(item.type);
            if (cached == null)
            {
                cached = item;
                cached.count = 0;
                GetCachedValue().items.Add(cached);
            }
            cached.count += count;
        }

        /// <summary>
        /// Adds the items of a loot; other loot (candies, artifacts, buffs...) is not in the bag.
        /// </summary>
        public void ApplyToCache(FLoot loot)
        {
            foreach (var lootItem in loot.lootList)
            {
                var item = lootItem as FLootItemItem;
                if (item != null && item.qty > 0)
                {
                    AddToCache(new FBagItem { type = item.item }, item.qty);
                }
            }
        }
    }
}
