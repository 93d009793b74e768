/*
 * Dialog for a single egg. ShowEggDetails stores a supplier for the current egg, the incubators
 * and a start callback, then shows the dialog with a fade. While active, the view re-reads the egg
 * through the supplier once per second, so progress follows changes made elsewhere. Starting
 * incubation opens the incubator picker and re-reads the egg when one is chosen. It then asks the
 * service to start hatching, and on success hides the dialog and calls the stored callback.
 */
using ElriVex.Command;
using ElriVex.Component.Localization;
using ElriVex.UI;
using Service;
using System;
using System.Collections.Generic;
using ElriVex.Controller;
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Controller
{
    public class EggDetailsController : DialogBehaviour
    {

        public IncubatorsSelection incubatorSelection;
        public Image progressFiller;
        public Button startButton;
        public GameObject eggModel1;
        public GameObject eggModel2;
        public GameObject eggModel3;
        public GameObject eggModel4;
        public Text description;
        public Text progressValue;
        public GameObject eggImage;
        public GameObject hatchingImage;
        public GameObject overlaySimple;
        public GameObject overlayDragon;

        List<FIncubator> _incubators;
        Action _onStartHatch;
        /// <summary>
        /// Called on each refresh rather than holding one egg, so the view reflects the latest
        /// data; it may return null.
        /// </summary>
        Func<FEgg> _eggSupplier;

        void Start()
        {
            // Polls every second, starting one second after Start.
            InvokeRepeating("UpdateEgg", 1, 1);
        }

        void UpdateEgg()
        {
            if (gameObject.activeSelf)
            {
                UpdateEgg(_eggSupplier());
            }
        }

        public void OnStartIncubation()
        {
            incubatorSelection.Show(_incubators, incubatorId =>
            {
                FEgg egg = _eggSupplier();
                // The egg is read again when an incubator is chosen, since it may have started
                // hatching or vanished while the picker was open.
                if (egg == null || egg.isHatching)
                {
                    return;
                }

                Services.userCreature.StartHatchingEgg(egg.id, incubatorId)
                    .OnSuccess(started =>
                    {
                        // Hide runs before the callback, so OnHide closes the picker first.
                        Hide();
                        _onStartHatch();
                    })
                    .OnFail(FadeNotification.ShowError);
            });
        }

        public void ShowEggDetails(Func<FEgg> eggSupplier, List<FIncubator> incubators, Action onStartHatch)
        {
            _eggSupplier = eggSupplier;
            _onStartHatch = onStartHatch;
            _incubators = incubators;
            FEgg egg = eggSupplier();
            ShowWithFadeEffect();
            // Closes any picker left open from a previous egg.
            incubatorSelection.Hide();
            UpdateEgg(egg);
        }

        void UpdateEgg(FEgg egg)
        {
            if (egg != null)
            {
                // Bar fill is the distance walked over the distance needed, e.g. 1.5 of 5 gives
                // 0.3.
                progressFiller.fillAmount = egg.passedDistance / egg.totalDistance;
                if (egg.isEggForRoost) 
                {
                    progressValue.text = egg.GetProgressTxt();
                    description.text = LocalizationManager.GetLocalizedValue(
                        egg.isHatching ? "key.startEgg.description.roost.hatching" : "key.startEgg.description.roost.notHatching");
                }
                else
                {
                    progressValue.text = egg.GetProgressTxt();
                    description.text = LocalizationManager.GetLocalizedValue(
                        egg.isHatching ? "key.startEgg.description.simple.hatching" : "key.startEgg.description.simple.notHatching");
                }
                // Start is offered only for a non-hatching egg that is not a roost egg.
                startButton.gameObject.SetActive(!egg.isHatching && !egg.isEggForRoost);
                eggModel1.SetActive(egg.eggType == Gen.ItemType.EGG_KM_2);
                eggModel2.SetActive(egg.eggType == Gen.ItemType.EGG_KM_5);
                eggModel3.SetActive(egg.eggType == Gen.ItemType.EGG_KM_10);
                eggModel4.SetActive(egg.eggType == Gen.ItemType.EGG_KM_0);
                // The hatching picture needs both hatching and an incubator id; a hatching egg
                // without one still shows the plain egg.
                eggImage.SetActive(!egg.isHatching || egg.incubatorId == null);
                hatchingImage.SetActive(egg.isHatching && egg.incubatorId != null);
                // The dragon overlay is for roost eggs in an incubator; the simple overlay covers
                // any hatching non-roost egg.
                overlayDragon.SetActive(egg.isHatching && egg.isEggForRoost && egg.incubatorId != null);
                overlaySimple.SetActive(egg.isHatching && !egg.isEggForRoost);
            }
        }

        public override void OnHide()
        {
            incubatorSelection.Hide();
        }
    }
}
