/*
 * Drives one donate lot in the donate dialog. SetData stores the product id and fills the image,
 * price and title. OnClick starts a store purchase through the shop panel's purchaser and closes
 * the dialog when the purchaser calls back.
 */
using System;
using ElriVex.Command;
using ElriVex.Component.Localization;
using ElriVex.Main;
using Gen;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller {
    public class ShopDonateItem : MonoBehaviour {
        public RawImage image;
        public Text price;
        public Text title;
        public ShopDontateDescription description;

        private string _productId;
        /// <summary>
        /// Static, so a pending purchase blocks clicks on every donate item until the purchaser
        /// calls back.
        /// </summary>
        private static bool _buyOperationInProgress = false;

        public void OnClick() {
            if (_buyOperationInProgress) {
                return;
            }
            _buyOperationInProgress = true;
            GameContext.i.ShopPanel.purchaser.BuyProduct(_productId, delegate {
                _buyOperationInProgress = false;
                description.Close();
            });
        }

        public void SetData(ProductLot lot, String key) {
            _productId = key;
            image.texture = Prefabs.sprites.GetDonateByQuantity(lot.qty);
            // Relies on ShopController having already registered the price for this key. An absent
            // key makes the dictionary indexer throw.
            price.text = ShopController.ProductLotNames[key];
            title.text = LocalizedTitles.DonateCoins(lot.qty).ToUpper();
        }
    }
}
