/*
 * Backs a single shop entry and is reused for five kinds of lot: sale set, common item, donate
 * coins, upgrade and artifact. One Update* method sets shopItemType together with the fields that
 * kind needs. That type then picks the title in UpdateName and the purchase path in OnItemConfirm.
 * A click opens the shop's description dialog with OnItemConfirm as its confirm action.
 * OnItemConfirm checks bag space and coins, then calls the player service, and HandleUpdate or
 * HandleError ends the request.
 */
using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Main;
using Service;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.Controller {
    public class ShopItemController : MonoBehaviour {

        public Text nameText;
        public Text DescriptionText;
        public Text priceText;
        public GameObject priceImg;
        public HorizontalLayoutGroup alignGroup;
        public RawImage image;
        public InteractiveButton button;
        public GameObject overlay;

        /// <summary>
        /// Several of these fields are set only by one Update* method. Which ones are meaningful
        /// depends on shopItemType.
        /// </summary>
        private ItemType _itemType;
        private ArtifactName? _itemName;
        private ProductLot _lot;
        private SaleSetConfig _saleSet;
        private bool _bagUpgrade;
        private bool _artifactSlot;
        private bool _dontateSlot;
        private Action _onClick;
        private ShopItemType shopItemType;
        private string _localizeKey;
        private int qty;
        /// <summary>
        /// True while a purchase request is pending, so repeated confirms are ignored until
        /// HandleUpdate or HandleError clears it.
        /// </summary>
        private bool _processing;

        /// <summary>
        /// Paired with the unsubscribe in OnDestroy so destroyed entries stop receiving language
        /// changes.
        /// </summary>
        private void Start() {
            EventBus.CHANGE_LANGUAGE.Subscribe(UpdateName);
        }

        private void OnDestroy() {
            EventBus.CHANGE_LANGUAGE.Unsubscribe(UpdateName);
        }

        public void UpdateSaleSet(SaleSetConfig saleSet) {
            shopItemType = ShopItemType.SALE_SET;
            _saleSet = saleSet;
            priceText.text = saleSet.price.ToString();
            gameObject.SetActive(true);
            image.texture = Prefabs.sprites.GetCommonTexture("SALE_" + saleSet.type);
            UpdateName(LocalizationManager.Language);
        }

        public void UpdateCommonLot(ItemType type, ProductLot productLot) {
            shopItemType = ShopItemType.COMMON;
            _itemType = type;
            _lot = productLot;
            priceText.text = productLot.price.ToString();
            gameObject.SetActive(true);
            var itemTextureName = type.ToString();
            // Picks a quantity-specific sprite. Example: INCENSE qty 5 gives "INCENSE_5" and qty 1
            // gives "INCENSE". For balls, heals and resurrections the suffix is added only above
            // 20, so qty 20 keeps the plain name and qty 50 gives "<TYPE>_50".
            if ((type == ItemType.INCENSE || type == ItemType.LURE || type == ItemType.EXPERIENCE_BOOSTER || type == ItemType.SHOVEL) && productLot.qty > 1) {
                itemTextureName += "_" + productLot.qty;
            } else if (type.IsBall() && productLot.qty > 20) {
                itemTextureName +="_" + productLot.qty;
            } else if(type.IsHeal() && productLot.qty > 20) {
                itemTextureName +="_" + productLot.qty;
            } else if(type.IsResurrection() && productLot.qty > 20) {
                itemTextureName +="_" + productLot.qty;
            }
            image.texture = Prefabs.sprites.GetItemByName(itemTextureName);
            UpdateName(LocalizationManager.Language);
        }
        
        public void UpdateDonateLot(int _qty, Texture2D img, String price, Action onClick) {
            shopItemType = ShopItemType.DONATE;
            qty = _qty;
            // An empty lot keeps _lot non-null so the first guard in OnClick passes. Donate clicks
            // then go to the callback in _onClick.
            _lot = new ProductLot();
            priceText.text = price;
            _dontateSlot = true;
            alignGroup.padding.left = 0;
            priceImg.SetActive(false);
            _onClick = onClick;
            gameObject.SetActive(true);
            image.texture = img;
            UpdateName(LocalizationManager.Language);
        }

        public void UpdateUpgradeLot(string lotName, ProductLot productLot, bool bagUpgrade) {
            shopItemType = ShopItemType.UPGRADE;
            _lot = productLot;
            _localizeKey = lotName;
            priceText.text = productLot.price.ToString();
            _bagUpgrade = bagUpgrade;
            gameObject.SetActive(true);
            var rect = (RectTransform) image.transform;
            // Upgrade lots use a fixed image size and position. The texture itself is assigned by
            // ShopController afterwards.
            rect.sizeDelta = new Vector2(240, 240);
            rect.anchoredPosition = new Vector2(170, -180);
            UpdateName(LocalizationManager.Language);
        }

        public void UpdateArtifactLot(ArtifactName artName, int price) {
            shopItemType = ShopItemType.ARTIFACT;
            _itemName = artName;
            priceText.text = price.ToString();
            // Builds a one-unit lot so the coin check in OnItemConfirm applies to artifacts too.
            _lot = new ProductLot {qty = 1, price = price};
            _artifactSlot = true;
            gameObject.SetActive(true);
            // The texture is loaded through a callback, so the image is set whenever the load
            // completes.
            Prefabs.textures.LoadArtifactByName(artName, img => { image.texture = img; });
            UpdateName(LocalizationManager.Language);
        }

        public void OnClick() {
            // An entry that was never configured ignores clicks.
            if (_lot == null && _saleSet == null) {
                return;
            }
            // UpdateArtifactState makes an owned artifact non-interactable. Clicking it shows an
            // "already bought" notice instead of opening the dialog.
            if (!button.interactable && _artifactSlot && _itemName.HasValue) {
                FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.shop.artifactBought"));
                return;
            }
            if (_dontateSlot) {
                _onClick();
            } else if(shopItemType == ShopItemType.SALE_SET) {
                GameContext.i.ShopPanel.itemDescription.Show(shopItemType, _saleSet, image.mainTexture, nameText.text, OnItemConfirm);
            }else {
                GameContext.i.ShopPanel.itemDescription.Show(_lot, shopItemType, _itemType, _itemName,_localizeKey, image.mainTexture, nameText.text, OnItemConfirm);
            }
        }

        private void OnItemConfirm() {
            if (_processing) { return; }
            // The checks run in order and the first match wins. A full bag blocks every purchase
            // except upgrades, artifacts and incubators, and a full artifact bag blocks artifacts.
            // Coins are compared with the price last. Example: 80 coins against a price of 100
            // opens the donate dialog with 100.
            if (shopItemType != ShopItemType.UPGRADE && !_artifactSlot && UserProfile.avaUpdate.isBagFull && !_itemType.IsIncubator()) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.bagIsFull"));
            } else if (_artifactSlot && UserProfile.avaUpdate.isArtifactsBagFull) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.artifactBagIsFull"));
            } else if (_lot != null && UserProfile.avaUpdate.coins < _lot.price) {
                GameContext.i.ShopPanel.ShowDonate(_lot.price);
            } else if (_saleSet != null && UserProfile.avaUpdate.coins < _saleSet.price) {
                GameContext.i.ShopPanel.ShowDonate(_saleSet.price);
            } else {
                _processing = true;
                if (shopItemType == ShopItemType.SALE_SET) {
                    Services.player.BuySaleSet(_saleSet).OnSuccess(HandleUpdate).OnFail(HandleError);
                } else if (shopItemType == ShopItemType.UPGRADE) {
                    if (_bagUpgrade) {
                        Services.player.UpgradeBag().OnSuccess(HandleUpdate).OnFail(HandleError);
                    } else {
                        Services.player.UpgradeCreatureStorage().OnSuccess(HandleUpdate).OnFail(HandleError);
                    }
                } else if (_itemName.HasValue) {
                    // Reached only when _itemName has a value, so the NONE fallback is never used
                    // here.
                    Services.player.BuyArtifact(_itemName ?? ArtifactName.NONE).OnSuccess(HandleUpdate).OnFail(HandleError);
                } else if (_lot != null) {
                    Services.player.Buy(_itemType, _lot.qty, _lot.price).OnSuccess(HandleUpdate).OnFail(HandleError);
                } else {
                    // No request was sent, so the flag is cleared at once.
                    _processing = false;
                }
            }
        }

        private void HandleError(FServiceError error) {
            _processing = false;
            FadeNotification.ShowError(error);
        }

        private void HandleUpdate(FAvaUpdate update) {
            _processing = false;
            GameContext.i.ShopPanel.itemDescription.Close();
            update.Handle();
            SoundManager.PlaySound(SoundResources.coins_ringing);
            FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.notification.done"));
            // For upgrades, qty counts the upgrades still on sale. Each success decrements it, so
            // a lot with qty 2 removes its entry after the second purchase.
            if (shopItemType == ShopItemType.UPGRADE) {
                _lot.qty--;
                if (_lot.qty == 0) {
                    Destroy(gameObject);
                }
            }
            Cache.Bag.Update();
        }

        /// <summary>
        /// The language argument is not read. The text is rebuilt from the stored fields through
        /// the localization helpers, which is why an entry can re-render on each CHANGE_LANGUAGE
        /// event.
        /// </summary>
        private void UpdateName(SystemLanguage language) {
            switch (shopItemType) {
                case ShopItemType.SALE_SET:
                    SetNameText(LocalizedTitles.SaleSet(_saleSet.type));
                    break;
                case ShopItemType.COMMON:
                    // Example: a lot of 10 gives "10 " followed by the item title, and SetNameText
                    // uppercases it.
                    SetNameText(_lot != null ? _lot.qty + " " + LocalizedTitles.Item(_itemType) : String.Empty);
                    break;
                case ShopItemType.DONATE:
                    SetNameText(LocalizedTitles.DonateCoins(qty));
                    break;
                case ShopItemType.UPGRADE:
                    SetNameText(LocalizationManager.GetLocalizedValue( _localizeKey));
                    break;
                case ShopItemType.ARTIFACT:
                    if (_itemName != null) {
                        SetNameText(LocalizedTitles.Artifact((ArtifactName) _itemName));
                        DescriptionText.text = LocalizedTitles.ArtifactDescription(_itemName.ToString());
                    }
                    break;
            }
        }

        private void SetNameText(String value) {
            nameText.text = value.ToUpper();
        }

        /// <summary>
        /// Non-artifact entries are always interactable. An artifact entry is interactable only
        /// when the user's list does not already contain it. The overlay is shown exactly when the
        /// button is disabled.
        /// </summary>
        public void UpdateArtifactState(List<ArtifactName> userArtiacts) {
            button.interactable = !_artifactSlot || (_itemName.HasValue && !userArtiacts.Contains((ArtifactName) _itemName));
            overlay.SetActive(!button.interactable);
        }
    }
}
