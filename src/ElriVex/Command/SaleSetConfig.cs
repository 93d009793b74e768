/*
 * Sale set: a type string, an int price and a map from ItemType to int for its items, serialized
 * in that order with the map as a dynamic object.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class SaleSetConfig : FObject
    {
        public string type;
        public int price;
        public Dictionary<ItemType, int> items;

        public void ReadExternal(FInputStream stream)
        {
            type = stream.ReadUtfString();
            price = stream.ReadInt32();
            items = (Dictionary<ItemType, int>)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteUtfString(type);
            stream.WriteInt32(price);
            stream.WriteDynamicObject(items);
        }
    }
}
