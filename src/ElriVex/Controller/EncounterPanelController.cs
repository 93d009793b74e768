/*
 * Runs the wild-creature encounter dialog. Show fills in the wild creature's name, CP, element and
 * a 3D model on a podium, and hides the world widget until Close. The user then gets an attacker,
 * either the one kept in _attacker or the first creature from the battle service that CanAttack.
 * Tapping the attacker tile opens storage to swap creatures, and its heal button opens the potion
 * dialog. Fight sends a start-encounter request; on success it opens the arena battle screen, and
 * on both success and failure it closes the dialog.
 */
using System.Collections.Generic;
using ElriVex.Arena;
using ElriVex.Command;
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Component.Widget;
using ElriVex.Main;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.UI;
using Util;
using Prefabs = ElriVex.Main.Prefabs;

namespace ElriVex.Controller {
    public class EncounterPanelController : DialogBehaviour {
        public GameObject notificationDialog;
        public Image background ;
        public RawImage wildCreatureImage;
        public RawImage wildCreatureElementImage;
        public Text wildCreatureName;
        public Text wildCreatureCp;
        
        public GameObject myCreatureInfo;

        public Button fightButton;
        public Button selectButton;

        public GameObject myPossibleAttackersPanel;
        public GameObject myPossibleAttackersList;
        
        public GameObject myCreatureAttackerPanel;
        public Text myCreatureName;
        public RawImage myCreatureIcon;
        public Text myCreatureCp;
        public Button myCreatureHealButton;
        public Image myCreatureHpProgress;
        public Text ErrorMsg;

        public CreaturePodiumComponent mainPodium;
        
        private FEncounterDetails _data;
        private FUserCreature _attacker;

        /// <summary>
        /// One tile created in Start and reconfigured by every ChooseCreature call, so Start must
        /// run before a creature is chosen.
        /// </summary>
        private GameObject myCreatureTile;
        /// <summary>
        /// Blocks a second StartEncounter request while one is pending.
        /// </summary>
        private bool _searchInProgress;

        public void Start() {
            myCreatureInfo.ClearChildren ();
            myCreatureTile = Instantiate (Prefabs.ui.items.creatureTile);
            myCreatureTile.SetActive (true);
            
            myCreatureTile.SetParent (myCreatureInfo);
        }

        public void Show(FEncounterDetails details) {
            // When GameContext refuses a sudden dialog, nothing changes, including the earlier
            // _data.
            if (!GameContext.i.CanShowSuddenDialog()) {
                return;
            }
            // Clears the error and hides the tile, fight button and attacker list left over from a
            // previous encounter.
            RefreshView();
            _data = details;
            // Cleared so that each encounter chooses its attacker again.
            _attacker = null;

            wildCreatureName.text = LocalizedTitles.Creature(creatureName: details.creatureName);
            wildCreatureCp.text = LocalizationManager.GetLocalizedValue ("key.creature.details.cpValue", new [] {details.creatureCp.ToString()});
            wildCreatureElementImage.texture = Prefabs.sprites.GetElementSmall(details.creatureElementType);

            //render creature
            var creaturePositionObject = mainPodium.creaturePos.gameObject;
            // Old model removed first so only one creature stands on the podium.
            creaturePositionObject.gameObject.ClearChildren();

            var model = Main.Prefabs.creatures.InstantiateCreature(details.creatureName, parent: creaturePositionObject);
            // Scaled to a quarter and put on the EncounterPanel layer, children included.
            model.transform.localScale = Vector3.one * .25f;
            model.SetLayersRecursively("EncounterPanel");
            
            gameObject.SetActive(true);
            
            myCreatureAttackerPanel.SetActive (false);
            myPossibleAttackersPanel.SetActive (false);
            notificationDialog.SetActive (true);
            // WorldContext may not exist yet; Close checks this too.
            if (WorldContext.i != null)
                WorldContext.i.SetWidgetActive (false);
            
            SoundManager.PlaySound (SoundResources.encounter_attack);
        }

        void RefreshView() {
            ErrorMsg.text = string.Empty;
            myCreatureInfo.SetActive (false);
            fightButton.gameObject.SetActive(false);
            myPossibleAttackersPanel.SetActive (false);
        }

        public void Close() {
            gameObject.SetActive(false);
            if (WorldContext.i != null)
                WorldContext.i.SetWidgetActive (true);
        }

        public void GiveUp() {
            // Confirming sends the give-up request and closes at once without waiting for the
            // reply; a failure only shows an error. Cancelling does nothing.
            ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.confirm.giveUpEncounter"), () => {
                Service.Services.encounter.GiveUpEncounter()
                    .OnFail(FadeNotification.ShowError);
                Close();
            }, () => {});
        }

        public void ShowCurrentAttacker() {
            myCreatureAttackerPanel.SetActive (true);
            // Reuses the chosen attacker if there is one; otherwise asks the server and takes the
            // first that can attack.
            if (_attacker != null) {
                ChooseCreature (_attacker);
            } else {
                Service.Services.battle.GetPossibleArenaAttackers ()
                    .OnSuccess (SelectFirstAttacker)
                    .OnFail (FadeNotification.ShowError);    
            }
        }
        
        void SelectFirstAttacker(FUserCreaturesList creaturesList) {
            // Takes the first creature in list order that CanAttack; if none can, nothing is
            // chosen and the fight button stays hidden.
            foreach (var cr in creaturesList.userCreatures) {
                if (cr.CanAttack()) {
                    ChooseCreature(cr);
                    break;
                }
            }
        }

        /// <summary>
        /// Parameterless overload that only forwards to ShowCurrentAttacker; the private overload
        /// below takes the creature.
        /// </summary>
        public void ChooseCreature() {
            ShowCurrentAttacker ();
        }

        private void ShowSelectCreatureDialog(CreatureTileController tileController, FUserCreature cr) {
            // Storage lists only creatures that can attack, minus the current attacker (read from
            // _attacker when the dialog opens); a click makes it the attacker and closes storage,
            // and a potion used on the creature in the tile updates the tile's HP.
            GameContext.i.Storage.ShowCreatures(
                /* filter */ creature => creature.CanAttack(),

                /* onPanelItemClicked */ clickedCreatureTileController => {
                    ChooseCreature (clickedCreatureTileController.UserCreature);
                    GameContext.i.Storage.Hide();
                },
                /* onPotionConsumed */ healTile => {
                    healTile.Refresh();
                    if (healTile.GetId() == tileController.GetId()) {
                        tileController.RefreshHp(healTile.UserCreature.hp);
                    }
                },
                /* idsToExclude */ new List<string>{_attacker.id},
                /* canFilterElements */ true,
                /* canSortByName */ false,
                /* persistSortingTag */ CreaturePanel.CREATURE_LIST_SORT_PERSIST_TAG_ENCOUNTER_DEFENDER
            );
        }

        public void HideNotificationDialog() {
            notificationDialog.SetActive (false);
        }

        public void HideAttackerPanel() {
            myCreatureAttackerPanel.SetActive (false);
        }

        public void HideChooseCreaturePanel() {
            myPossibleAttackersPanel.SetActive (false);
        }

        private void ChooseCreature(FUserCreature cr) {
            // Listeners on the shared tile are removed before new ones are added, so repeated
            // choices do not stack handlers.
            _attacker = cr;

            var tileController = myCreatureTile.GetComponent<CreatureTileController> ();
            
            tileController.Configure(battleMode: true, showBorder: true);
            tileController.SetModel(cr);

            tileController.Listener.onClick.RemoveAllListeners ();
            tileController.Listener.onClick.AddListener (() => {
                ShowSelectCreatureDialog(tileController, cr);
            });

            tileController.healBtn.onClick.RemoveAllListeners();
            tileController.healBtn.onClick.AddListener(() => {
                UsePotionPanel.ShowUsePotionDialog(tileController.UserCreature, gameObject, () => {
                    tileController.Refresh ();
                });
            });

            // Shows the tile and fight button and hides the list of possible attackers.
            myCreatureInfo.SetActive (true);
            fightButton.gameObject.SetActive(true);
            myPossibleAttackersPanel.SetActive (false);
            myCreatureAttackerPanel.SetActive (true);
        }

        public void Fight() {
            // A missing encounter or attacker is reported as the creature having run away, and the
            // dialog closes.
            if (_data == null || _attacker == null) {
                FadeNotification.ShowError(LocalizationManager.GetLocalizedValue ("key.ServiceException.Cause.ENCOUNTER_CREATURE_RAN_AWAY"));
                Close();
                return;
            }

            if (_searchInProgress) {
                return;
            }
            // Set before the request and cleared in both callbacks, so only one request is in
            // flight at a time.
            _searchInProgress = true;

            var request = new FStartEncounterRequest {
                defenderId = _data.id,
                attackerId = _attacker.id
            };

            Service.Services.encounter.StartEncounter (request)
                .OnSuccess((FEncounterUpdate eu) => {
                    // On success the arena battle screen is shown and its BattleController starts
                    // the encounter coroutine with the server's update.
                    GameContext.i.ShowScreen(Prefabs.screen.arenaBattle, screen => {
                        BattleController controller = screen.GetComponent<BattleController>();
                        SmartCoroutine.Start(controller, controller.StartEncounter(eu));
                    }, screen => { });
                    _searchInProgress = false;
                    Close();
                })
                .OnFail((FServiceError error) => {
                    FadeNotification.ShowError(error);
                    _searchInProgress = false;
                    Close();
                });
        }
    }
}
