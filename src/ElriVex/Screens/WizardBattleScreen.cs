/*
 * Drives the wizard battle screen: Prepapre fills the labels, timers and player avatar from a
 * wizard battle info object and resets the panels, and both timers and the enhance purchase fetch
 * fresh info and pass it back into Prepapre. Opening the attackers panel asks the battle service
 * for possible attackers and builds a tile grid padded with empty tiles up to six cells. Each
 * cell's creature id, or null for an empty cell, is kept in _selectedAttackers by cell index. Tile
 * clicks hand this list and the grid to StadiumPanelController. StartBattle sends the non-null
 * ids, shows the searching panel, then opens the arena screen.
 */
using System.Collections.Generic;
using ElriVex.Arena;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Controller;
using ElriVex.Controller.ActiveObjects;
using ElriVex.Main;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.UI;
using Service;
using Util;

namespace ElriVex.Screens
{
    public class WizardBattleScreen : ScreenBehavior
    {
        public GameObject mainPanel;
        public GameObject attackersPanel;
        public GameObject attackersGrid;

        public Text nickname;

        public Button enhance;
        
        public Text charges;
        
        public TextTimer refreshTimer;
        public TextTimer enhanceLimitTimer;

        public Text refreshLabel;
        
        public Text enhanceLimitTimeLabel;
        
        public GameObject enhanceLimitPanel;
        
        public Button enhanceLimitBtn;
        public Text enhanceLimitButtonText;
        public Text enhanceLimitPrice;

        public GameObject avatarContainer;
        
        public GameObject lookingForOpponentPanel;
        
        public ShopDontateDescription donateDescription;
        
        /// <summary>
        /// One entry per grid cell in cell order, holding a creature id or null for an empty cell;
        /// StadiumPanelController.OnCreatureClick receives this same list instance, and StartBattle
        /// filters out the nulls.
        /// </summary>
        private readonly List<string> _selectedAttackers = new List<string>();
        
        /// <summary>
        /// Runs again each time fresh info arrives from a timer expiry or a bought enhance, so
        /// every step here must tolerate repeated calls on an already filled screen.
        /// </summary>
        public void Prepapre(FWizardBattleInfo info)
        {
            enhanceLimitButtonText.text = LocalizationManager.GetLocalizedValue("key.wizardBattle.enhance.btn", UserProfile.config.wizardEnhanceCount);
            enhanceLimitPrice.text = UserProfile.config.battlesEnhancedLimitPrice.ToString();
            
            enhanceLimitTimeLabel.text = LocalizationManager.GetLocalizedValue("key.wizardBattle.enhanceTimer", info.limit);
            // The enhance timer and its label are shown only while enhancedTime is positive.
            enhanceLimitTimeLabel.gameObject.SetActive(info.enhancedTime > 0);
            enhanceLimitTimer.gameObject.SetActive(info.enhancedTime > 0);
            
            // On expiry the info is fetched again and fed back into this method; a failed request
            // shows an error notification and leaves the screen as it is.
            enhanceLimitTimer.Init(info.enhancedTime, () =>
            {
                Services.battle.GetWizardBattleInfo()
                    .OnSuccess(Prepapre)
                    .OnFail(FadeNotification.ShowError);
            });
            
            nickname.text = UserProfile.userInfo.nickname;
            // Shows remaining charges over the limit, e.g. limit 5 and used 2 gives "3 / 5".
            charges.text = (info.limit - info.used) + " / " + info.limit;
            // EnhanceLimit reads this interactable flag to decide whether the enhance can still be
            // bought.
            enhance.interactable = !info.enhanced;
            
            refreshLabel.gameObject.SetActive(info.timeToRefresh > 0);
            refreshTimer.gameObject.SetActive(info.timeToRefresh > 0);
            refreshTimer.Init(info.timeToRefresh, () =>
            {
                Services.battle.GetWizardBattleInfo()
                    .OnSuccess(Prepapre)
                    .OnFail(FadeNotification.ShowError);
            });
            
            // Every refresh returns to the main panel and closes the attackers, enhance and
            // searching panels, so a timer firing during selection closes the attackers panel.
            ShowMainPanel();
            CloseAttackersPanel();
            CancelEnhance();
            HideLookingForOpponentPanel();
            
            SoundManager.PlayMusic(MusicResources.music_active_objects);
            SoundManager.PlaySound(SoundResources.screen_open);
            
            // Removes the previous avatar first so repeated calls do not stack avatars in the
            // container.
            avatarContainer.ClearChildren();
            
            var avatarDetails = UserProfile.userInfo.avatarAppearanceDetails;
            
            var avatar = Prefabs.creatures.InstantiateAvatarByType(FUserInfo.GetAvatarAppearType(avatarDetails), avatarContainer.transform);
            avatar.GetComponentInChildren<AvatarItemSetup>().UpdateStyle(avatarDetails);

            // The avatar and all its children are moved to the "CreatureDetails" layer.
            avatar.SetLayersRecursively("CreatureDetails");
            
        }

        public void StartBattle()
        {
            // Only occupied cells are sent, because empty cells hold null in _selectedAttackers.
            Services.battle.FindWizardBattle(_selectedAttackers.FindAll(id => id != null))
                .OnSuccess(fu =>
                {
                    CloseAttackersPanel();
                    HideMainPanel();
                    ShowLookingForOpponentPanel();
                    // The searching panel stays visible for the delay of 2 given to
                    // DelayedExecute; then the arena battle screen is shown and its
                    // BattleController starts the wizard battle with the service result.
                    SmartCoroutine.DelayedExecute(
                        this,
                        () =>
                        {
                            GameContext.i.ShowScreen(
                                Prefabs.screen.arenaBattle,
                                screen => {
                                    var battleController = screen.GetComponent<BattleController>(); 
                                    SmartCoroutine.Start(battleController, battleController.StartWizardBattle(fu));
                                },
                                screen => { }
                            );
                        }, 2);
                })
                .OnFail(FadeNotification.ShowError);
        }

        public void CloseBattles()
        {
            GameContext.i.ShowWorldScreen(true);
            SoundManager.PlaySound(SoundResources.click);
        }

        public void EnhanceLimit()
        {
            CloseAttackersPanel();
            // The button state was set by Prepapre from info.enhanced, so an already enhanced
            // limit yields an error instead of opening the purchase panel.
            if (!enhance.interactable)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.battleLimitAlreadyEnhanced"));
                return;
            }
            enhanceLimitPanel.SetActive(true);
        }

        public void DoBuyEnhance()
        {
            // With too few coins the shop config is refreshed and the donate description shows the
            // price, and no enhance request is sent.
            if (UserProfile.avaUpdate.coins < UserProfile.config.battlesEnhancedLimitPrice)
            {
                GameContext.i.ShopPanel.UpdateShopConfig((config =>
                {
                    donateDescription.Show(config, UserProfile.config.battlesEnhancedLimitPrice);
                }));
                return;
            }
            
            // On success Prepapre rebuilds the screen, and its CancelEnhance call closes the
            // purchase panel.
            Services.battle.EnhanceWizardLimit()
                .OnSuccess(Prepapre)
                .OnFail(FadeNotification.ShowError);
        }
        
        public void CancelEnhance()
        {
            enhanceLimitPanel.SetActive(false);
        }

        public void CloseAttackersPanel()
        {
            attackersPanel.SetActive(false);
        }
        
        public void OpenAttackersPanel()
        {
            Services.battle.GetPossibleWizardAttackers()
                .OnSuccess(ShowPossibleAttackers)
                .OnFail(FadeNotification.ShowError);
        }

        private void ShowMainPanel()
        {
            mainPanel.SetActive(true);
        }

        private void HideMainPanel()
        {
            mainPanel.SetActive(false);
        }
        
        private void ShowLookingForOpponentPanel()
        {
            lookingForOpponentPanel.SetActive(true);
        }

        private void HideLookingForOpponentPanel()
        {
            lookingForOpponentPanel.SetActive(false);
        }

        private void ShowPossibleAttackers(FUserCreaturesList creatures)
        {
            // Grid and list are emptied together so cell indices and list positions start from
            // zero again on every reopen.
            attackersGrid.ClearChildren();
            _selectedAttackers.Clear();

            for (var i = 0; i < creatures.userCreatures.Count; i++)
            {
                var creature = creatures.userCreatures[i];
                var creatureItem = Object.Instantiate(Prefabs.ui.items.creatureTile);
                creatureItem.SetParent(attackersGrid);
                creatureItem.SetActive(true);
                
                var tileController = creatureItem.GetComponent<CreatureTileController>();
                tileController.Configure(true, true);
                tileController.SetModel(creature);
                
                tileController.Listener.onClick.RemoveAllListeners();
                // A per-iteration copy of i, because all closures would otherwise share the single
                // loop variable and each click would receive its final value.
                var index = i;
                tileController.Listener.onClick.AddListener(() => OnCreatureClick(tileController, creature, index));
                
                tileController.healBtn.onClick.RemoveAllListeners();
                tileController.healBtn.onClick.AddListener(() =>
                {
                    UsePotionPanel.ShowUsePotionDialog(tileController.UserCreature, attackersPanel.transform.parent.gameObject, () => tileController.Refresh());
                });
                
                // Adding in loop order keeps list position equal to cell index.
                _selectedAttackers.Add(creature.id);
            }

            // At this point the list holds only creature ids, so a count of zero means the service
            // returned no creatures; the empty tiles below are still built.
            if (_selectedAttackers.Count == 0)
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.noAliveCreaturesForAttack"));
                attackersPanel.SetActive(false);
            }
            else
            {
                attackersPanel.SetActive(true);
            }
            
            // Pads the grid to six cells: 4 creatures gives 2 empty tiles at indices 4 and 5, and
            // with six or more creatures no empty tile is added.
            for (var i = 0; i < 6 - creatures.userCreatures.Count; i++)
            {
                var creatureItem = Object.Instantiate(Prefabs.ui.items.creatureTile);
                creatureItem.SetParent(attackersGrid);
                creatureItem.SetActive(true);
                
                var tileController = creatureItem.GetComponent<CreatureTileController>();
                tileController.Configure(true, true);
                tileController.SetEmpty(true);
                
                var index = creatures.userCreatures.Count + i;
                tileController.Listener.onClick.RemoveAllListeners();
                tileController.Listener.onClick.AddListener(() => OnCreatureClick(tileController, null, index));
                _selectedAttackers.Add(null);
            }
        }

        /// <summary>
        /// Selection logic lives in StadiumPanelController, which works on this screen's list and
        /// grid and uses the wizards battle sort tag.
        /// </summary>
        private void OnCreatureClick(CreatureTileController tile, FUserCreature creature, int cellIndex)
        {
            StadiumPanelController.OnCreatureClick(tile, creature, cellIndex, _selectedAttackers, attackersGrid, CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_WIZARDS_BATTLE);
        }

        /// <summary>
        /// Always true for this screen.
        /// </summary>
        public override bool IsDestroyable()
        {
            return true;
        }
    }
}
