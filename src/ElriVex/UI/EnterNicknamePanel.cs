/*
 * Nickname entry form. It checks the typed name locally on every edit, enables submit only when
 * the name passes, then sends it to the player service and applies the reply. Server validation
 * errors are shown localized along with the suggested nickname; a reply whose user info carries a
 * nickname hides the panel and is handled.
 */
using ElriVex.Component;
using ElriVex.Component.Localization;
using Gen;
using UnityEngine;
using UnityEngine.UI;
using Service;
using System.Text.RegularExpressions;

namespace ElriVex.UI
{
    public class EnterNicknamePanel : MonoBehaviour
    {
        public Text input;
        public Text error;
        public Button submit;

        public void SaveNickName()
        {
            // Nothing is sent when the local check fails; ValidateInput has already updated the
            // error label and the submit button.
            if (ValidateInput())
            {
                Services.player.SaveNickname(input.text)
                    .OnSuccess(UpdateUserInfo)
                    .OnFail(FadeNotification.ShowError);
            }
        }

        public void UpdateUserInfo(Command.FUpdateNicknameResult result)
        {
            // A server validation error takes precedence over any user info in the same reply; its
            // localization key is the error value appended to "error.nickname.validation.".
            if (result.validationResult.error != null)
            {
                error.gameObject.SetActive(true);
                error.text =
                    LocalizationManager.GetLocalizedValue(
                        "error.nickname.validation." + result.validationResult.error,
                        result.validationResult.suggestedNickname);
            }
            else if (result.userInfo != null)
            {
                // An empty saved nickname keeps the form visible so the user can try again.
                if (string.IsNullOrEmpty(result.userInfo.nickname))
                {
                    gameObject.SetActive(true);
                }
                else
                {
                    gameObject.SetActive(false);
                    result.Handle();
                }
            }
        }

        public void OnValueChanged()
        {
            ValidateInput();
        }

        /// <summary>
        /// Rules are checked in order and the first failure wins: the name must be non-empty, 6 to
        /// 12 characters long, and contain only ASCII letters, digits, underscore and hyphen. For
        /// example, "ab_c" fails with TOO_SHORT and "player.one" fails with INVALID_CHAR.
        /// </summary>
        public bool ValidateInput()
        {
            var text = input.text;
            FNicknameValidationError? error = null;
            if (text.Length == 0)
            {
                error = FNicknameValidationError.IS_EMPTY;
            }
            else if (text.Length < 6)
            {
                error = FNicknameValidationError.TOO_SHORT;
            }
            else if (text.Length > 12)
            {
                error = FNicknameValidationError.TOO_LONG;
            }
            else if (!Regex.IsMatch(text, @"^[a-zA-Z0-9_\-]+$"))
            {
                error = FNicknameValidationError.INVALID_CHAR;
            }

            var valid = error == null;
            this.error.gameObject.SetActive(!valid);
            this.error.text = LocalizationManager.GetLocalizedValue("error.nickname.validation." + error);
            submit.interactable = valid;

            return valid;
        }
    }
}
