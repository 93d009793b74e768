/*
 * Shows the user's eggs in a tab panel, with roost eggs under SuperEggs and the rest under
 * SimpleEggs, and lets the user pick an incubator and then an egg to hatch in it. Hatching info
 * comes from the user-creature service when the panel is shown and every ten seconds while it is
 * active. Each response is cached in _hatchingInfo and rebuilds both egg lists. Picking an
 * incubator stores its id and turns on selection mode through SetEggsClickMode, so the next egg
 * click either starts hatching or opens the egg details.
 */
using ElriVex.Component;
using ElriVex.Component.Widget;
using ElriVex.Main;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.UI;
using Localization = ElriVex.Component.Localization.LocalizationManager;

namespace ElriVex.Controller {
    public class EggPanel : TabPanel {

        public GameObject NoEggsTitle;
        public GameObject SimpleEggsTitle;
        public GameObject SimpleEggs;
        public GameObject SuperEggsTitle;
        public GameObject SuperEggs;

        private IncubatorsSelection _incubatorSelection;
        private EggSelectionTitle _eggSelectionTitle;
        private Command.FUserHatchingInfo _hatchingInfo;
        /// <summary>
        /// Null means normal mode; a non-null id means an incubator was picked and the next egg
        /// click tries to hatch into it.
        /// </summary>
        private string _selectedIncubatorId = null;

        void Start () {
            // As a tab, the incubator picker and selection title are moved out of _bottomSettings
            // to the navigator's parent, because SetEggsClickMode deactivates _bottomSettings in
            // selection mode and would otherwise hide them along with it.
            if (IsTab()) {
                _bottomSettings.GetComponentInChildren<Button>().onClick.AddListener(ShowIncubatorSelection);

                _incubatorSelection = _bottomSettings.GetComponentInChildren<IncubatorsSelection>(true);
                _incubatorSelection.gameObject.SetParent(_tabNavigator.transform.parent.gameObject);

                _eggSelectionTitle = _bottomSettings.GetComponentInChildren<EggSelectionTitle>(true);
                _eggSelectionTitle.gameObject.SetParent(_tabNavigator.transform.parent.gameObject);
                // Listeners are cleared first so the title button does nothing but leave selection
                // mode.
                _eggSelectionTitle.GetComponentInChildren<Button>(true).onClick.RemoveAllListeners();
                _eggSelectionTitle.GetComponentInChildren<Button>(true).onClick.AddListener(() => {
                    SetEggsClickMode(false, null);
                });
            }

            // First poll comes after ten seconds; UpdateEggs skips the request while the panel
            // object is inactive.
            InvokeRepeating("UpdateEggs", 10, 10);
        }

        void UpdateEggs() {
            if (gameObject.activeSelf) {
                RefreshEggsData();
            }
        }

        public void ShowEggs() {
            // _incubatorSelection is only set in Start when IsTab() holds, so outside a tab the
            // reset of selection mode is skipped.
            if (_incubatorSelection != null) {
                _incubatorSelection.Hide();
                SetEggsClickMode(false, null);
            }
            RefreshEggsData();
            Show();
        }

        private void RefreshEggsData() {
            Service.Services.userCreature.GetHatchingInfo()
                .OnSuccess(UpdateHatchingInfo)
                .OnFail(FadeNotification.ShowError);
        }

        void UpdateHatchingInfo(Command.FUserHatchingInfo hatchingInfo) {
            // Stored before the list is rebuilt, so detail views that look eggs up through
            // _hatchingInfo see the newest data.
            _hatchingInfo = hatchingInfo;

            if (IsTab()) {
                // Counter reads eggs over capacity, e.g. 3 eggs and max 9 give "3 / 9".
                _title.UpdateCounter(hatchingInfo.eggs.Count + " / " + hatchingInfo.max);
            }

            var noEggs = hatchingInfo.eggs.Count == 0;

            if (noEggs) {
                NoEggsTitle.GetComponent<Text>().text = Localization.GetLocalizedValue("key.storage.eggs.missingAny");
            }

            NoEggsTitle.SetActive(noEggs);
            SimpleEggsTitle.SetActive(!noEggs);
            SimpleEggs.SetActive(!noEggs);
            SuperEggsTitle.SetActive(!noEggs);
            SuperEggs.SetActive(!noEggs);

            // Both lists are emptied and rebuilt on every update, so each item's click handler is
            // recreated with the current egg and mode checks happen at click time.
            SimpleEggs.ClearChildren();
            SuperEggs.ClearChildren();
            hatchingInfo.eggs.ForEach (delegate(Command.FEgg egg) {
                var item = GameObject.Instantiate(Prefabs.ui.items.egg);
                var controller = item.GetComponent<EggItemController>();
                controller.FillItem(egg);
                item.SetParent(egg.isEggForRoost ? SuperEggs : SimpleEggs);

                item.GetComponent<Button>().onClick.AddListener (() => {
                    // In selection mode a roost egg is refused with a notice and no request is
                    // sent.
                    if (egg.isEggForRoost && _selectedIncubatorId != null) {
                        FadeNotification.Show(Localization.GetLocalizedValue("key.error.eggOnlyRoost"));
                        return;
                    }
                    // Only an egg that is not already hatching, clicked while an incubator is
                    // picked, starts hatching; on success selection mode ends and the list is
                    // reloaded.
                    if (!egg.isHatching && _selectedIncubatorId != null) {
                        Service.Services.userCreature.StartHatchingEgg (egg.id, _selectedIncubatorId)
                            .OnSuccess (delegate(object started) { 
                                SetEggsClickMode(false, null);
                                RefreshEggsData();
                            })
                            .OnFail (FadeNotification.ShowError);
                    } else {
                        SetEggsClickMode(false, null);
                        // The first argument looks the egg up by id in _hatchingInfo each time it
                        // is called, so it follows later refreshes and yields null once the egg is
                        // gone; the incubators passed are those of this particular update.
                        GameContext.i.EggDetails.ShowEggDetails(() => _hatchingInfo.eggs.Find(freshEgg => freshEgg.id.Equals(egg.id)), hatchingInfo.incubators, RefreshEggsData);
                    }
                });
            });
        }

        /// <summary>
        /// Relies on _incubatorSelection, which is only set for a tab.
        /// </summary>
        public void ShowIncubatorSelection() {
            // Does nothing until the first hatching info has arrived.
            if (_hatchingInfo == null) {
                return;
            }
            // The callback closes the picker, enters selection mode with the chosen id and
            // re-enables the tab navigator.
            _incubatorSelection.Show(_hatchingInfo.incubators, incubatorId => {
                _incubatorSelection.Hide();
                SetEggsClickMode(true, incubatorId);
                _tabNavigator.enabled = true;
            });
        }

        private void SetEggsClickMode(bool selection, string incubatorId) {
            // Selection mode hides the bottom settings, shows the selection title and stops the
            // navigator's scrolling; false reverses all three.
            _bottomSettings.gameObject.SetActive(!selection);
            if (_eggSelectionTitle != null) {
                _eggSelectionTitle.gameObject.SetActive(selection);
            }
            _tabNavigator.GetComponentInChildren<ScrollRect>().enabled = !selection;

            // Callers pass null whenever selection is false, so a non-null id always means
            // selection mode.
            _selectedIncubatorId = incubatorId;
        }

        public override void OnHide() {
            // While an incubator is picked, hiding only leaves selection mode and skips
            // base.OnHide, so the panel stays open; a second hide then closes it.
            if (_selectedIncubatorId != null) {
                SetEggsClickMode(false, null);
            } else {
                if (_incubatorSelection != null) {
                    _incubatorSelection.Hide();
                }
                SetEggsClickMode(false, null);
                base.OnHide();
            }
        }
    }
}
