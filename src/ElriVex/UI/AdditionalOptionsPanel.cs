/*
 * Hide starts a fade that Update runs over FadeTime of real time, lowering alpha linearly and
 * deactivating the panel at the end. Show cancels any running fade.
 */
using ElriVex.Component;
using UnityEngine;

namespace ElriVex.UI
{
    /// <summary>
    /// A drop-down menu of further actions; it fades out on Hide unless told to skip that.
    /// </summary>
    public class AdditionalOptionsPanel : MonoBehaviour
    {
        private const float FadeTime = 0.2f;

        private float? _hideStart;

        public void Show()
        {
            _hideStart = null;
            gameObject.SetActive(true);
            gameObject.SetAlpha(1f);
        }

        public void Hide()
        {
            Hide(false);
        }

        public void Hide(bool skipAnim)
        {
            // An object that is inactive in the hierarchy gets no Update calls, so its fade could
            // never finish. It is switched off at once instead.
            if (skipAnim || !gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
            }
            else if (_hideStart == null)
            {
                _hideStart = Time.realtimeSinceStartup;
            }
        }

        protected void Update()
        {
            if (_hideStart == null)
            {
                return;
            }
            // A second Hide during a fade keeps the first start time. For example, 0.1 s in,
            // progress is 0.5 and alpha is 0.5.
            var progress = (Time.realtimeSinceStartup - _hideStart.Value) / FadeTime;
            gameObject.SetAlpha(1f - progress);
            if (progress >= 1f)
            {
                _hideStart = null;
                gameObject.SetActive(false);
            }
        }
    }
}
