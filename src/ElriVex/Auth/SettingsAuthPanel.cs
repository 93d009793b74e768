/*
 * Settings section that shows which provider the account uses and lets the player link Facebook or
 * Google, or sign out. UpdateAuthStatus removes the value-change listeners before it sets the
 * three toggles from the current auth type, so setting them starts no link. It then adds the
 * listeners back and shows the rows that match. Each link call gets UpdateAuthStatus as its
 * completion callback, so the toggles refresh after linking. Sign-out asks for confirmation in a
 * modal dialog and hides the panel once GameContext finishes.
 */
using ElriVex.Component.Localization;
using ElriVex.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ElriVex.Auth
{
    [RequireComponent(typeof(SettingsPanel))]
    public class SettingsAuthPanel : MonoBehaviour
    {
        public Toggle DeviceIdLinkage;

        public Toggle FacebookLinkage;

        public Toggle GoogleLinkage;

        public GameObject deviceAuthRow;

        public GameObject deviceIdErrorRow;

        public GameObject logoutRow;

        protected void Awake()
        {
            // Listeners are added once here. UpdateAuthStatus removes them and adds them back
            // around its own changes, so each toggle keeps a single link listener.
            UpdateListeners(true);
        }

        protected void OnEnable()
        {
            UpdateAuthStatus();
        }

        public void UpdateAuthStatus()
        {
            UpdateListeners(false);
            var currentAuthType = GameContext.i.auth.GetCurrentAuthData().authType;
            DeviceIdLinkage.isOn = currentAuthType == Gen.AuthType.DEVICE;
            if (DeviceIdLinkage.isOn)
            {
                DeviceIdLinkage.OnPointerClick(new PointerEventData(EventSystem.current));
            }

            FacebookLinkage.isOn = currentAuthType == Gen.AuthType.FACEBOOK;
            if (FacebookLinkage.isOn)
            {
                FacebookLinkage.OnPointerClick(new PointerEventData(EventSystem.current));
            }

            GoogleLinkage.isOn = currentAuthType == Gen.AuthType.GOOGLE;
            if (GoogleLinkage.isOn)
            {
                GoogleLinkage.OnPointerClick(new PointerEventData(EventSystem.current));
            }

            UpdateListeners(true);

            // A device account shows the error row and hides logout. Any other type shows logout.
            // The device auth row is hidden in every case.
            deviceIdErrorRow.SetActive(currentAuthType == Gen.AuthType.DEVICE);
            deviceAuthRow.SetActive(false);
            logoutRow.SetActive(currentAuthType != Gen.AuthType.DEVICE);
        }

        public void LinkToFacebook(bool isOn)
        {
            // Only a change to on starts linking; switching a toggle off does nothing.
            if (isOn)
            {
                GameContext.i.auth.FacebookLink(UpdateAuthStatus);
            }
        }

        public void LinkToGoogle(bool isOn)
        {
            if (isOn)
            {
                GameContext.i.auth.GoogleLink(UpdateAuthStatus);
            }
        }

        public void SignOut()
        {
            // A device account returns here and never opens the confirmation dialog.
            if (GameContext.i.auth.GetCurrentAuthData().authType == Gen.AuthType.DEVICE)
            {
                Debug.Log("Ignore logout with auth type device");
                return;
            }

            // Declared before Show so the confirm callback can capture the dialog it belongs to.
            ModalDialog dialog = null;
            dialog = ModalDialog.Show(LocalizationManager.GetLocalizedValue("auth.login.signOut.confirmation"), () =>
            {
                // The dialog is closed, and the panel hidden, only in SignOut's completion
                // callback.
                dialog.ShowDisabled();
                GameContext.i.SignOut(() =>
                {
                    dialog.Close();
                    gameObject.GetComponent<SettingsPanel>().HideSilent();
                });
            });
        }

        private void UpdateListeners(bool enable)
        {
            if (enable)
            {
                FacebookLinkage.onValueChanged.AddListener(LinkToFacebook);
                GoogleLinkage.onValueChanged.AddListener(LinkToGoogle);
            }
            else
            {
                // UnityEvent.RemoveAllListeners removes only listeners added at runtime. Listeners
                // set in the inspector remain.
                FacebookLinkage.onValueChanged.RemoveAllListeners();
                GoogleLinkage.onValueChanged.RemoveAllListeners();
            }
        }
    }
}
