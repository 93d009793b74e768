using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Component.Localization
{
    /// <summary>
    /// Shows the text of key on the label beside it, upper-case when capitel is set; follows
    /// changes of the key and of the language.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        public string key;
        public bool capitel;
        private string _shownKey;
        private SystemLanguage _shownLanguage;

        void OnEnable()
        {
            Show();
        }

        void Update()
        {
            if (key != _shownKey || LocalizationManager.Language != _shownLanguage)
            {
                Show();
            }
        }

        private void Show()
        {
            _shownKey = key;
            _shownLanguage = LocalizationManager.Language;
            var text = key == null ? "" : LocalizationManager.GetLocalizedValue(key);
            GetComponent<Text>().text = capitel ? text.ToUpper() : text;
        }
    }
}
