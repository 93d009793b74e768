/*
 * Animates a prestige change on a circular bar. Animate fills the texts and bars from the prestige
 * and level returned by CircleAnimationUtil.CalculateEndings, then starts DoAnim as a coroutine.
 * Progress is a single float: its integer part counts the levels moved from that starting level,
 * and its fraction is the bar fill. When DoAnim crosses a whole number, the bar wraps and the
 * shown level changes. After the bar stops, the outer mask shrinks from 646 to 610 over half a
 * second.
 */
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Arena
{
    public class PrestigeAnimator : MonoBehaviour
    {
        public Image prevExp;
        public Image newExpOne;
        public Image newExpTwo;
        public Text prestigeLValue;
        public Text arenaLevel;
        public Image fillerImg;
        public RectTransform outerMask;

        public Color greenColor;
        public Color yellowColor;

        private readonly CircleAnimationUtil _animationUtil = new CircleAnimationUtil();

        public void Animate(int newPrestige, int newLevel, int prestigeChange, int[] thresholds)
        {
            var endings = _animationUtil.CalculateEndings(newPrestige, newLevel, prestigeChange, thresholds);
            prestigeLValue.text = endings.prestige.ToString();
            arenaLevel.text = endings.level.ToString();

            // The highest valid index into thresholds.
            var maxLevel = thresholds.Length - 1;
            // Worked example with thresholds {100, 200, 300}, starting level 1 and prestige 150:
            // startPercent = 150 / 200 = 0.75.
            var startPercent = 1f * endings.prestige / thresholds[endings.level];
            // This is the fraction within the new level plus the number of levels moved. If the
            // new level is past maxLevel, the fraction is 1. If the new level or prestige is 0, it
            // is 0.01. Continuing the example with new level 2 and prestige 60: 60 / 300 + 1 =
            // 1.2.
            var endPercent = (newLevel > 0 && newPrestige > 0 ? newLevel <= maxLevel ? 1f * newPrestige / thresholds[newLevel] : 1 : 0.01f) +
                             (newLevel - endings.level);

            prevExp.fillAmount = startPercent;
            newExpOne.fillAmount = 0;
            newExpTwo.fillAmount = 0;
            // SmartCoroutine.Start runs DoAnim as a coroutine on this component.
            SmartCoroutine.Start(this, DoAnim(startPercent, endPercent, prestigeChange, endings.level, maxLevel));
        }

        private System.Collections.IEnumerator DoAnim(float startPercent, float endPercent, int prestigeDelta,
            int startLevel, int maxLevel)
        {
            // A zero change counts as forward.
            var forward = prestigeDelta >= 0;

            SetLevel(startLevel);

            yield return new WaitForSeconds(0.7f);

            // Going forward, the second layer shows the unfilled remainder after the start. Going
            // backward, it is full.
            newExpTwo.fillAmount = forward ? 1 - startPercent : 1;
            var percent = startPercent;

            const float startSize = 646;
            const float endSize = 610;
            outerMask.sizeDelta = new Vector2(startSize, startSize);

            var prevPercent = percent;

            var counter = 0;

            var percentDiff = endPercent - startPercent;
            var startSpeed = percentDiff / 2.5f;
            const float endSpeed = 0.03f;

            // When percentDiff is zero the loop never runs, so the divisions by percentDiff inside
            // it are never reached. Otherwise the loop stops once percent passes endPercent in the
            // direction of travel.
            while ((percentDiff < 0 || percentDiff > 0) && (forward && percent <= endPercent || !forward && percent >= endPercent))
            {
                {
                    // Progress fraction from 0 to 1. EaseInQuint keeps the speed near startSpeed
                    // for most of the run, then drops it toward endSpeed near the end.
                    var speedAlpha = (percent - startPercent) / percentDiff;
                    var speed = Mathf.Abs(Mathf.Lerp(startSpeed, endSpeed,
                        Easing.EaseInQuint(Mathf.Abs(speedAlpha)))
                    );

                    // The speed never falls below 0.03 per second. For example, a percentDiff of
                    // 0.45 gives a startSpeed of 0.18 per second.
                    var deltaPercent = Time.deltaTime * Mathf.Max(speed, endSpeed);
                    percent += (forward ? 1 : -1) * deltaPercent;
                }

                // The divisor is slightly above 1, so a percent of exactly 1.0 gives a fill of 1
                // instead of wrapping to 0.
                var modPercent = Mathf.Abs(percent % 1.00001f);
                // Backward below zero, the fill is mirrored. For example, a percent of -0.2 shows
                // a fill of 0.8.
                var fillAmount = forward ? modPercent : percent > 0 ? modPercent : 1 - modPercent;

                newExpOne.fillAmount = fillAmount;

                float colorAlpha;
                // The colour ratio depends on where percent is. Within the starting level, it is
                // measured from startPercent. Within the final level, it is scaled by that level's
                // end fraction. Between them, it is the raw fraction.
                if ((int) percent == (int) startPercent)
                {
                    colorAlpha = modPercent - startPercent;
                }
                else if ((int) percent == (int) endPercent)
                {
                    colorAlpha = modPercent / Mathf.Abs(endPercent % 1);
                }
                else
                {
                    colorAlpha = modPercent;
                }

                fillerImg.color = Color.Lerp(yellowColor, greenColor, colorAlpha);

                // Going forward, a level-up is detected when the fill drops below the previous
                // frame's fill after percent reaches 1. It stops adding levels once maxLevel is
                // reached.
                if (forward && percent >= 1 && prevPercent > modPercent && startLevel + counter < maxLevel)
                {
                    counter++;
                    newExpTwo.fillAmount = 1;
                    prevExp.fillAmount = 0;
                    SetLevel(startLevel + counter);
                    arenaLevel.GetComponent<Animation>().Play();
                }
                else if (!forward && percent <= 0 && prevPercent < fillAmount)
                {
                    counter++;
                    newExpTwo.fillAmount = 1;
                    prevExp.fillAmount = 0;
                    SetLevel(startLevel - counter);
                    arenaLevel.GetComponent<Animation>().Play();
                }

                prevPercent = fillAmount;

                // Shows the share of the change reached so far. For example, a delta of 50 with
                // half the progress done shows +25.
                var currentPrestige = (int) (prestigeDelta * (percent - startPercent) / percentDiff);
                prestigeLValue.text = (forward ? "+" : "-") + Mathf.Abs(currentPrestige);

                yield return new WaitForEndOfFrame();
            }

            fillerImg.color = greenColor;
            // Shows the exact final delta, whatever truncation happened during the loop.
            prestigeLValue.text = (forward ? "+" : "-") + Mathf.Abs(prestigeDelta);

            var startTime = Time.realtimeSinceStartup;
            const float fadeTime = 0.5f;
            while (true)
            {
                var deltaTime = Time.realtimeSinceStartup - startTime;
                // The mask shrink is timed with real time, not scaled frame time.
                if (!(deltaTime < fadeTime)) break;
                var lerp = Mathf.Lerp(startSize, endSize, deltaTime / fadeTime);
                outerMask.sizeDelta = new Vector2(lerp, lerp);

                yield return new WaitForEndOfFrame();
            }

            outerMask.sizeDelta = new Vector2(endSize, endSize);
        }

        /// <summary>
        /// Two-digit levels use a smaller font size (250 instead of 300).
        /// </summary>
        private void SetLevel(int level)
        {
            arenaLevel.text = level.ToString();
            arenaLevel.fontSize = level > 9 ? 250 : 300;
        }
    }
}
