/*
 * Fills one reusable confirmation panel for shop actions. One Show overload describes a single lot
 * according to its shop item type, another lists the contents of a sale set, and ShowForRemove
 * prices an artifact's removal in dust. Each fills the shared price, title, icon and text widgets,
 * resets the icon layout, shows the panel and stores the callback that DoConfirm later runs. One
 * of them must therefore be called before DoConfirm, while Close only hides the panel.
 */
using System;
using System.Linq;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Main;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;
using Object = UnityEngine.Object;

namespace ElriVex.Controller
{
    public class ShopItemDescription : MonoBehaviour
    {
        [SerializeField] public Text        balance;
        [SerializeField] public Text        price;
        [SerializeField] public Text        title;
        [SerializeField] public Text        description;
        [SerializeField] public RawImage    icon;
        [SerializeField] public GameObject  saleSetContent;
        [SerializeField] public SaleSetItem saleItemTemplate;

        /// <summary>
        /// Callback from the most recent Show or ShowForRemove call. Each call replaces it.
        /// </summary>
        private Action _onConfirm;

        public void Show(
            ProductLot                        lot,
            ShopItemType                      shopItemType,
            ItemType                          itemType,
            ArtifactName?                     artifactName,
            string                            localizeUpgradeKey,
            Texture                           texture,
            string                            lotTitle,
            Action                            onConfirm
        )
        {
            price.text  = lot.price.ToString();
            icon.texture = texture;
            // The icon size and position are reset on every call so that an earlier upgrade layout
            // does not carry over. The UPGRADE branch then overrides them with a smaller, lower
            // icon.
            title.text = lotTitle;
            ((RectTransform)icon.transform).sizeDelta = new Vector2(560f, 560f);
            ((RectTransform)icon.transform).anchoredPosition = new Vector2(510, 560);
            // The single-lot view uses the text description and hides the sale-set list that the
            // other overload may have left visible.
            description.gameObject.SetActive(true);
            saleSetContent.gameObject.SetActive(false);

            // Shop item types other than these three keep whatever description text was shown
            // before.
            if (shopItemType == ShopItemType.COMMON)
            {
                description.text = LocalizedTitles.ItemDescription(itemType);
            }
            else if (shopItemType == ShopItemType.ARTIFACT)
            {
                description.text = LocalizedTitles.ArtifactDescriptionLong(artifactName.ToString());
            }
            else if (shopItemType == ShopItemType.UPGRADE)
            {
                // Upgrade descriptions come from the given localization key with ".desc" appended.
                description.text = LocalizationManager.GetLocalizedValue(localizeUpgradeKey + ".desc");
                ((RectTransform)icon.transform).sizeDelta = new Vector2(400f, 400f);
                ((RectTransform)icon.transform).anchoredPosition = new Vector2(510, 430);
            }

            gameObject.SetActive(true);

            _onConfirm = onConfirm;
        }

        public void Show(
            ShopItemType                      shopItemType,
            SaleSetConfig                     saleSet,
            Texture                           texture,
            string                            titleTxt,
            Action                            onConfirm
        )
        {
            price.text   = saleSet.price.ToString();
            icon.texture = texture;
            title.text = titleTxt;
            ((RectTransform)icon.transform).sizeDelta = new Vector2(560f, 560f);
            ((RectTransform)icon.transform).anchoredPosition = new Vector2(510, 560);
            description.gameObject.SetActive(false);
            saleSetContent.gameObject.SetActive(true);
            // Earlier rows are removed first, otherwise a reused panel would pile up items from
            // previous sets.
            saleSetContent.ClearChildren();
            foreach (var kv in saleSet.items)
            {
                // One row is built per set entry. The key names the item whose sprite is looked
                // up, and the value is the quantity, shown for example as "x3". The clone is
                // activated explicitly because Instantiate copies the template's active state.
                var item = Instantiate(saleItemTemplate);
                item.gameObject.SetActive(true);

                item.gameObject.SetParent(saleSetContent);
                item.icon.texture  = Prefabs.sprites.GetItemByName(kv.Key);
                item.title.text  = "x" + kv.Value;
            }

            gameObject.SetActive(true);

            _onConfirm = onConfirm;
        }

        public void ShowForRemove(
            ArtifactName                         artifact, 
            Action                               onConfirm
        )
        {
            // Dust is the sell price times the dust factor, where the factor never goes below 1,
            // truncated to int. Price 40 with factor 1.5 gives 60, while factor 0.5 is raised to 1
            // and gives 40.
            var dust = (int)(UserProfile.config.artifactSellPrice[artifact] * Math.Max(1f, UserProfile.avaUpdate.artifactDustFactor));
            price.text   = dust.ToString();
            // The icon texture is assigned in the loader callback whenever it delivers the image,
            // not directly here.
            Prefabs.textures.LoadArtifactByName(
                artifact, 
                (img) =>
                {
                    icon.texture = img;
                }
            );

            title.text = LocalizedTitles.Artifact(artifact);
            ((RectTransform)icon.transform).sizeDelta = new Vector2(560f, 560f);
            ((RectTransform)icon.transform).anchoredPosition = new Vector2(510, 560);
            description.gameObject.SetActive(true);
            saleSetContent.gameObject.SetActive(false);
            // The confirmation text fills a localized template with the artifact's name and the
            // dust amount.
            description.text = LocalizationManager.GetLocalizedValue(
                "dialog.artifact.remove.confirm", 
                LocalizedTitles.Artifact(artifact),
                dust
            );

            gameObject.SetActive(true);

            _onConfirm = onConfirm;
        }

        public void DoConfirm()
        {
            // The stored callback is not cleared after running, so confirming again runs it again.
            _onConfirm();
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

    }
}
