/*
 * Quantity and price as two ints, the building block for coin lots, product lists and upgrades in
 * FShopConfig.
 */
using ElriVex.Serializer;

namespace ElriVex.Command
{
    public class ProductLot : FObject
    {
        public int qty;
        public int price;

        public void ReadExternal(FInputStream stream)
        {
            qty = stream.ReadInt32();
            price = stream.ReadInt32();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteInt32(qty);
            stream.WriteInt32(price);
        }
    }
}
