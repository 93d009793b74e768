using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Component.Localization
{
    /// <summary>
    /// A short popup over a fighter or the catch scene (dodge, strong hit, throw quality); a new
    /// message replaces the one showing.
    /// </summary>
    public class ActResultInfoComponent : MonoBehaviour
    {
        public Text text;
        public float showTime = 1.5f;

        private float _hideTime;

        /// <summary>
        /// A long message stays twice as long.
        /// </summary>
        public void ShowActResult(string message, bool longMessage = false)
        {
            text.text = message;
            text.gameObject.SetActive(true);
            _hideTime = Time.time + (longMessage ? 2 * showTime : showTime);
        }

        protected void Update()
        {
            if (text.gameObject.activeSelf && Time.time >= _hideTime)
            {
                text.gameObject.SetActive(false);
            }
        }
    }
}
