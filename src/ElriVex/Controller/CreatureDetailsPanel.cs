/*
 * Shows one user creature's stats in a dialog and handles the actions on it: power up, evolve,
 * transfer to candies, favorite group, heal, rename and the creadex view. ShowDetails opens the
 * dialog and stores the close callback. UpdateStatsImpl is the single refresh path: it rewrites
 * every label, button state, background and model from the creature and from
 * UserProfile.avaUpdate, and it runs again after each successful server reply. _creature holds the
 * creature last shown, and every handler acts on it. _requestPending is set while a power-up or
 * evolve request is in flight and makes OnCloseClick do nothing until the reply arrives.
 */
#region

using System;
using System.Collections.Generic;
using ElriVex.Command;
using Gen;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Main;
using ElriVex.Screens;
using ElriVex.UI;
using Service;
using UnityEngine;
using UnityEngine.UI;
using Util;

#endregion

namespace ElriVex.Controller {
    public class CreatureDetailsPanel : DialogBehaviour {
        public static readonly Color COLOR_CP_BASE_BLACK = GameObjectEx.IntToColor(0);
        public static readonly Color COLOR_CP_BASE_WHITE = GameObjectEx.IntToColor(0xFFFFFF);
        /// <summary>
        /// The CP label uses this colour when cp differs from baseCp, and white when they are
        /// equal.
        /// </summary>
        public static readonly Color COLOR_CP_INCREASED = GameObjectEx.IntToColor(0x71B612);
        /// <summary>
        /// Price labels use the first colour when the player's balance covers the cost and the
        /// second when it falls short.
        /// </summary>
        private static readonly Color AvailablePriceColor = GameObjectEx.UintToColor(0x404040FF);
        private static readonly Color DisabledPriceColor = GameObjectEx.UintToColor(0xE2263FFF);
        /// <summary>
        /// CalcLevelFiller starts at MinLevelFiller and adds 0.665 times the level ratio. 0.665 is
        /// MaxLevelFiller minus MinLevelFiller, so a creature at the user's level cap fills exactly
        /// to 0.8325.
        /// </summary>
        private const float MinLevelFiller = 0.1675f;
        private const float MaxLevelFiller = 0.8325f;

        public Text cpValue;

        public Image cpFiller;
        public Text attackValue;
        public Text healthValue;
        public Text creatureName;
        public Text candyType;
        public Text hpValue;
        public Image hpFiller;
        public Button healButton;

        public Text mainSkillName;
        public Text mainSkillDps;
        public Text mainSkillEps;

        public Text chargedSkillName;
        public Text chargedSkillDps;
        public GameObject twoCharges;
        public GameObject threeCharges;

        public Text totalDustValue;
        public Text totalCandiesValue;

        public Text powerUpDustPrice;
        public Text powerUpCandiesPrice;
        public Text evolveCandiesPrice;

        public InteractiveButton powerUpButton;
        public InteractiveButton evolveButton;

        public GameObject evolveRow;

        public CreatureTransformEditor creatureContainer;

        public GameObject backgroundWind;
        public GameObject backgroundWater;
        public GameObject backgroundEarth;
        public GameObject backgroundFire;
        public GameObject backgroundDungeon;

        public Image elementWind;
        public Image elementWater;
        public Image elementEarth;
        public Image elementFire;
        public Image elementDungeon;

        public RawImage candyTotal;
        public RawImage candyPowerUp;
        public RawImage candyEvolve;

        /// <summary>
        /// Awake fills both maps. UpdateStatsImpl activates only the entry whose key matches
        /// creature.elementType, so an element type outside the five keys hides every background
        /// and icon.
        /// </summary>
        private readonly Dictionary<ElementType, GameObject> _backgrounds = new Dictionary<ElementType, GameObject>();
        private readonly Dictionary<ElementType, Image> _elements = new Dictionary<ElementType, Image>();

        public FavoriteGroupSelector favoriteSelector;

        public AdditionalOptionsPanel optionsPanel;

        public EnhanceCreatureController enhanceController;

        public CreatureDetailsScreen detailsScreen;

        public RectTransform contentTransform;

        public GameObject attackLuxury;
        public GameObject staminaLuxury;

        /// <summary>
        /// Set by UpdateStatsImpl. OnTransfer sets it to null before closing, so the close callback
        /// then receives null.
        /// </summary>
        private FUserCreature _creature;

        //Моделька монстра в новом домике, позиционируемом через сцену
        private CreatureWrapper _creatureModel;

        /// <summary>
        /// OnCloseClick invokes this after Hide, passing the current _creature.
        /// </summary>
        private Action<FUserCreature> _onClose;

        /// <summary>
        /// Passed as the second argument of ConvertCreaturesToCandies in OnTransfer.
        /// </summary>
        private bool _sendUpdateOnTransfer;

        /// <summary>
        /// True from the confirmation of a power-up or evolve until its reply arrives. It is also
        /// cleared at the end of every UpdateStatsImpl run.
        /// </summary>
        private bool _requestPending;

        [HideInInspector]
        public SightPlaceholder sightPlaceholder;

        /// <summary>
        /// Builds the element lookups from the inspector fields. This must run before the first
        /// UpdateStatsImpl, or the closing loops find empty maps and leave the backgrounds
        /// untouched.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            _backgrounds[ElementType.DUNGEON] = backgroundDungeon;
            _backgrounds[ElementType.WATER] = backgroundWater;
            _backgrounds[ElementType.WIND] = backgroundWind;
            _backgrounds[ElementType.EARTH] = backgroundEarth;
            _backgrounds[ElementType.FIRE] = backgroundFire;

            _elements[ElementType.DUNGEON] = elementDungeon;
            _elements[ElementType.WATER] = elementWater;
            _elements[ElementType.WIND] = elementWind;
            _elements[ElementType.EARTH] = elementEarth;
            _elements[ElementType.FIRE] = elementFire;
        }

        /// <summary>
        /// Resets the scrolled content to its top each time the panel is enabled.
        /// </summary>
        protected void OnEnable() {
            contentTransform.anchoredPosition = Vector2.zero;
        }

        /// <summary>
        /// The close handler and transfer flag are stored even when UpdateStatsImpl returns early
        /// on a null creature.
        /// </summary>
        public void ShowDetails(FUserCreature creature, Action<FUserCreature> closeHandler, bool sendUpdateOnTransfer) {
            Show();
            UpdateStatsImpl(creature);
            _onClose = closeHandler;
            _sendUpdateOnTransfer = sendUpdateOnTransfer;
        }

        public void UpdateStats(FUserCreature creature) {
            UpdateStatsImpl(creature);
        }

        private void UpdateStatsImpl(FUserCreature creature) {
            // Both early returns leave the previous _creature and all labels as they were.
            if (creature == null) {
                Debug.LogWarning("CreatureDetailsPanel.UpdateStatsImpl: Creature is null");
                return;
            }

            if (cpValue == null) {
                Debug.LogWarning("CreatureDetailsPanel.UpdateStatsImpl: cpValue is null");
                return;
            }

            _creature = creature;

            cpValue.text = creature.cp.ToString();
            // For example, cp 350 with baseCp 350 shows white; cp 420 with baseCp 350 shows green.
            cpValue.color = creature.cp == creature.baseCp ? COLOR_CP_BASE_WHITE : COLOR_CP_INCREASED;
            cpFiller.fillAmount = CalcLevelFiller(creature);
            // Attack and stamina display at most 5, and values above 5 turn on the matching luxury
            // marker. For example, attackValue 7 shows "5" with attackLuxury active.
            attackValue.text = Math.Min(5, creature.attackValue).ToString();
            healthValue.text = Math.Min(5, creature.staminaValue).ToString();
            attackLuxury.SetActive(creature.attackValue > 5);
            staminaLuxury.SetActive(creature.staminaValue > 5);
            creatureName.text = creature.GetDisplayName();
            candyType.text = LocalizedTitles.Candie(creature.candyType);
            hpValue.text = LocalizationManager.GetLocalizedValue("key.creature.details.hp") + " " +
                                 Utils.FormatHPValue(creature.hp, creature.totalHp) + " / " +
                                 Utils.FormatHPValue(creature.totalHp);
            hpFiller.fillAmount = creature.hp / creature.totalHp;
            healButton.gameObject.SetActive(creature.IsDamaged());
            candyTotal.texture = Prefabs.sprites.GetCandyByName(creature.candyType);
            candyPowerUp.texture = Prefabs.sprites.GetCandyByName(creature.candyType);
            candyEvolve.texture = Prefabs.sprites.GetCandyByName(creature.candyType);
            mainSkillName.text = LocalizationManager.GetLocalizedValue("skill.main." + creature.mainSkill);
            // DPS is rounded and shown as at least 1, so 0.3 shows "1" and 12.6 shows "13". EPS is
            // shown with one decimal and is also at least 1, so 0.4 shows "1.0".
            mainSkillDps.text = Mathf.Max(1, Mathf.Round(creature.mainSkillDps)).ToString("0");
            mainSkillEps.text = Mathf.Max(1, creature.mainSkillEps).ToString("0.0");
            chargedSkillName.text = LocalizationManager.GetLocalizedValue("skill.charge." + creature.chargedSkill);
            chargedSkillDps.text = Mathf.Max(1, Mathf.Round(creature.chargedSkillDps)).ToString("0");

            // Only two- and three-segment indicators exist, so any other segment count hides both.
            threeCharges.gameObject.SetActive(creature.chargedSegments == 3);
            twoCharges.gameObject.SetActive(creature.chargedSegments == 2);

            // The button is enabled only when all five conditions hold. The two price labels are
            // coloured separately so the player can see which resource is short. OnCreaturePowerUp
            // checks these again, plus the global and user level caps.
            powerUpButton.interactable = creature.improvable 
                && !creature.isArenaDefender
                && !creature.IsDead() 
                && creature.GetCandyCount(UserProfile.avaUpdate) >= creature.improveCandiesCost 
                && (UserProfile.avaUpdate.dust >= creature.improveDustCost);

            powerUpDustPrice.text = creature.improveDustCost.ToString();
            powerUpDustPrice.color = UserProfile.avaUpdate.dust >= creature.improveDustCost
                ? AvailablePriceColor
                : DisabledPriceColor;
            powerUpCandiesPrice.text = creature.improveCandiesCost.ToString();
            powerUpCandiesPrice.color = creature.GetCandyCount(UserProfile.avaUpdate) >= creature.improveCandiesCost
                ? AvailablePriceColor
                : DisabledPriceColor;

            // The model is rebuilt only when none exists or the species changed. Refreshing the
            // same species keeps the loaded model and its placement. Before loading, the container
            // is reset to a default depth of 1.85 and unit scale.
            if (_creatureModel == null || _creatureModel.type != creature.name) {
                creatureContainer.gameObject.ClearChildren();
                creatureContainer.transform.localPosition = new Vector3(0f, 0f, 1.85f);
                creatureContainer.transform.localScale = Vector3.one;

                _creatureModel = Prefabs.creatures.InstantiateCreature(creature.name, creatureContainer.gameObject,
                    (model, loaded) => {
                        // When loading succeeds, the callback takes the model's SightPlaceholder
                        // and applies the per-species position and scale, keyed by the creature
                        // name as a string. A missing entry falls back to the origin with unit
                        // scale and logs a warning. If loading fails, the container keeps the
                        // defaults set above.
                        if (loaded) {
                            sightPlaceholder = model.GetComponentInChildren<SightPlaceholder>();

                            if (GameContext.i.creaturePositionSettings.ContainsKey(creature.name.ToString())) {
                                creatureContainer.transform.localPosition = GameContext.i.creaturePositionSettings[creature.name.ToString()].pos;
                                creatureContainer.transform.localScale =
                                    Vector3.one * GameContext.i.creaturePositionSettings[creature.name.ToString()].scale;
                            } else {
                                creatureContainer.transform.localPosition = Vector3.zero;
                                creatureContainer.transform.localScale = Vector3.one;

                                Debug.LogWarning("No position for creature details " + creature.name);
                            }
                        }
                    });

                // Applied to the wrapper returned by InstantiateCreature as soon as the call
                // returns, not inside the load callback.
                _creatureModel.SetLayersRecursively("CreatureDetails");
            }

            totalDustValue.text = UserProfile.avaUpdate.dust.ToString();
            totalCandiesValue.text = creature.GetCandyCount(UserProfile.avaUpdate).ToString();

            // The selector is re-initialised on every refresh with the current group. A new choice
            // goes to OnFavoriteClick.
            favoriteSelector.Init(creature.group, _creature.isAttacker, OnFavoriteClick);

            // The evolve row shows only when an evolution exists. Its price is the candy count
            // paired with the first evolution that GetNextEvolution returns. Unlike power-up, the
            // evolve button does not check improvable or dust.
            if (creature.possibleEvolutions.Count > 0) {
                evolveRow.SetActive(true);

                KeyValuePair<CreatureType, int> nextEvolution = GetNextEvolution();

                evolveCandiesPrice.text = nextEvolution.Value.ToString();
                evolveCandiesPrice.color = creature.GetCandyCount(UserProfile.avaUpdate) >= nextEvolution.Value
                    ? AvailablePriceColor
                    : DisabledPriceColor;

                evolveButton.interactable = !creature.isArenaDefender &&
                                            creature.GetCandyCount(UserProfile.avaUpdate) >= nextEvolution.Value &&
                                            !creature.IsDead();
            } else {
                evolveRow.SetActive(false);
            }

            foreach (var entry in _backgrounds) {
                entry.Value.SetActive(entry.Key == creature.elementType);
            }

            foreach (var item in _elements) {
                item.Value.gameObject.SetActive(item.Key == creature.elementType);
            }

            // Any refresh clears the pending flag, including refreshes that happen outside a
            // request.
            _requestPending = false;
        }

        /// <summary>
        /// Example: user level 20 with monsterLevelPerUserLevel 2 gives a cap of 40. A creature at
        /// level 10 then fills 0.1675 + 0.665 × 10 / 40 = 0.33375.
        /// </summary>
        private static float CalcLevelFiller(FUserCreature creature) {
            return MinLevelFiller + (0.665f * creature.level / GetMaxMonsterLevel());
        }

        /// <summary>
        /// The cast drops any fraction of the product. The result is also the user-dependent cap
        /// that OnCreaturePowerUp enforces.
        /// </summary>
        private static int GetMaxMonsterLevel() {
            return (int) (UserProfile.avaUpdate.level * UserProfile.config.monsterLevelPerUserLevel);
        }


        public void OnNameChangeStart() {
            GameContext.i.CreatureAliasPanel.Show(_creature);
        }

        /// <summary>
        /// The potion dialog is attached to this panel's parent and refreshes this panel after use.
        /// Its setup callback copies the current model rotation onto the dialog's model position,
        /// so both show the same angle.
        /// </summary>
        public void OnHealStart() {
            UsePotionPanel.ShowUsePotionDialog(_creature, transform.parent.gameObject,
                () => { UpdateStats(_creature); },
                panel => {
                    panel.CreatureModelPos.transform.rotation = creatureContainer.transform.rotation;
                });
        }

        public void OnCreatureClick() {
            // Uses the wrapper created by UpdateStatsImpl, so a creature must have been shown
            // first.
            _creatureModel.TriggerAnimation("Exp");
        }

        public void OnMenuClick() {
            optionsPanel.Show();
        }

        public void OnCreadex() {
            Cache.Creadex.Update(UpdateCreadex);
        }

        /// <summary>
        /// Finds the shown creature's index in the creadex list. If there is no match, entry stays
        /// null and index stays 0, so Prepare receives a null entry at position 1. index + 1 makes
        /// the position 1-based. Leaving the creadex screen reopens a details screen for _creature
        /// through OnServerUpdate, whose close returns to the world screen and the storage.
        /// </summary>
        private void UpdateCreadex(FCreadex update) {
            int index = 0;
            FCreadexEntry entry = null;
            for (int i = 0; i < update.entries.Count; i++) {
                if (update.entries[i].name == _creature.name) {
                    index = i;
                    entry = update.entries[i];
                    break;
                }
            }

            GameContext.i.ShowScreen(Prefabs.screen.creadexItem,
                screen => {
                    screen.GetComponent<CreadexDetailsController>().Prepare(entry, index + 1, update, () => {
                        GameContext.i.FlashingPanelChange(() => {
                            GameContext.i.ShowScreen<CreatureDetailsScreen>(Prefabs.screen.creatureDetails)
                                .OnServerUpdate(_creature,
                                    updatedCreature => {
                                        GameContext.i.ShowWorldScreen(true);
                                        GameContext.i.Storage.ShowSilent();
                                    }, true);
                        });
                    });
                },
                screen => {
                });
        }

        public void OnTransfer() {
            // If the creature cannot become candies, the options panel is hidden and an error
            // shown. Otherwise the player confirms, and a one-item id list is sent. On success the
            // update is applied, _creature is cleared and the panel closes with null.
            if (!_creature.CanBeConvertedToCandies()) {
                optionsPanel.Hide();
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.cantTransferCreature"));
            } else {
                ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.doYouWantToTransferSingle"), () => {
                    Service.Services.userCreature.ConvertCreaturesToCandies(new List<string> {_creature.id}, _sendUpdateOnTransfer).OnSuccess(
                        update => {
                            update.OnServerUpdate();
                            _creature = null;
                            OnCloseClick();
                        }).OnFail(FadeNotification.ShowError);                    
                });
            }
        }

        private void OnFavoriteClick(int newGroup) {
            // The group is changed locally only after the server accepts it, and then the panel is
            // redrawn.
            Service.Services.userCreature.AddCreatureToGroup(_creature.id, newGroup).OnSuccess(Void => {
                _creature.group = newGroup;
                UpdateStats(_creature);
            }).OnFail(FadeNotification.ShowError);
        }

        public void OnCloseClick() {
            // Ignored while a power-up or evolve reply is pending, so the panel cannot close
            // mid-request.
            if (_requestPending)
                return;

            GameContext.i.CreatureAliasPanel.Cancel();

            // Hide and the close callback run inside the flashing transition rather than
            // immediately.
            GameContext.i.FlashingPanelChange(() => {
                Hide();
                _onClose.Invoke(_creature);
            });
        }

        /// <summary>
        /// Checks run in order: dead, global level cap, user level cap, resources, arena defender.
        /// Each failure shows one message and throws StopInvocationException to stop the caller.
        /// Example: level 40 with a user cap of 40 and a global cap of 50 reports
        /// creatureHasMaxLevelForUser.
        /// </summary>
        public void OnCreaturePowerUp() {
            if (_creature.IsDead()) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.creatureIsDead"));
                throw new StopInvocationException();
            }

            if (_creature.level >= UserProfile.config.monsterMaxLevel) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.creatureHasMaxLevel"));
                throw new StopInvocationException();
            }

            if (_creature.level >= GetMaxMonsterLevel()) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.creatureHasMaxLevelForUser"));
                throw new StopInvocationException();
            }

            if (_creature.GetCandyCount(UserProfile.avaUpdate) < _creature.improveCandiesCost ||
                UserProfile.avaUpdate.dust < _creature.improveDustCost) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.notEnoughResourcesForEnhance"));
                throw new StopInvocationException();
            }

            if (_creature.isArenaDefender) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.creatureIsArenaDefender"));
                throw new StopInvocationException();
            }

            ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.doYouWantToPowerUpThisCreature"),
                () => {
                    _requestPending = true;

                    // On success, the profile update is applied first, then loot is shown.
                    // UpdateStats redraws the panel from the returned creature, then sound and the
                    // enhance effect play, and the caches and storage are updated. Failure clears
                    // the pending flag and shows the error.
                    Service.Services.userCreature.EnhanceCreature(_creature.id).OnSuccess(u => {
                        _requestPending = false;
                        u.avaUpdate.Handle();
                        GameContext.i.lootController.ShowGroupedDelayedLootResult(u.loot);
                        UpdateStats(u.creature);
                        SoundManager.PlaySound(SoundResources.victory_low);
                        enhanceController.StartPowerUp();
                        Cache.UserCreatures.UpdateCreature(u.creature);
                        GameContext.i.Storage.UpdateCreature(u);
                    }).OnFail(error => {
                        _requestPending = false;
                        FadeNotification.ShowError(error);
                    });
                });
        }

        public void OnCreatureEvolve() {
            // No message is shown here; the evolve row is hidden in that case anyway.
            if (_creature.possibleEvolutions.Count == 0)
                throw new StopInvocationException();

            if (_creature.IsDead()) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.creatureIsDead"));
                throw new StopInvocationException();
            }

            KeyValuePair<CreatureType, int> nextEvolution = GetNextEvolution();

            if (_creature.GetCandyCount(UserProfile.avaUpdate) < nextEvolution.Value) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.notEnoughResourcesForEnhance"));
                throw new StopInvocationException();
            }

            if (_creature.isArenaDefender) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.creatureIsArenaDefender"));
                throw new StopInvocationException();
            }

            // Captured before the request because UpdateStats(u.creature) replaces _creature with
            // the evolved creature, while ShowEvolve needs the old species.
            CreatureType prevCreature = _creature.name;

            ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.modal.doYouWantToEvolveThisCreature"),
                () => {
                    _requestPending = true;
                    Service.Services.userCreature.EvolveCreature(_creature.id, nextEvolution.Key).OnSuccess(u => {
                        _requestPending = false;
                        u.avaUpdate.Handle();
                        GameContext.i.lootController.ShowGroupedDelayedLootResult(u.loot);
                        UpdateStats(u.creature);
                        SoundManager.PlaySound(SoundResources.victory_middle);
                        SmartCoroutine.StartGlobal(detailsScreen.ShowEvolve(prevCreature, u));
                        GameContext.i.Storage.UpdateCreature(u);
                        Cache.UserCreatures.UpdateCreature(u.creature);

                        // A creadex update from the server is applied when present. Otherwise only
                        // the local caught count for the new creature is incremented.
                        if (u.creadex != null) {
                            Cache.Creadex.ApplyCreadexUpdate(u.creadex);
                        } else {
                            Cache.Creadex.IncrementCaughtCount(u.creature);
                        }
                    }).OnFail(error => {
                        _requestPending = false;
                        FadeNotification.ShowError(error);
                    });
                });
        }

        /// <summary>
        /// Returns whichever pair enumerating possibleEvolutions yields first: the target type and
        /// its candy cost. Throws when there are none, so callers check Count first.
        /// </summary>
        private KeyValuePair<CreatureType, int> GetNextEvolution() {
            foreach (var pair in _creature.possibleEvolutions) {
                return pair;
            }

            throw new Exception("Not possibleEvolutions for creature " + _creature.name);
        }
    }
}
