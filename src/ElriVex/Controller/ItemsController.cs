/*
 * Shows the player's bag as a grid of item slots, where clicking a slot either hands the item type
 * to a caller-supplied callback or uses the item directly. Each time the object is enabled,
 * Cache.Bag.Update is given ShowItems as its callback, and ShowItems rebuilds every slot, the
 * count label and the bag-full flag. The Show overloads set a filter, an empty-list text key and
 * callbacks before base.Show, while the parameterless Show clears them. Discards and single-use
 * items take the item out of the cache and redraw before the server request is sent, and put it
 * back if the request fails. Heal and resurrection potions open the creature heal screen, which
 * keeps its own count of potions left.
 */
using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller {
    public class ItemsController : DialogBehaviour {
        public GameObject totalLabel;
        public GameObject itemsList;
        public GameObject noItemsText;
        public GameObject itemPrefab;
        public GameObject removeDialog;
        public UseItemPanel useItemPanel;
        /// <summary>
        /// When null, every bag item gets a slot.
        /// </summary>
        Func<FBagItem, bool> _filter;
        /// <summary>
        /// When null, the empty-list text stays hidden even if no item passes the filter.
        /// </summary>
        string _noItemsTextKey;
        /// <summary>
        /// When set, clicking a slot calls this instead of using the item, and slots are not put
        /// into their disabled state.
        /// </summary>
        Action<ItemType> _onSelect;
        /// <summary>
        /// Called only after the server confirms that a discard removed items.
        /// </summary>
        Action<ItemType> _onRemove;
        /// <summary>
        /// Counts every bag item except incubators, whatever the filter, so the label and the
        /// bag-full flag reflect the whole bag.
        /// </summary>
        int _itemsCount;
        /// <summary>
        /// Counts only items that pass the filter, and is used only to decide whether the
        /// empty-list text appears.
        /// </summary>
        int _filteredItemsCount;
        int _allowedItemsSize;

        /// <summary>
        /// Resets the filter, callbacks and text key left over from an earlier filtered Show, so
        /// this overload always lists all items in use mode.
        /// </summary>
        public override void Show()
        {
            _filter = null;
            _onSelect = null;
            _onRemove = null;
            _noItemsTextKey = null;
            base.Show();
        }

        /// <summary>
        /// Runs on every enable and is also called after each potion use to re-read the bag and
        /// redraw it.
        /// </summary>
        protected void OnEnable()
        {
            Cache.Bag.Update(ShowItems);
        }

        /// <summary>
        /// Same as the four-argument overload, with no removal callback.
        /// </summary>
        public void Show(Func<FBagItem, bool> filter, string noItemsTextKey, Action<ItemType> onSelect)
        {
            Show(filter, noItemsTextKey, onSelect, null);
        }

        /// <summary>
        /// These values stay in effect for every later redraw until another Show call replaces
        /// them.
        /// </summary>
        public void Show(Func<FBagItem, bool> filter, string noItemsTextKey, Action<ItemType> onSelect, Action<ItemType> onRemove)
        {
            _filter = filter;
            _noItemsTextKey = noItemsTextKey;
            _onSelect = onSelect;
            _onRemove = onRemove;
            base.Show();
        }

        /// <summary>
        /// Rebuilds from scratch, so the counters must be reset here or totals would add up across
        /// redraws. A stackable item with count 3 gets one slot showing 3, while a non-stackable
        /// item with count 3 gets three slots each showing 1.
        /// </summary>
        void ShowItems(FBagUpdate bagUpdate)
        {
            itemsList.ClearChildren();
            _itemsCount = 0;
            _filteredItemsCount = 0;
            bagUpdate.items.ForEach(item => {
                if (_filter == null || _filter(item)) {
                    if (item.stack) {
                        AddItemSlot(item, item.count);
                    }
                    else {
                        for (var i = 0; i < item.count; i++) {
                            AddItemSlot(item, 1);
                        }
                    }
                    // Incubators count toward the filtered total but never the capacity total.
                    _filteredItemsCount += item.count;
                }
                // Counted outside the filter check, so a filtered view still shows whole-bag
                // usage.
                _itemsCount += item.type.IsIncubator() ? 0 : item.count;
            });
            _allowedItemsSize = bagUpdate.allowedItemsSize;
            UpdateTotalLabel();
        }

        void UpdateTotalLabel()
        {
            // For example, 50 counted items with 50 allowed marks the bag full and shows "50/50".
            UserProfile.avaUpdate.isBagFull = _itemsCount >= _allowedItemsSize;
            totalLabel.GetComponent<Text>().text = _itemsCount + "/" + _allowedItemsSize;
            // The empty-list text appears only when a key was supplied and nothing passed the
            // filter.
            if (_filteredItemsCount == 0 && _noItemsTextKey != null) {
                noItemsText.SetActive(true);
                noItemsText.GetComponent<LocalizedText>().key = _noItemsTextKey;
            }
            else {
                noItemsText.SetActive(false);
            }
        }

        void AddItemSlot(FBagItem item, int count)
        {
            var slot = Instantiate(itemPrefab);
            var bagItemSlot = slot.GetComponent<BagItemSlot>();
            bagItemSlot.SetData(item, count);
            slot.SetParent(itemsList);

            // Only in plain use mode do slots apply their per-type disabled state; in select mode
            // every slot stays clickable.
            if (_onSelect == null) {
                bagItemSlot.HandleDisableState(item.type);
            }

            // Both listeners capture the item and count this slot was built with, so each slot
            // acts on those values until ShowItems replaces it.
            bagItemSlot.deleteButton.onClick.AddListener(() => { DeleteItem(item.type, slot, bagItemSlot); });
            slot.GetComponent<Button>().onClick.AddListener(() => {
                if (_onSelect != null) {
                    _onSelect(item.type);
                }
                else {
                    UseItem(item.type, count);
                }
            });
            // Forces a layout pass after each slot is added to the list.
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// The confirmation dialog returns the amount to discard. The cache is reduced and the list
        /// redrawn before the server answers, and both failure paths restore that amount.
        /// </summary>
        void DeleteItem(ItemType type, GameObject slot, BagItemSlot bagItemSlot)
        {
            var removeController = removeDialog.GetComponent<RemoveItemsController>();
            removeController.Show(bagItemSlot.item, delCount => {
                // Taken before the removal so the same item can be added back if the server
                // refuses or fails.
                var bagItem = Cache.Bag.GetCachedItem(type);
                Cache.Bag.RemoveFromCache(type, delCount);
                ShowItems(Cache.Bag.GetCachedValue());

                Services.Item.DiscardItems(type, delCount)
                    .OnSuccess((removed) => {
                        removeController.SmoothHide();
                        // A success result of false means nothing was removed, so the cached count
                        // is restored instead of notifying the caller.
                        if (removed) {
                            if (_onRemove != null) {
                                _onRemove(type);
                            }
                        }
                        else {
                            Cache.Bag.AddToCache(bagItem, delCount);
                            ShowItems(Cache.Bag.GetCachedValue());
                        }
                    })
                    .OnFail(err => {
                        removeController.SmoothHide();
                        FadeNotification.ShowError(err);

                        Cache.Bag.AddToCache(bagItem, delCount);
                        ShowItems(Cache.Bag.GetCachedValue());
                    });
            });
        }

        /// <summary>
        /// Dispatches on item type. Incense, super vision, experience booster and shovel first ask
        /// for confirmation through useItemPanel. Potions open the heal screen, and any other type
        /// shows a cannot-use notice.
        /// </summary>
        void UseItem(ItemType type, int count)
        {
            if (type == ItemType.INCENSE) {
                useItemPanel.Show(type, () => {
                    // While incense is still active, a modal asks before another one is used.
                    if (UserProfile.avaUpdate.incenseLeftTime > 0) {
                        ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.incenseActive"), UseIncense);
                    }
                    else {
                        UseIncense();
                    }
                });
            }
            else if (type.IsHeal()) {
                // inProgress allows only one potion request at a time, and further taps are
                // ignored until it finishes. localCount starts at the slot's count and drops only
                // on successful uses, because the slot itself is not updated.
                var inProgress = 0;
                var localCount = count;

                CreaturesHealMain healScreen = GameContext.i.CreaturesHeal;
                // The creature list is emptied before the heal screen is shown.
                healScreen.GetCreatureList().UpdateCreaturesList(new FUserCreaturesList { userCreatures = new List<FUserCreature>() });
                // Only damaged creatures are offered.
                healScreen.Show(creature => creature.IsDamaged(), (creatureTile) => {
                    if (localCount == 0) {
                        FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.noHealPotion"));
                        return;
                    }
                    if (inProgress > 0) {
                        return;
                    }
                    inProgress += 1;
                    Services.userCreature.UsePotion(type, creatureTile.UserCreature.id)
                        .OnSuccess(result => {
                        inProgress -= 1;
                        // A positive result is taken as the creature's new HP and written to the
                        // creature cache. A result at or above totalHp plays the full-heal
                        // animation.
                        if (result > 0) {
                            localCount -= 1;
                            SoundManager.PlaySound(SoundResources.monster_healed);
                            creatureTile.PlayHealAnim(type, result >= creatureTile.UserCreature.totalHp, result, () => { });
                            healScreen.GetCreatureList().SetupHealTitle(type, localCount);

                            Cache.UserCreatures.SetHp(creatureTile.UserCreature.id, result);
                        }
                        else {
                            FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.cantHealHealthyCreature"));
                        }
                        OnEnable(); // update bag
                    })
                        .OnFail(error => {
                        inProgress -= 1;
                        FadeNotification.ShowError(error);
                    });
                }, CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_USE_ITEM);
                // The title starts from the slot's count and is lowered after each successful use.
                healScreen.GetCreatureList().SetupHealTitle(type, count);
            }
            else if (type.IsResurrection()) {
                // Same flow as healing, but it offers only dead creatures and always plays the
                // full animation.
                var inProgress = 0;

                CreaturesHealMain healScreen = GameContext.i.CreaturesHeal;
                var localCount = count;
                healScreen.GetCreatureList().UpdateCreaturesList(new FUserCreaturesList { userCreatures = new List<FUserCreature>() });
                healScreen.Show(creature => creature.IsDead(), (creatureTile) => {
                    if (localCount == 0) {
                        FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.noResurrectionPotion"));
                        return;
                    }
                    if (inProgress > 0) {
                        return;
                    }
                    inProgress += 1;
                    Services.userCreature.UsePotion(type, creatureTile.UserCreature.id)
                        .OnSuccess(result => {
                        inProgress -= 1;
                        if (result > 0) {
                            localCount -= 1;
                            SoundManager.PlaySound(SoundResources.monster_ressurected);
                            creatureTile.PlayHealAnim(type, true, result, () => { });
                            healScreen.GetCreatureList().SetupHealTitle(type, localCount);
                            Cache.UserCreatures.SetHp(creatureTile.UserCreature.id, result);
                        }
                        else {
                            FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.cantRessurectAliveCreature"));
                        }
                        OnEnable(); // update bag
                    })
                        .OnFail(error => {
                        inProgress -= 1;
                        FadeNotification.ShowError(error);
                    });
                }, CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_USE_ITEM);
                healScreen.GetCreatureList().SetupHealTitle(type, count);
            }
            else if (type == ItemType.SUPER_VISION) {
                useItemPanel.Show(type, () => {
                    if (UserProfile.avaUpdate.superVisionLeftTime > 0) {
                        ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.superVisionActive"), UseSuperVision);
                    }
                    else {
                        UseSuperVision();
                    }
                });
            }
            else if (type == ItemType.EXPERIENCE_BOOSTER) {
                useItemPanel.Show(type, () => {
                    // Unlike incense and super vision, which compare remaining time, this checks
                    // for an active buff of the booster type.
                    if (UserProfile.avaUpdate.hasActiveBuff(BuffType.EXPERIENCE_BOOSTER)) {
                        ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.experienceBoosterActive"), UseExperienceBooster);
                    }
                    else {
                        UseExperienceBooster();
                    }
                });
            }
            else if (type == ItemType.SHOVEL) {
                // The shovel has no active-effect check and goes straight to UseShovel once
                // confirmed.
                useItemPanel.Show(type, UseShovel);
            }
            else {
                FadeNotification.Show(LocalizationManager.GetLocalizedValue("dialog.items.cannotUse"));
            }
        }

        public void Close()
        {
            Hide();
        }

        public void CloseWithFadeEffect()
        {
            HideWithFlashEffect();
        }

        /// <summary>
        /// Super vision needs a GPS fix and sends the current location. It does not touch the
        /// cached bag, and the panel closes whether or not a request was sent.
        /// </summary>
        void UseSuperVision()
        {
            if (WorldContext.i.IsGpsAvailable()) {
                Services.Item.UseSuperVision(GeoCoords.of(GameContext.i.locationManager.currentLocation))
                    .OnSuccess(u => u.Handle())
                    .OnFail(FadeNotification.ShowError);
            }
            else {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.gps.signal.notFound"));
            }

            CloseWithFadeEffect();
        }

        void UseIncense()
        {
            // One incense is taken from the cache before the request is sent, and put back if the
            // request fails.
            var incense = Cache.Bag.GetCachedItem(ItemType.INCENSE);
            Cache.Bag.RemoveFromCache(ItemType.INCENSE, 1);
            ShowItems(Cache.Bag.GetCachedValue());

            Services.Item.UseIncense()
                .OnSuccess(u => u.Handle())
                .OnFail(err => {
                    if (incense != null) {
                        Cache.Bag.AddToCache(incense, 1);
                    }
                    FadeNotification.ShowError(err);
                });

            CloseWithFadeEffect();
        }

        void UseExperienceBooster()
        {
            // Same optimistic removal and restore-on-failure as incense, one booster at a time.
            var booster = Cache.Bag.GetCachedItem(ItemType.EXPERIENCE_BOOSTER);
            Cache.Bag.RemoveFromCache(ItemType.EXPERIENCE_BOOSTER, 1);
            ShowItems(Cache.Bag.GetCachedValue());

            Services.Item.UseExperienceBooster()
                .OnSuccess(u => u.Handle())
                .OnFail(err => {
                    if (booster != null) {
                        Cache.Bag.AddToCache(booster, 1);
                    }
                    FadeNotification.ShowError(err);
                });

            CloseWithFadeEffect();
        }

        void UseShovel()
        {
            // The shovel leaves the cached bag only when a request is sent, and comes back if it
            // fails.
            if (WorldContext.i.IsGpsAvailable()) {
                var shovel = Cache.Bag.GetCachedItem(ItemType.SHOVEL);
                Cache.Bag.RemoveFromCache(ItemType.SHOVEL, 1);
                ShowItems(Cache.Bag.GetCachedValue());

                Services.Item.UseShovel(FClientRequest.CurrentLocation())
                    .OnSuccess(u => {
                        u.OnServerUpdate();
                        // An update with no FQuestCompleted means no treasure was found here. The
                        // shovel is not restored in that case, only on a failed request.
                        if (u.FindFirst(typeof(FQuestCompleted)) == null) {
                            FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.noTreasureHere"));
                        }
                    })
                    .OnFail(err => {
                        if (shovel != null) {
                            Cache.Bag.AddToCache(shovel, 1);
                        }
                        FadeNotification.ShowError(err);
                    });
            }
            else {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.gps.signal.notFound"));
            }

            // Closes in both branches, including when no GPS fix stopped the request.
            CloseWithFadeEffect();
        }

        protected override bool DeactivateWorld()
        {
            return true;
        }
    }
}
