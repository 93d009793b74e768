/*
 * Shows a full-screen overlay whose alpha is animated over real time when a fade in or fade out is
 * requested. Fade sets the start and end alpha, the start time and the duration, then shows the
 * object at the front. Update reads those fields each frame to set the alpha. A delayed call hides
 * the object again and runs the caller's callback. A fade is only started while the object is
 * inactive; otherwise the callback runs at once with no animation.
 */
using System;

namespace ElriVex.UI
{
    using Component;
    using UnityEngine;
    using UnityEngine.Events;

    public class SceneFade : MonoBehaviour
    {
        /// <summary>
        /// Seconds for each direction. They are measured with realtimeSinceStartup, so
        /// Time.timeScale has no effect.
        /// </summary>
        readonly float FADEOUT_DURATION = 0.3f;
        readonly float FADEIN_DURATION = 0.3f;
        float startFadeTime;
        float fadeDuration;
        float startAlpha;
        float finishAlpha;

        public void FadeIn(UnityAction onFadeComplete)
        {
            Fade(0f, 1f, FADEIN_DURATION, onFadeComplete);
        }

        public void FadeOut(UnityAction onFadeComplete)
        {
            Fade(1f, 0f, FADEOUT_DURATION, onFadeComplete);
        }

        /// <summary>
        /// startA and finishA are alphas in the range 0 to 1.
        /// </summary>
        void Fade(float startA, float finishA, float duration, UnityAction onFadeComplete)
        {

            if (!gameObject.activeSelf)
            {
                // Clears any coroutine left on this component before the new delayed hide is
                // scheduled.
                StopAllCoroutines();

                startAlpha = startA;
                finishAlpha = finishA;

                startFadeTime = Time.realtimeSinceStartup;
                fadeDuration = duration;

                // Sets the starting alpha before activation so the first visible frame does not
                // show an old value.
                gameObject.SetAlpha(startA);

                gameObject.SetActive(true);
                transform.SetAsLastSibling();

                Util.SmartCoroutine.DelayedExecute(this, () =>
                {
                    gameObject.SetActive(false);
                    onFadeComplete();
                }, duration);
            } 
            else
            {
                onFadeComplete();
            }
            
        }

        /// <summary>
        /// Linear interpolation. For example, 0.15 s into a 0.3 s fade-in gives percentComplete 0.5
        /// and alpha 0.5. The Min call holds the alpha at finishAlpha after the duration has
        /// passed. The check is false until Fade has set fadeDuration.
        /// </summary>
        public void Update()
        {
            if (fadeDuration > 0 && startFadeTime < Time.realtimeSinceStartup)
            {
                float percentComplete = Math.Min(1f, (Time.realtimeSinceStartup - startFadeTime) / fadeDuration);
                gameObject.SetAlpha(startAlpha * (1 - percentComplete) + finishAlpha * percentComplete);
            }
        }
    }
}
