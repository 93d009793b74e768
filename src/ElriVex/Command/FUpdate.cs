/*
 * Batch of update items from the server: OnServerUpdate runs each item's own Handle, and FindFirst
 * picks an item out by its runtime type.
 */
using System;
using System.Collections.Generic;
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class FUpdate : FObject
    {
        public List<FBaseItemUpdate> items;

        /// <summary>
        /// Hands each item to its Handle, in list order.
        /// </summary>
        public void OnServerUpdate()
        {
            foreach (FBaseItemUpdate item in items)
            {
                item.Handle();
            }
        }

        public FBaseItemUpdate FindFirst(Type type)
        {
            // Returns the first item whose runtime type is type or derives from it, in list order,
            // or null when none matches.
            return items.Find(type.IsInstanceOfType);
        }

        public void ReadExternal(FInputStream stream)
        {
            items = (List<FBaseItemUpdate>)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDynamicObject(items);
        }
    }
}
