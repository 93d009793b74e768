/*
 * Main menu dialog whose buttons open the game's panels and screens through GameContext and
 * WorldContext. ServerUpdate gates the wizard duel button by player level, and OpenWizardDuels
 * reads that gate back from the button's interactable state. Hiding the menu shows loot that
 * LootController had deferred and schedules a news check.
 */
using ElriVex.Command;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.Screens;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class MainMenuDialog : DialogBehaviour
    {
        public Button wizardButon;
        private bool wizardButonInteractable;

        #region Primary buttons

        /// <summary>
        /// Lists all creatures in storage. Tapping a non-empty tile switches, behind a flash
        /// transition, to that creature's details screen with storage hidden silently. When the
        /// details screen reports a server update, the world screen returns and storage is shown
        /// again.
        /// </summary>
        public void ShowMyCreatures()
        {
            GameContext.i.Storage.ShowAll(creatureTileController =>
            {
                if (!creatureTileController.IsEmpty())
                {
                    GameContext.i.FlashingPanelChange(() =>
                    {
                        GameContext.i.Storage.HideSilent();
                        GameContext.i.ShowScreen<CreatureDetailsScreen>(Prefabs.screen.creatureDetails)
                            .OnServerUpdate(creatureTileController.UserCreature, updatedCreature =>
                            {                                
                                GameContext.i.ShowWorldScreen();
                                GameContext.i.Storage.ShowSilent();
                            }, true);
                    });
                }
            }, CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_MONSTRUM);
        }

        public void ShowMyBag()
        {
            GameContext.i.ItemsPanel.Show();
        }

        public void OpenShop()
        {
            GameContext.i.ShopPanel.Show();
        }

        public void OpenCredex()
        {
            WorldContext.i.CreadexPanel.Show();
        }

        public void OpenActiveObjects()
        {
            WorldContext.i.ActiveObjectsList.Show();
        }

        public void OpenMagic()
        {
            WorldContext.i.MagicMenu.Show();
        }

        public void OpenQuests()
        {
            GameContext.i.QuestPanel.Show();
        }

        public void OpenWizardDuels()
        {
            // interactable mirrors the level gate from ServerUpdate; when locked, an error naming
            // the required level is shown instead of requesting battle info.
            if (wizardButon.IsInteractable())
            {
                Service.Services.battle.GetWizardBattleInfo().OnSuccess(result =>
                {
                    GameContext.i.ShowScreen(Prefabs.screen.wizardBattle, screen =>
                    {
                        screen.GetComponent<WizardBattleScreen>().Prepapre(result);
                    }, screen => { });
                }).OnFail(FadeNotification.ShowError);
            }
            else
            {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue("key.error.needHigherLevelForSofaBattles", UserProfile.config.wizardAvailableFromLevel));
            }
        }

        public void OpenSettings()
        {
            GameContext.i.SettingsPanel.Show();
        }

        #endregion

        public void ServerUpdate(FAvaUpdate avaUpdate)
        {
            // Example: with wizardAvailableFromLevel 5, level 4 locks the button and dims it to
            // half alpha, while level 5 unlocks it at full alpha.
            wizardButon.interactable = avaUpdate.level >= UserProfile.config.wizardAvailableFromLevel;
            Color buttonColor = wizardButon.image.color;
            buttonColor.a = wizardButon.interactable ? 1 : 0.5f;
            wizardButon.image.color = buttonColor;
        }

        protected override void PlayOnShowSound()
        {
            SoundManager.PlaySound(Component.Audio.SoundResources.list_open);
        }

        protected override void PlayOnCloseSound()
        {
            SoundManager.PlaySound(Component.Audio.SoundResources.list_close);
        }


        /// <summary>
        /// Shows deferred grouped loot as the menu closes, then calls TriggerCheckNews one second
        /// later; Invoke finds that method by name, so renaming it breaks the call.
        /// </summary>
        public override void OnHide()
        {
            GameContext.i.lootController.DoShowDelayed();
            Invoke("TriggerCheckNews", 1);
        }

        private void TriggerCheckNews()
        {
            GameContext.i.TriggerCheckNews();
        }
    }
}
