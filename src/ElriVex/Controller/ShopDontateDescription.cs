/*
 * Shows a top-up panel when the player can't afford a price. It displays the current coin balance,
 * works out the shortfall and offers up to two coin lots from the shop config that cover it.
 */
using ElriVex.Command;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace ElriVex.Controller
{
    public class ShopDontateDescription : MonoBehaviour
    {
        [SerializeField]
        public Text        balance;
        public ShopDonateItem  itemFit;
        public ShopDonateItem  itemNext;

        public void Show(FShopConfig shopConfig, int itemPrice)
        {
            var ava = UserProfile.avaUpdate.coins;
            balance.text = ava.ToString();

            // Shortfall to cover. When the balance already suffices it is zero or negative, so
            // every lot qualifies.
            var delta = itemPrice - ava;

            ProductLot lotFit = null;
            ProductLot lotNextBig = null;

            string keyFit = null;
            string keyNext = null;

            // Lots are taken in dictionary enumeration order: the first lot covering the shortfall
            // is the fit, and the first later one with a larger quantity is the next. Example:
            // coins 30, price 100, shortfall 70, lots 50, 100, 500 gives fit 100 and next 500.
            foreach ( var kv in shopConfig.coins )
            {
                var lot = kv.Value;
                if (lot.qty < delta)
                    continue;

                if (lotFit == null)
                {
                    lotFit = lot;
                    keyFit = kv.Key;
                }
                else if (lot.qty > lotFit.qty && lotNextBig == null)
                {
                    lotNextBig = lot;
                    keyNext = kv.Key;
                }
            }

            gameObject.SetActive(true);

            itemFit.gameObject.SetActive(lotFit != null);
            if (lotFit != null)
            {
                itemFit.SetData(lotFit, keyFit);
            }
            // A next lot can only be found after a fit lot, and its card is hidden when there is
            // none.
            if (lotNextBig != null && keyNext != null)
            {
                itemNext.SetData(lotNextBig, keyNext);
                itemNext.gameObject.SetActive(true);
            }
            else
            {
                itemNext.gameObject.SetActive(false);
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
