/*
 * Builds and refreshes the shop dialog from a server shop config. Awake and OnShow call
 * UpdateShopConfig, which returns the cached config or fetches a new one and passes it to
 * PopulateProducts. PopulateProducts rebuilds every section of the products tab and the artifacts
 * tab from templates. Avatar updates from the EventBus refresh the coin balances and the owned
 * state of each artifact lot. The cache is dropped by InvalidateShopConfig, or by OnShow when the
 * clock hour has changed since the last show.
 */
using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Main;
using Service;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Util;

namespace ElriVex.Controller {
    public class ShopController : DialogBehaviour {

        public Text coinsText;
        public GameObject itemTemplate;
        public GameObject artifactTemplate;
        public Purchaser purchaser;
        public Component.TabNavigator tabNavigator;
        public ShopItemDescription itemDescription;
        public ShopDontateDescription donateDescription;

        /// <summary>
        /// Set only at the end of PopulateProducts and cleared by InvalidateShopConfig; while it is
        /// true, UpdateShopConfig makes no server request.
        /// </summary>
        private bool _hasValidShopConfig;
        private FShopConfig _shopConfig;
        /// <summary>
        /// Starts at -1 so that the first OnShow never counts as an hour change.
        /// </summary>
        private int _prevHour = -1;
        /// <summary>
        /// Maps a store product id to its localized price string. It is filled in the purchaser
        /// callback in PopulateProducts and read by ShopDonateItem.SetData.
        /// </summary>
        public static readonly Dictionary<string,string> ProductLotNames = new Dictionary<string, string>();
        /// <summary>
        /// Static, so one pending store purchase blocks donate clicks from every ShopController
        /// instance until BuyProduct's callback clears it.
        /// </summary>
        private static bool _buyOperationInProgress = false;
        
        public void InvalidateShopConfig() {
            _hasValidShopConfig = false;
        }
        
        /// <summary>
        /// Prefetches the config with a no-op callback so the tabs are already built before the
        /// first show.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            EventBus.AVATAR_UPDATE.Subscribe(OnUpdateAvatar);
            OnUpdateAvatar(UserProfile.avaUpdate);
            UpdateShopConfig(config => { });
        }

        /// <summary>
        /// Tab 1 is the artifacts page, the same index that PopulateProducts fills with artifact
        /// lots.
        /// </summary>
        private void OnUpdateAvatar(FAvaUpdate avatar) {
            coinsText.text = avatar.coins.ToString();
            itemDescription.balance.text = avatar.coins.ToString();
            donateDescription.balance.text = avatar.coins.ToString();
            var artifactsContainer = GetTabPageContentObject(1); 
            if (artifactsContainer != null) {
                var artifactsControllers = artifactsContainer.GetComponentsInChildren<ShopItemController>();
                foreach (var controller in artifactsControllers) {
                    controller.UpdateArtifactState(avatar.artifacts);
                }
            }
        }

        /// <summary>
        /// On a cache hit, onUpdate runs at once with the cached config. On a fetch failure, only
        /// the error notification is shown and onUpdate is never called.
        /// </summary>
        public void UpdateShopConfig(Action<FShopConfig> onUpdate) {
            if (_hasValidShopConfig) {
                onUpdate.Invoke(_shopConfig);
                return;
            }
            var onGetShopConfigSuccess = new Action<FShopConfig>((response) => {
                PopulateProducts(response);
                onUpdate.Invoke(_shopConfig);
            });
            Services.player.GetShopConfig().OnSuccess(onGetShopConfigSuccess).OnFail(FadeNotification.ShowError);
        }

        /// <summary>
        /// Tab 0 holds four child sections found by name: DonateItems, CommonItems,
        /// SaleSetItems/Container and UpgradeItems. Find returns null if a name is missing, so the
        /// following .gameObject access would throw.
        /// </summary>
        private void PopulateProducts(FShopConfig shopConfig) {
            _shopConfig = shopConfig;
            var tabPageProducts = GetTabPageContentObject(0); 
            
            var donateContainer = tabPageProducts.transform.Find("DonateItems").gameObject;
            var commonItemsContainer = tabPageProducts.transform.Find("CommonItems").gameObject;
            
            var saleSetsTransform = tabPageProducts.transform.Find("SaleSetItems");
            var saleSetsContainer = saleSetsTransform.Find("Container").gameObject;
            
            var upgradeContainer = tabPageProducts.transform.Find("UpgradeItems").gameObject;

            var containerArtifacts = GetTabPageContentObject(1);
            
            // The donate section is filled inside the callback that InitializePurchasing receives.
            // Every other section is filled directly by this method.
            purchaser.InitializePurchasing(shopConfig.coins, collection => {
                donateContainer.ClearChildren();
                foreach (var item in collection.all) {
                    var obj = Instantiate(itemTemplate);
                    obj.SetActive(true);
                    obj.SetParent(donateContainer);
                    var productId = item.definition.id;
                    ProductLotNames[productId] = item.metadata.localizedPriceString;
                    obj.GetComponent<ShopItemController>().UpdateDonateLot(shopConfig.coins[productId].qty, Prefabs.sprites.GetDonateByQuantity(shopConfig.coins[productId].qty), item.metadata.localizedPriceString, () => {
                        // A second tap during a pending purchase is ignored. The flag is cleared
                        // only when BuyProduct calls back.
                        if (_buyOperationInProgress) {
                            return;
                        }
                        _buyOperationInProgress = true;
                        purchaser.BuyProduct(productId, delegate {
                            _buyOperationInProgress = false;
                        });
                    });
                }
            }, update => { update.Handle();}, FadeNotification.ShowError);
            
            saleSetsContainer.ClearChildren();
            foreach (var set in shopConfig.saleSets) {
                var obj = Instantiate(itemTemplate);
                obj.SetActive(true);
                obj.SetParent(saleSetsContainer);
                obj.GetComponent<ShopItemController>().UpdateSaleSet(set);
            }
            // Hides the whole sale-set section, header included, when the config has no sale sets.
            saleSetsTransform.gameObject.SetActive(shopConfig.saleSets.Count > 0);
            commonItemsContainer.ClearChildren();
            foreach (var lotsGroup in shopConfig.products) {
                foreach (var lot in lotsGroup.productLots) {
                    var obj = Instantiate(itemTemplate);
                    obj.SetActive(true);
                    obj.SetParent(commonItemsContainer);
                    obj.GetComponent<ShopItemController>().UpdateCommonLot(lotsGroup.itemType, lot);
                }
            }

            containerArtifacts.ClearChildren();
            if (shopConfig.artifacts.Count > 0) {
                foreach (var artifact in shopConfig.artifacts) {
                    // Artifact objects are not activated here because UpdateArtifactLot activates
                    // them itself.
                    var obj = Instantiate(artifactTemplate);
                    obj.SetParent(containerArtifacts);
                    var item = obj.GetComponent<ShopItemController>();
                    item.UpdateArtifactLot(artifact.Key, artifact.Value);
                    item.UpdateArtifactState(UserProfile.avaUpdate.artifacts);
                }
            }
            
            upgradeContainer.ClearChildren();
            // A lot whose qty is 0 adds no entry. For example, bagUpgrade.qty 0 with
            // creatureStorageUpgrade.qty 2 produces only the storage upgrade.
            if (shopConfig.bagUpgrade.qty >= 0 || shopConfig.creatureStorageUpgrade.qty >= 0) {
                if(shopConfig.bagUpgrade.qty > 0) {
                    var obj = Instantiate(itemTemplate);
                    obj.SetActive(true);
                    obj.SetParent(upgradeContainer);
                    obj.GetComponent<ShopItemController>().UpdateUpgradeLot("key.shop.upgrade.bag", shopConfig.bagUpgrade, true);
                    // The texture is set after UpdateUpgradeLot because that method resizes the
                    // image but never assigns one.
                    obj.GetComponent<ShopItemController>().image.texture = Prefabs.sprites.GetItemByName("upgradeBag");
                }
                if(shopConfig.creatureStorageUpgrade.qty > 0) {
                    var obj = Instantiate(itemTemplate);
                    obj.SetActive(true);
                    obj.SetParent(upgradeContainer);
                    obj.GetComponent<ShopItemController>().UpdateUpgradeLot("key.shop.upgrade.storage", shopConfig.creatureStorageUpgrade, false);
                    obj.GetComponent<ShopItemController>().image.texture = Prefabs.sprites.GetItemByName("upgradeStorage");
                }
            }
            _hasValidShopConfig = true;
        }

        /// <summary>
        /// Passes the cached config and the missing price to the donate dialog. It is called from
        /// ShopItemController when coins are short.
        /// </summary>
        public void ShowDonate(int itemPrice) {
            donateDescription.Show(_shopConfig, itemPrice);
        }

        private GameObject GetTabPageContentObject(int i) {
            return tabNavigator.getTabContent(i);
        }

        protected override bool DeactivateWorld() {
            return true;
        }

        /// <summary>
        /// Example: last shown at hour 14 and opened again at hour 15, the cache is invalidated and
        /// the config is fetched again. Opened again at hour 14, the cached tabs are reused.
        /// </summary>
        public override void OnShow() {
            var currentHour = System.DateTime.Now.Hour;
            if (_prevHour >= 0 && _prevHour != currentHour) {
                InvalidateShopConfig();
            }
            _prevHour = currentHour;
            itemDescription.Close();
            donateDescription.Close();
            UpdateShopConfig(config => { });
            // Scrolls every tab back to the top, so each show starts at the beginning of each
            // list.
            for (var i = 0; i < tabNavigator.Tabs.Length; i++) {
                tabNavigator.getTabContent(i).ScrollToTop();
            }
        }
    }
}
