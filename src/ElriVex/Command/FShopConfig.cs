/*
 * Shop configuration carried over the serializer stream: coin lots keyed by string, sale sets,
 * per-item products, artifact counts and two upgrade lots, with ProductLot as the shared
 * quantity-and-price pair. ReadExternal and WriteExternal walk the six fields in one fixed order,
 * so each must keep in step with the other.
 */
using System.Collections.Generic;
using ElriVex.Serializer;
using Gen;

namespace ElriVex.Command
{
    public class FShopConfig : FObject
    {
        public Dictionary<string, ProductLot> coins;
        public List<SaleSetConfig> saleSets;
        public List<ProductConfig> products;
        public Dictionary<ArtifactName, int> artifacts;
        public ProductLot bagUpgrade;
        public ProductLot creatureStorageUpgrade;

        /// <summary>
        /// Every field arrives as a dynamic object and is cast here; a null reference passes these
        /// casts, so any field may come back null.
        /// </summary>
        public void ReadExternal(FInputStream stream)
        {
            coins = (Dictionary<string, ProductLot>)stream.ReadDynamicObject();
            saleSets = (List<SaleSetConfig>)stream.ReadDynamicObject();
            products = (List<ProductConfig>)stream.ReadDynamicObject();
            artifacts = (Dictionary<ArtifactName, int>)stream.ReadDynamicObject();
            bagUpgrade = (ProductLot)stream.ReadDynamicObject();
            creatureStorageUpgrade = (ProductLot)stream.ReadDynamicObject();
        }

        public void WriteExternal(FOutputStream stream)
        {
            stream.WriteDynamicObject(coins);
            stream.WriteDynamicObject(saleSets);
            stream.WriteDynamicObject(products);
            stream.WriteDynamicObject(artifacts);
            stream.WriteDynamicObject(bagUpgrade);
            stream.WriteDynamicObject(creatureStorageUpgrade);
        }
    }
}
