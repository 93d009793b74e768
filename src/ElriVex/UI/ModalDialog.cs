/*
 * Shows a yes/no confirmation panel whose button captions are localized and uppercased. Every
 * static helper gets the one panel through GameContext.i.GetPanel with the modalDialog prefab, so
 * Show, IsOpen and CloseModal all act on the same object. Each Show clears both buttons'
 * listeners, then wires them so a click first hides the panel and then runs the caller's action.
 */
using ElriVex.Component.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ElriVex.UI
{
    public class ModalDialog : MonoBehaviour
    {
        public Text label;
        public Button buttonYes;
        public Button buttonNo;
        public Text yesLabel;
        public Text noLabel;

        private static ModalDialog Instance()
        {
            return GameContext.i.GetPanel<ModalDialog>(Main.Prefabs.ui.modalDialog);
        }

        public static ModalDialog Show(string text, UnityAction onYes)
        {
            // The empty lambda gives No a handler, so that button simply closes the panel with no
            // further effect.
            return Instance().ShowImpl(text, onYes, () => { });
        }

        public static ModalDialog Show(string text, UnityAction onYes, UnityAction onNo)
        {
            return Instance().ShowImpl(text, onYes, onNo);
        }

        public static bool IsOpen
        {
            get
            {
                return Instance().gameObject.activeSelf;
            }
        }

        public static void CloseModal()
        {
            Instance().Close();
        }


        public void Close()
        {
            gameObject.SetActive(false);
        }


        private ModalDialog ShowImpl(string text, UnityAction onYes, UnityAction onNo)
        {
            // Labels are reset to the default keys on every show, so custom captions must be set
            // by calling SetButtonLabels on the returned dialog after Show.
            SetButtonLabels("key.modal.noBtn", "key.modal.yesBtn");

            label.text = text;

            buttonYes.interactable = true;
            // Removing old listeners keeps callbacks from an earlier Show from firing again. Close
            // is added before onYes, so the panel is already hidden when the caller's action runs.
            buttonYes.onClick.RemoveAllListeners();
            buttonYes.onClick.AddListener(Close);
            buttonYes.onClick.AddListener(onYes);

            buttonNo.interactable = true;
            buttonNo.onClick.RemoveAllListeners();
            buttonNo.onClick.AddListener(Close);
            buttonNo.onClick.AddListener(onNo);

            gameObject.SetActive(true);
            // Being last among its siblings, the panel is drawn above the other panels under the
            // same parent.
            transform.SetAsLastSibling();
            // fixes button layout: no stretching
            VerticalLayoutGroup layoutGroup = gameObject.GetComponentInChildren<VerticalLayoutGroup>();
            layoutGroup.enabled = false;
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.transform as RectTransform);
            layoutGroup.enabled = true;

            return this;
        }


        public void SetButtonLabels(string keyNo, string keyYes)
        {
            yesLabel.text = LocalizationManager.GetLocalizedValue(keyYes).ToUpper();
            noLabel.text = LocalizationManager.GetLocalizedValue(keyNo).ToUpper();
        }


        /// <summary>
        /// Only activates the panel and blocks both buttons. The text and listeners from the last
        /// Show stay in place.
        /// </summary>
        public void ShowDisabled()
        {
            gameObject.SetActive(true);
            buttonYes.interactable = false;
            buttonNo.interactable = false;
        }
    }
}
