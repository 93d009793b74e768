/*
 * Binds the settings dialog's toggles to audio, vibration and energy-saver state, and builds a
 * language picker. Awake copies the current values into the toggles before adding listeners, so
 * the initial assignments fire none of them. Each later change writes the setting, reports music
 * and sound changes to the client event service, and plays a click sound. The language picker
 * makes one toggle per available language in a shared ToggleGroup. Choosing a language applies it,
 * broadcasts it on the event bus and closes the picker. OnShow refreshes the nickname and shows
 * the developer panel only in test environments.
 */
using System;
using System.Linq;

namespace ElriVex.UI
{
    using Component.Audio;
    using Component.Localization;
    using Component;
    using ElriVex.Controller;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class SettingsPanel : DialogBehaviour
    {

        public Text nickname;

        public Toggle musicToggle;
        public Toggle soundsToggle;
        public Toggle vibrationToggle;
        public GameObject vibrationRow;

        public Toggle batterySaverToggle;
        public GameObject batterySaverRow;


        public GameObject languageSelectDialog;
        public ToggleGroup languageOptionsList;
        public GameObject languageOptionView;
        public ScrollRect languageScrollRect;

        protected override void Awake()
        {
            base.Awake();
            // The battery-saver row is shown only when the device reports a gyroscope. Its toggle
            // still gets the click-sound listener below even when the row is hidden.
            if (SystemInfo.supportsGyroscope)
            {
                batterySaverToggle.isOn = EnergySaver.i.IsEnabled();
                batterySaverToggle.onValueChanged.AddListener(EnergySaver.i.ToggleEnabled);
            }
            else
            {
                batterySaverRow.SetActive(false);
            }
            musicToggle.isOn = GameContext.i.audioController.MusicEnabled;
            musicToggle.onValueChanged.AddListener(setMusicEnabled);
            soundsToggle.isOn = GameContext.i.audioController.SoundEnabled;
            soundsToggle.onValueChanged.AddListener(setSoundEnabled);
            vibrationToggle.isOn = GameContext.i.audioController.IsVibration;
            vibrationToggle.onValueChanged.AddListener(changeVibrationState);
            // The click sound is added for music, sounds and battery saver, but not for vibration.
            musicToggle.onValueChanged.AddListener(changeStateSound);
            soundsToggle.onValueChanged.AddListener(changeStateSound);
            batterySaverToggle.onValueChanged.AddListener(changeStateSound);

            languageSelectDialog.SetActive(false);
            LanguageSelectInit();
        }

        public void OnLanguageSelectClick()
        {
            languageSelectDialog.SetActive(true);
            // Forces layout now, so the rect sizes read below reflect the dialog that was just
            // activated.
            Canvas.ForceUpdateCanvases();
            // First throws if no language toggle is on. LanguageSelectInit turns on the toggle for
            // the current language.
            var selectedLanguageToggle = languageOptionsList.gameObject.transform.GetComponentsInChildren<Toggle>().First((tr) => tr.isOn);
            RectTransform selectedOption = selectedLanguageToggle.GetComponent<RectTransform>();
            // How far the selected option lies below the top of the content, in the scroll rect's
            // local space.
            float selectedLanguageYPos = languageScrollRect.transform.InverseTransformPoint(languageScrollRect.content.transform.position).y
                                         - languageScrollRect.transform.InverseTransformPoint(selectedOption.transform.position).y;
            // The largest scroll offset that keeps the content filling the viewport. For example,
            // with content 1000 high, a viewport 400 high and an option 800 down and 100 tall, 750
            // is clamped to 600.
            float maxYPos = languageScrollRect.content.rect.height - languageScrollRect.viewport.rect.height;
            languageScrollRect.content.anchoredPosition =
                new Vector2(0, Math.Min(selectedLanguageYPos - selectedOption.rect.height / 2, maxYPos));
        }

        public void CloseLanguageSelect()
        {
            languageSelectDialog.SetActive(false);
        }

        /// <summary>
        /// Called once from Awake, so the options are built a single time for the panel's lifetime.
        /// </summary>
        void LanguageSelectInit()
        {
            foreach (var pair in LocalizationManager.TextAssets)
            {
                var language = pair.Key;
                var textAsset = pair.Value;

                var localizedTextAsset = LocalizationManager.GetLocalizedTextAsset(textAsset);
                var languageGo = Instantiate(languageOptionView);
                languageGo.SetParent(languageOptionsList.gameObject);
                // Each option's label comes from its own language's asset, not the current
                // language.
                languageGo.GetComponentInChildren<Text>().text = localizedTextAsset["key.settings.language"];
                var toggle = languageGo.GetComponentInChildren<Toggle>();
                // Set before the listener is attached, so pre-selecting the current language does
                // not switch or close anything.
                toggle.isOn = language == LocalizationManager.Language;
                toggle.group = languageOptionsList;
                toggle.onValueChanged.AddListener((isOn) =>
                {
                    // The group also raises false on the toggle that loses selection. Only the
                    // newly selected one acts.
                    if (isOn)
                    {
                        LocalizationManager.SetLanguage(language);
                        Util.EventBus.CHANGE_LANGUAGE.Dispatch(language);
                        CloseLanguageSelect();
                    }
                });
            }
        }

        private static void setMusicEnabled(bool isOn)
        {
            GameContext.i.audioController.MusicEnabled = isOn;
            // Reports the option name, the new value and the default value as strings.
            Service.Services.clientEvent.OptionChanged("Music", isOn.ToString(), AudioController.DEFAULT_MUSIC_ENABLED.ToString());
        }

        private static void setSoundEnabled(bool isOn)
        {
            GameContext.i.audioController.SoundEnabled = isOn;
            Service.Services.clientEvent.OptionChanged("Sound", isOn.ToString(), AudioController.DEFAULT_SOUND_ENABLED.ToString());
        }

        private static void changeStateSound(bool isOn)
        {
            SoundManager.PlaySound(SoundResources.state_change);
        }

        private static void changeVibrationState(bool isOn)
        {
            GameContext.i.audioController.IsVibration = isOn;
        }

        public override void OnShow()
        {
            nickname.text = UserProfile.userInfo.nickname;
            // The true argument includes inactive children, so the panel is found even while
            // hidden.
            var devPanel = GetComponentInChildren<DevInfoPanel>(true);
            if(devPanel != null)
            {
                devPanel.gameObject.SetActive(Options.IsTestEnv);
                devPanel.UpdateInfo();
            }
        }

        public void ShowLicence()
        {
            // Opens the licence for reading only. The callback does nothing and the accept buttons
            // are hidden.
            var dialog = LicenceDialog.Show(Util.Lambdas.EMPTY_ACTION);
            dialog.HideAcceptButtons();
        }
    }
}
