/*
 * Offer for one item type: the ItemType enum followed by its list of ProductLot quantity-and-price
 * pairs as a dynamic object.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class ProductConfig : FObject
    {
        public ItemType itemType;
        public List<ProductLot> productLots;

        public void ReadExternal(FInputStream stream)
        {
            itemType = (ItemType)stream.ReadEnum(typeof(ItemType));
            productLots = (List<ProductLot>)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteEnum(itemType);
            stream.WriteDynamicObject(productLots);
        }
    }
}
