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
            var p = Instance();

            // Only a null title hides the heading; an empty string still shows it.
            p.title.gameObject.SetActive(title != null);
            p.title.text = title;
            p.label.text = text;
            p.buttonText.text = button ?? LocalizationManager.GetLocalizedValue("key.button.ok");
            // The panel instance is reused, so earlier callbacks are cleared.
            p.buttonOk.onClick.RemoveAllListeners();
            // Closing is added before the caller's callback so the dialog is hidden first; a
            // callback that shows another toast reopens it instead of being closed.
            p.buttonOk.onClick.AddListener(CloseInstance);
            p.buttonOk.onClick.AddListener(callback);
            p.gameObject.SetActive(true);
            p.transform.SetAsLastSibling();

            var g = p.GetComponentInChildren<VerticalLayoutGroup>();
            g.enabled = false;
            // Forces layout now so the size fits the new text.
            LayoutRebuilder.ForceRebuildLayoutImmediate(g.transform as RectTransform);
            g.enabled = true;
        }
        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
