/*
 * Shows a dialog that re-rolls one aspect of a creature: its main skill, its charged skill or,
 * when a specific artifact is worn, its attacker/defender specialization. Show fills the labels
 * from the creature and resets the three option buttons. Each Select method asks for confirmation
 * first, then sends a service request and passes a non-null result to OnSuccess. OnSuccess
 * refreshes the labels, plays the effect and writes the creature to the cache. OnSuccess also sets
 * _done, so OnHide calls the close callback only after at least one change succeeded, and the
 * panel object is destroyed a second after hiding.
 */
using ElriVex.Command;
using ElriVex.Component.Localization;
using ElriVex.Controller;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;
using ElriVex.Screens;
using System.Collections.Generic;
using ElriVex.UI;
using Gen;
using ElriVex.Component.Audio;

namespace ElriVex.Component.Widget
{
    public class RemasterPanel : DialogBehaviour
    {
        public Text creatureName;
        public GameObject CreatureModelPos;
        public Button selectMainBtn;
        public Button selectChargedBtn;
        public Button selectSpecBtn;
        
        public GameObject selectedMain;
        public GameObject selectedCharged;
        public GameObject selectedSpec;

        public RawImage specIcon;
        public Text specLabel;
        public Text mainSkillName;
        public Text mainSkillDps;
        public Text mainSkillEps;
        public Text chargedSkillName;
        public Text chargedSkillDps;
        public GameObject twoCharges;
        public GameObject threeCharges;

        public GameObject closeButton;
        public GameObject confirmButton;
        public Animator effectAnim;

        public List<GameObject> changeSpecializationObjects;

        /// <summary>
        /// Read by every Select method, so Show must run before any of them.
        /// </summary>
        private FUserCreature _creature;
        private System.Action _onPanelClose;
        /// <summary>
        /// Set only in OnSuccess. A panel closed without any successful change never calls
        /// _onPanelClose.
        /// </summary>
        private bool _done;

        public void Close()
        {
            HideWithFlashEffect();
        }

        public override void OnHide()
        {
            if (_done)
            {
                // Invoked without a null check, so a panel that completes a change must have been
                // shown with a non-null callback.
                _onPanelClose();
            }

            Destroy(gameObject, 1f);
        }

        /// <summary>
        /// Resets every button and marker, so each Show starts with all options available, whatever
        /// an earlier use of this instance left behind.
        /// </summary>
        public void Show(FUserCreature creature, System.Action onPanelClose)
        {
            this._onPanelClose = onPanelClose;
            this._creature = creature;
            creatureName.text = creature.GetDisplayName();
            
            closeButton.SetActive(true);
            confirmButton.SetActive(false);
            
            selectMainBtn.interactable = true;
            selectMainBtn.gameObject.SetActive(true);

            selectChargedBtn.interactable = true;
            selectChargedBtn.gameObject.SetActive(true);

            selectSpecBtn.interactable = true;
            selectSpecBtn.gameObject.SetActive(true);
            
            selectedMain.SetActive(false);
            selectedCharged.SetActive(false);
            selectedSpec.SetActive(false);

            // The specialization controls appear only when the user's worn artifacts include the
            // change-specialization artifact; otherwise every object in
            // changeSpecializationObjects is hidden.
            bool allowChangeSpec = UserProfile.avaUpdate.wearArtifacts.Contains(ArtifactName.ARTIFACT_CHANGE_SPECIALIZATION_1);
            changeSpecializationObjects.ForEach(item => item.SetActive(allowChangeSpec));
            
            UpdateSkills(creature);
            CreatureDetailsScreen.SetCreatureModel(creature.name, CreatureModelPos, null, "UsePotionLayer");
            ShowWithFadeEffect();
        }

        private void UpdateSkills(FUserCreature creature)
        {
            mainSkillName.text = LocalizationManager.GetLocalizedValue("skill.main." + creature.mainSkill);
            // Damage is rounded and then raised to at least 1, so 0.3 shows as "1" and 12.6 as
            // "13". Energy below it keeps one decimal with the same floor, so 0.4 shows as "1.0".
            mainSkillDps.text = Mathf.Max(1, Mathf.Round(creature.mainSkillDps)).ToString("0");
            mainSkillEps.text = Mathf.Max(1, creature.mainSkillEps).ToString("0.0");
            
            chargedSkillName.text = LocalizationManager.GetLocalizedValue("skill.charge." + creature.chargedSkill);
            chargedSkillDps.text = Mathf.Max(1, Mathf.Round(creature.chargedSkillDps)).ToString("0");
            specIcon.texture = creature.isAttacker ? Prefabs.sprites.attacker : Prefabs.sprites.defender;
            // The key is built from the bool, whose string form is "True" or "False", so the
            // localization table needs both suffixes.
            specLabel.text = LocalizationManager.GetLocalizedValue("creature.spec." + creature.isAttacker);

            // Only segment counts of 2 and 3 have an indicator; any other count hides both.
            threeCharges.gameObject.SetActive(creature.chargedSegments == 3);
            twoCharges.gameObject.SetActive(creature.chargedSegments == 2);
        }

        public void SelectSpecialization()
        {
            // The message gets the creature name, the current specialization label and the
            // opposite one. Nothing is sent unless the player confirms the dialog.
            ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.activeObjects.remaster.confirmation.spec", _creature.GetDisplayName(), LocalizationManager.GetLocalizedValue("creature.spec." + _creature.isAttacker), LocalizationManager.GetLocalizedValue("creature.spec." + !_creature.isAttacker)), () =>
            {
                // The button is hidden before the request goes out, so a second request cannot be
                // started while the first is pending.
                selectSpecBtn.interactable = false;
                selectSpecBtn.gameObject.SetActive(false);
                
                Service.Services.userCreature.ChangeCreatureSpecialization(_creature.id)
                    .OnSuccess(update =>
                    {
                        // A null update means no change came back. An error notice is shown
                        // instead, but the button stays hidden and the selected marker still turns
                        // on.
                        if (update != null)
                        {
                            OnSuccess(update);
                        }
                        else
                        {
                            FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.activeObjects.remaster.error"));
                        }
                        
                        selectSpecBtn.gameObject.SetActive(false);
                        selectedSpec.SetActive(true);
                    })
                    .OnFail(FadeNotification.ShowError);
            });
        }

        public void SelectMainSkill()
        {
            ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.activeObjects.remaster.confirmation.main", _creature.GetDisplayName(), LocalizationManager.GetLocalizedValue("skill.main." + _creature.mainSkill)),
            () =>
            {
                // Choosing the main skill hides the charged-skill button, and SelectChargedSkill
                // does the reverse, so only one skill can be re-rolled per panel. The
                // specialization option is independent of both.
                selectMainBtn.interactable = false;
                selectChargedBtn.gameObject.SetActive(false);
                
                // Passing true re-rolls the main skill; SelectChargedSkill passes false for the
                // charged skill.
                Service.Services.userCreature.RemasterCreature(_creature.id, true)
                    .OnSuccess(update =>
                    {
                        if (update != null)
                        {
                            OnSuccess(update);
                        }
                        else
                        {
                            FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.activeObjects.remaster.error"));
                        }
                        
                        selectMainBtn.gameObject.SetActive(false);
                        selectedMain.SetActive(true);
                    })
                    .OnFail(FadeNotification.ShowError);
            });
        }
        
        public void SelectChargedSkill()
        {
            ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.activeObjects.remaster.confirmation.charged", _creature.GetDisplayName(), LocalizationManager.GetLocalizedValue("skill.charge." + _creature.chargedSkill)), () =>
            {
                selectChargedBtn.interactable = false;
                selectMainBtn.gameObject.SetActive(false);
                
                Service.Services.userCreature.RemasterCreature(_creature.id, false)
                    .OnSuccess(update =>
                    {
                        if (update != null)
                        {
                            OnSuccess(update);
                        }
                        else
                        {
                            FadeNotification.Show(LocalizationManager.GetLocalizedValue("key.activeObjects.remaster.error"));
                        }
                        
                        selectChargedBtn.gameObject.SetActive(false);
                        selectedCharged.SetActive(true);
                    })
                    .OnFail(FadeNotification.ShowError);
            });
        }

        /// <summary>
        /// Shared success path. It swaps the close button for the confirm button, redraws the
        /// labels from the returned creature and stores it in the user creature cache. _creature
        /// itself is left unchanged, so later confirmation texts still use the values from when the
        /// panel was shown.
        /// </summary>
        private void OnSuccess(FUserCreature update)
        {
            _done = true;
            effectAnim.SetTrigger("Start");
            closeButton.SetActive(false);
            confirmButton.SetActive(true);
            UpdateSkills(update);
            SoundManager.PlaySound(SoundResources.magic_touch);
            Cache.UserCreatures.UpdateCreature(update);
        }
    }
}
