/*
 * Tab panel that lists the bag's rune counts and places or removes the player's altar. It
 * subscribes to avatar updates and building destruction in Awake and unsubscribes in OnDestroy.
 * Each time it is enabled, it refreshes the altar buttons from the cached avatar and asks the bag
 * cache for data, which UpdateRunes applies. ToogleAltar checks the level first, then either opens
 * recipe selection to place an altar or asks the magic service to remove it.
 */
using ElriVex.Command;
using ElriVex.Component;
using UnityEngine;
using System;
using System.Collections.Generic;
using Gen;
using ElriVex.UI;
using ElriVex.UI.Magic;
using UnityEngine.UI;
using ElriVex.Component.Widget;
using ElriVex.Component.Audio;
using System.Linq;
using ElriVex.Component.Localization;
using ElriVex.Data;
using ElriVex.Main;
using Util;

namespace ElriVex.Controller
{
    public class RuneListController : TabPanel
    {
        public GameObject runesList;
        public GameObject viewport;
        public AltarRuneRowView rowPrefab;

        public Button putAltarButton;
        public Button remooveAltarButton;

        protected override void Awake()
        {
            base.Awake();
            EventBus.AVATAR_UPDATE.Subscribe(OnUpdateAvatar);
            EventBus.BUILDING_DESTROY.Subscribe(OnBuildingDestroy);
        }

        protected void OnDestroy()
        {
            EventBus.AVATAR_UPDATE.Unsubscribe(OnUpdateAvatar);
            EventBus.BUILDING_DESTROY.Unsubscribe(OnBuildingDestroy);
        }

        protected void OnEnable()
        {
            OnUpdateAvatar(UserProfile.avaUpdate);
            Cache.Bag.Update(UpdateRunes);
        }

        private void OnUpdateAvatar(FAvaUpdate avaUpdate)
        {
            // Exactly one of the two buttons is visible, chosen by whether the avatar has altar
            // coordinates. Both are non-interactable below the configured altar level.
            putAltarButton.gameObject.SetActive(avaUpdate.altarCoords == null);
            remooveAltarButton.gameObject.SetActive(avaUpdate.altarCoords != null);
            putAltarButton.interactable = avaUpdate.level >= UserProfile.config.altarAvailableFromLevel;
            remooveAltarButton.interactable = avaUpdate.level >= UserProfile.config.altarAvailableFromLevel;
        }

        private void OnBuildingDestroy(BuildingData data)
        {
            if (data is AltarData)
            {
                // Clears the altar locally, then reruns OnEnable so the buttons and rune rows
                // refresh without waiting for an avatar update.
                UserProfile.avaUpdate.altarCoords = null;
                OnEnable();
            }
        }

        public void ToogleAltar()
        {
            // This check runs before either branch, so an under-level player gets only the error
            // showing the required level.
            if (UserProfile.avaUpdate.level < UserProfile.config.altarAvailableFromLevel)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue(
                    "key.altar.level.error", UserProfile.config.altarAvailableFromLevel));
                return;
            }

            if (UserProfile.avaUpdate.altarCoords == null)
            {
                // Only placing needs a GPS fix. Removal skips this check and sends the current
                // location as it stands.
                if (!WorldContext.i.IsGpsAvailable())
                {
                    FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.gps.signal.notFound"));
                    return;
                }

                SoundManager.PlaySound(SoundResources.state_change);
                // The chosen recipe is dispatched through ALTAR_RECIPE_SELECTED, so placement
                // happens in that event's subscribers, not here.
                WorldContext.i.SelectRecipe.Show(EventBus.ALTAR_RECIPE_SELECTED.Dispatch);
            }
            else
            {
                Service.Services.magic.RemoveAltar(GeoCoords.of(GameContext.i.locationManager.currentLocation))
                    .OnSuccess(update =>
                    {
                        // The button state is not changed directly here; it follows whatever
                        // avatar update the server response triggers.
                        update.OnServerUpdate();
                        SoundManager.PlaySound(SoundResources.state_change);
                    })
                    .OnFail(FadeNotification.ShowError);
            }
        }

        public void UpdateRunes(FBagUpdate bagUpdate)
        {
            // Existing rows are reused by matching their Type, and rows are only created, never
            // removed, so repeated updates don't duplicate them.
            List<AltarRuneRowView> existingRows = new List<AltarRuneRowView>(runesList.GetComponentsInChildren<AltarRuneRowView>());

            // Every rune type in ItemType gets one row. A type absent from the bag is shown with a
            // count of 0.
            foreach (ItemType itemType in Enum.GetValues(typeof(ItemType)).Cast<ItemType>())
            {
                if (!itemType.IsRune())
                    continue;
                AltarRuneRowView altarRuneRow = existingRows.Find(r => r.Type == itemType);
                if (altarRuneRow == null)
                {
                    altarRuneRow = Instantiate(rowPrefab);
                    altarRuneRow.gameObject.SetParent(runesList);
                }
                // If the bag holds several entries of one type, only the first one's count is
                // shown.
                FBagItem bagItem = bagUpdate.items.Find(item => item.type == itemType);
                if (bagItem != null)
                {
                    altarRuneRow.SetData(bagItem.type, bagItem.count);
                }
                else
                {
                    altarRuneRow.SetData(itemType, 0);
                }
            }
        }
    }
}
