/*
 * Shows a dialog for healing a creature with potions from the bag. The static ShowUsePotionDialog
 * refreshes the bag cache, then ShowPotions creates the panel under a container unless one named
 * "usePotionPanel" is already there. Clicking a potion checks that the creature is damaged and
 * removes one potion from the cache before the request. On success it refreshes the bag and
 * redraws the panel with the new HP; on failure it puts the potion back. Closing runs onPanelClose
 * and destroys the panel a second later.
 */
using Gen;
using System;
using System.Collections.Generic;
using ElriVex.Command;
using ElriVex.Controller;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.Screens;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.Component.Widget
{
    public class UsePotionPanel : DialogBehaviour
    {
        public GameObject PotionSlotTemplate;
        public Text CreatureHp;
        public GameObject CreatureModelPos;
        public RectTransform PotionsList;

        public Image hpFiller;
        public GameObject bgFire;
        public GameObject bgWater;
        public GameObject bgWind;
        public GameObject bgEarth;
        public GameObject bgDungeon;

        private Action<ItemType> _onPotionUse;
        private Action _onPanelClose;

        public void Close()
        {
            HideWithFlashEffect();
        }

        public override void OnHide()
        {
            // Called without a null check; the callback comes unchanged from the caller of
            // ShowUsePotionDialog.
            _onPanelClose();
            Destroy(gameObject, 1f);
        }

        public void Show(FUserCreature userCreature, List<FBagItem> bagItems, Action<ItemType> onPotionUse, Action onPanelClose)
        {
            // The slot listeners read _onPotionUse only when clicked, so assigning it after
            // UpdateData still works.
            UpdateData(userCreature, bagItems);
            this._onPotionUse = onPotionUse;
            this._onPanelClose = onPanelClose;
            ShowWithFadeEffect();
        }

        public void UpdateData(FUserCreature userCreature, List<FBagItem> bagItems)
        {
            // Only bag items whose type counts as a heal get a slot.
            List<FBagItem> healPotions = bagItems.FindAll(item => item.type.IsHeal() );

            CreatureHp.text = Utils.FormatHPValue(userCreature.hp, userCreature.totalHp) + " / " +
                              Utils.FormatHPValue(userCreature.totalHp) + " " +
                              LocalizationManager.GetLocalizedValue("key.creature.details.hp");

            // The fill is the current-to-total HP ratio, in the 0 to 1 range that Image.fillAmount
            // expects.
            hpFiller.fillAmount = userCreature.hp / userCreature.totalHp;
            CreatureDetailsScreen.SetCreatureModel(userCreature.name, CreatureModelPos, null, "UsePotionLayer");

            // Slots are rebuilt on every call, so redrawing after a potion use replaces the old
            // counts.
            PotionsList.gameObject.ClearChildren();
            foreach (FBagItem potion in healPotions)
            {
                GameObject newPotionSlot = Instantiate(PotionSlotTemplate);
                newPotionSlot.SetParent(PotionsList.gameObject);
                newPotionSlot.SetActive(true);

                newPotionSlot.transform.Find("ItemPic").GetComponent<RawImage>().texture =
                    Prefabs.sprites.GetItemByName(potion.type);

                newPotionSlot.transform.Find("count").GetComponent<Text>().text = "×" + potion.count;

                // Each listener captures its own loop item, so a click uses that slot's potion
                // type.
                newPotionSlot.GetComponent<Button>().onClick.AddListener(() =>
                {
                    _onPotionUse(potion.type);
                });
            }

            // With more than three potions, anchors and pivot move to the left edge so the row
            // grows rightward; with three or fewer, for example 2, they stay at (0.5, 0.5) and the
            // row is centered.
            PotionsList.anchorMax = new Vector2(healPotions.Count > 3 ? 0 : 0.5f, 0.5f);
            PotionsList.anchorMin = new Vector2(healPotions.Count > 3 ? 0 : 0.5f, 0.5f);
            PotionsList.pivot = new Vector2(healPotions.Count > 3 ? 0 : 0.5f, 0.5f);

            // One background matches each of the five element types; any other type leaves all
            // five hidden.
            bgFire.SetActive(userCreature.elementType == ElementType.FIRE);
            bgWater.SetActive(userCreature.elementType == ElementType.WATER);
            bgWind.SetActive(userCreature.elementType == ElementType.WIND);
            bgEarth.SetActive(userCreature.elementType == ElementType.EARTH);
            bgDungeon.SetActive(userCreature.elementType == ElementType.DUNGEON);
        }

        public static void ShowUsePotionDialog(FUserCreature creature, GameObject panelContainer, Action onPanelClose)
        {
            ShowUsePotionDialog(creature, panelContainer, onPanelClose, null);
        }

        public static void ShowUsePotionDialog(FUserCreature creature, GameObject panelContainer, Action onPanelClose, Action<UsePotionPanel> onShown)
        {
            Cache.Bag.Update(bagUpdate =>
            {
                var panel = ShowPotions(bagUpdate, creature, panelContainer, onPanelClose);
                if (panel != null && onShown != null)
                {
                    onShown(panel);
                }
            });
        }
        
        private static UsePotionPanel ShowPotions(FBagUpdate bagUpdate, FUserCreature creature, GameObject panelContainer, Action onPanelClose)
        {
            // Allows only one panel per container. Returning null also skips the onShown callback.
            if (panelContainer.transform.Find("usePotionPanel") != null)
            {
                return null;
            }
        
            var dialog = Instantiate(Prefabs.ui.usePotionPanel);
            dialog.name = "usePotionPanel";
            dialog.SetParent(panelContainer);
            UsePotionPanel usePotionPanel = dialog.GetComponent<UsePotionPanel>();
            usePotionPanel.gameObject.SetActive(false);

            usePotionPanel.Show(creature, bagUpdate.items, (item) =>
            {
                // A healthy creature is rejected locally, and no request or cache change happens.
                if (!creature.IsDamaged())
                {
                    FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.error.cantHealHealthyCreature"));
                }
                else
                {
                    usePotionPanel.SetProcessing(true);
                    // One potion is removed from the local bag before the request, so the count
                    // drops right away; a failed request puts it back.
                    var bagItem = Cache.Bag.GetCachedItem(item);
                    Cache.Bag.RemoveFromCache(item, 1);
                    Service.Services.userCreature.UsePotion(item, creature.id)
                        .OnSuccess(newHp =>
                        {
                            usePotionPanel.SetProcessing(false);
                            // An HP of zero or less leaves the panel as it is, though the buttons
                            // are enabled again above. A positive value is written into the shared
                            // creature object before the panel is redrawn.
                            if (newHp > 0)
                            {
                                Cache.Bag.Update(updatedBag =>
                                {
                                    creature.hp = newHp;
                                    dialog.GetComponent<UsePotionPanel>().UpdateData(creature, updatedBag.items);
                                });
                            }
                        })
                        .OnFail(error =>
                            {
                                // If the bag had no cached item for this type, nothing is
                                // restored.
                                if (bagItem != null)
                                {
                                    Cache.Bag.AddToCache(bagItem, 1);
                                }
                                FadeNotification.ShowError(error);
                                usePotionPanel.SetProcessing(false);
                            });
                }
            }, onPanelClose);

            return usePotionPanel;
        }

        /// <summary>
        /// Disables every potion button during a request, so no second potion can be used until the
        /// response arrives.
        /// </summary>
        private void SetProcessing(bool value)
        {
            foreach (var button in PotionsList.gameObject.GetComponentsInChildren<Button>())
            {
                button.interactable = !value;
            }
        }
    }
}
