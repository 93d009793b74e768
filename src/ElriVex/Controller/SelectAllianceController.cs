/*
 * Lets the player choose between the red and blue alliances, confirms the choice, and sends it to
 * the player service. Show does nothing if the user already has an alliance, or if GameContext
 * refuses a sudden dialog and force is false. A recommended type shows the bonus on that side
 * only, and oneOption then hides the other side's button and shows its unavailable label. Without
 * a recommendation, both buttons are shown and every bonus and unavailable label is off. OnSelect
 * hides the panel after confirmation, and on server success it records the alliance locally and
 * calls onSuccess.
 */
using UnityEngine;
using ElriVex.Component.Audio;
using ElriVex.Component.Localization;
using ElriVex.Command;
using Gen;
using Service;
using ElriVex.UI;
using UnityEngine.UI;
using System;

namespace ElriVex.Controller
{
public class SelectAllianceController : MonoBehaviour
{
    public Button ButtonRed;
    public Button ButtonBlue;
    public Button ButtonClose;
    public Text RedNotAvailable;
    public Text RedBonusText;
    public Text BlueNotAvailable;
    public Text BlueBonusText;
    public Text RedBtnText;
    public Text BlueBtnText;
    public Text HeaderText;

    public void Show(FAllianceChooseRequest chooseRequest, Action<AllianceType> onSuccess, Action onClose, bool force = false)
    {
        if (UserProfile.userInfo.alliance != null || (!GameContext.i.CanShowSuddenDialog() && !force))
        {
            return;
        }

        gameObject.SetActive(true);
        if (chooseRequest.recommendedType != null)
        {
            // Example: recommended BLUE with oneOption set leaves the red button disabled with its
            // parent hidden and the red unavailable label shown. The blue bonus and blue button
            // stay visible.
            var recommendedIsRed = chooseRequest.recommendedType == AllianceType.RED;
            RedBonusText.enabled = recommendedIsRed;
            BlueBonusText.enabled = !recommendedIsRed;
            RedBonusText.text = LocalizationManager.GetLocalizedValue("fraction.text.youWilLGetBonus", chooseRequest.bonus);
            BlueBonusText.text = LocalizationManager.GetLocalizedValue("fraction.text.youWilLGetBonus", chooseRequest.bonus);
            RedNotAvailable.text = LocalizationManager.GetLocalizedValue("fraction.text.fractionUnavailable");
            BlueNotAvailable.text = LocalizationManager.GetLocalizedValue("fraction.text.fractionUnavailable");
            RedBtnText.text = LocalizationManager.GetLocalizedValue("fraction.text.redFractionName");
            BlueBtnText.text = LocalizationManager.GetLocalizedValue("fraction.text.blueFractionName");
            HeaderText.text = LocalizationManager.GetLocalizedValue("fraction.text.chooseYourAlliance");
            ButtonRed.enabled = !chooseRequest.oneOption || recommendedIsRed;
            // The button's parent object is toggled, so the whole container around the button
            // appears or disappears with it.
            ButtonRed.gameObject.transform.parent.gameObject.SetActive(ButtonRed.enabled);
            ButtonBlue.enabled = !chooseRequest.oneOption || !recommendedIsRed;
            ButtonBlue.gameObject.transform.parent.gameObject.SetActive(ButtonBlue.enabled);
            RedNotAvailable.enabled = chooseRequest.oneOption && !recommendedIsRed;
            RedNotAvailable.gameObject.SetActive(RedNotAvailable.enabled);
            BlueNotAvailable.enabled = chooseRequest.oneOption && recommendedIsRed;
            BlueNotAvailable.gameObject.SetActive(BlueNotAvailable.enabled);
        }
        else {
            RedNotAvailable.text = LocalizationManager.GetLocalizedValue("fraction.text.fractionUnavailable");
            BlueNotAvailable.text = LocalizationManager.GetLocalizedValue("fraction.text.fractionUnavailable");
            RedBtnText.text = LocalizationManager.GetLocalizedValue("fraction.text.redFractionName");
            BlueBtnText.text = LocalizationManager.GetLocalizedValue("fraction.text.blueFractionName");
            HeaderText.text = LocalizationManager.GetLocalizedValue("fraction.text.chooseYourAlliance");
            ButtonRed.enabled = true;
            ButtonRed.gameObject.transform.parent.gameObject.SetActive(true);
            ButtonBlue.enabled = true;
            ButtonBlue.gameObject.transform.parent.gameObject.SetActive(true);
            // This branch only switches off the Text components. Their GameObjects keep whatever
            // active state an earlier recommended call gave them.
            RedNotAvailable.enabled = false;
            RedBonusText.enabled = false;
            BlueNotAvailable.enabled = false;
            BlueBonusText.enabled = false;
        }
        
        // Listeners are cleared before being added, so repeated Show calls never stack handlers
        // that would send the choice twice.
        ButtonRed.onClick.RemoveAllListeners();
        // The request's bonus is sent with either choice, including the side that wasn't
        // recommended.
        ButtonRed.onClick.AddListener(() => OnSelect(AllianceType.RED, chooseRequest.bonus, onSuccess));
        ButtonBlue.onClick.RemoveAllListeners();
        ButtonBlue.onClick.AddListener(() => OnSelect(AllianceType.BLUE, chooseRequest.bonus, onSuccess));
        ButtonClose.onClick.RemoveAllListeners();
        ButtonClose.onClick.AddListener(() => { this.gameObject.SetActive(false); onClose(); });
    }

    private void OnSelect(AllianceType type, int bonus, Action<AllianceType> onSuccess)
    {
        ModalDialog.Show(LocalizationManager.GetLocalizedValue("key.confirm.selectAlliance"), () =>
        {
            // The panel hides before the request is sent. On failure only an error notification
            // appears, and the panel stays hidden.
            gameObject.SetActive(false);
            Services.player.SelectAlliance(type, bonus)
            .OnSuccess(update =>
            {
                update.OnServerUpdate();
                // Setting the alliance locally makes any later Show call return immediately.
                UserProfile.userInfo.alliance = type;
                onSuccess(type);
            })
            .OnFail(FadeNotification.ShowError);
        },
        () =>
        {
            // Declining the confirmation does nothing, so the selection panel stays open for
            // another choice.
            return;
        });
    }
}
}
