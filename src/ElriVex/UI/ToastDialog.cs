/*
 * Shows one reused message panel obtained through GameContext: Show fills its title, text and
 * caption, rewires the OK button to close it and then run the caller's callback, and brings it to
 * the front.
 */
using UnityEngine;
using UnityEngine.UI;
using ElriVex.Component.Localization;

namespace ElriVex.UI
{
    public class ToastDialog : MonoBehaviour
    {
        public Text label;
        public Text title;
        public Button buttonOk;
        public Text buttonText;
        static ToastDialog Instance()
        {
            return GameContext.i.GetPanel<ToastDialog>(Main.Prefabs.ui.toastDialog);
        }
        public static void CloseInstance()
        {
            Instance().Close();
        }
        public static void Show(string text, UnityEngine.Events.UnityAction callback)
        {
            Show(null, text, null, callback);
        }
        public static void Show(string title, string text, string button, UnityEngine.Events.UnityAction callback)
        {
            var dialog = Instance();

            // A null title hides the title object instead of leaving an empty line.
            dialog.title.gameObject.SetActive(title != null);
            dialog.title.text = title;
            dialog.label.text = text;
            dialog.buttonText.text = button ?? LocalizationManager.GetLocalizedValue("key.button.ok");
            // Clearing first stops callbacks from earlier Show calls firing again on this click.
            dialog.buttonOk.onClick.RemoveAllListeners();
            // Added before the callback, so the panel closes before the caller's code runs.
            dialog.buttonOk.onClick.AddListener(CloseInstance);
            dialog.buttonOk.onClick.AddListener(callback);
            dialog.gameObject.SetActive(true);
            // Drawn after its siblings, so it renders on top of them.
            dialog.transform.SetAsLastSibling();

            var layout = dialog.GetComponentInChildren<VerticalLayoutGroup>();
            layout.enabled = false;
            // Rebuilds the layout now, so sizes match the new text without waiting for Unity's
            // regular layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(layout.transform as RectTransform);
            layout.enabled = true;
        }
        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
