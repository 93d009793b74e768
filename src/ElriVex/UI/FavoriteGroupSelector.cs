/*
 * Drop-down picker for one of four colored groups. Closed, it shows only the chosen slot; open, it
 * shows a column of all four. A first click slides it open, and a second click picks the clicked
 * group, reports it through the callback, updates the slot sprites and slides it closed. _opened
 * tracks the state and blocks clicks while a slide runs, and OnEnable rebuilds the closed layout
 * from the last stored choice.
 */
using System;
using System.Collections;
using ElriVex.Component;
using ElriVex.Component.Audio;
using UnityEngine;
using UnityEngine.UI;
using Util;
using Random = UnityEngine.Random;

namespace ElriVex.UI
{
    public class FavoriteGroupSelector : MonoBehaviour
    {
        public RectTransform gray;
        public Image graySlot;
        public RectTransform green;
        public Image greenSlot;
        public RectTransform yellow;
        public Image yellowSlot;
        public RectTransform red;
        public Image redSlot;
        public Sprite attackerEnabled;
        public Sprite attackerBg;
        public Sprite defenderEnabled;
        public Sprite defenderBg;

        /// <summary>
        /// Anchored Y offsets: the open column starts at DefaultOffset and steps down by
        /// DeltaHeight per slot; when closed, the chosen slot sits at ChosenOffset and the others
        /// at ParkedOffset.
        /// </summary>
        private const int DefaultOffset = 90;
        private const int ChosenOffset = 56;
        private const int ParkedOffset = 328;
        private const int DeltaHeight = 131;
        private const float Duration = 0.2f;

        /// <summary>
        /// false means closed, true means open, and null means a slide is running and clicks are
        /// ignored.
        /// </summary>
        private bool? _opened;

        private bool _attacker;
        private Action<int> _onSelectGroup;
        private int _group;

        /// <summary>
        /// Reapplies the stored group and mode, which also resets a slide cut off by disabling;
        /// before any Init the callback is a no-op and the group is 0, so gray is shown.
        /// </summary>
        protected void OnEnable()
        {
            Init(_group, _attacker, _onSelectGroup ?? (group => {}));
        }

        /// <summary>
        /// Group indices are 0 gray, 1 green, 2 yellow and 3 red. A value outside 0 to 3 parks
        /// every slot and highlights none.
        /// </summary>
        public void Init(int group, bool attacker, Action<int> onSelectGroup)
        {
            _onSelectGroup = onSelectGroup;
            _opened = false;
            _attacker = attacker;
            _group = group;

            green.anchoredPosition = new Vector2(0, group == 1 ? ChosenOffset : ParkedOffset);
            yellow.anchoredPosition = new Vector2(0, group == 2 ? ChosenOffset : ParkedOffset);
            red.anchoredPosition = new Vector2(0, group == 3 ? ChosenOffset : ParkedOffset);
            gray.anchoredPosition = new Vector2(0, group == 0 ? ChosenOffset : ParkedOffset);

            UpdateImages(group);
        }

        /// <summary>
        /// While closed, any click only opens the list and the group argument is ignored; while
        /// open, the clicked group becomes the choice.
        /// </summary>
        public void OnButtonClick(int group)
        {
            if (_opened == null)
                return;

            SmartCoroutine.Start(this, _opened.Value ? OnAfterSelect(group) : OnBeforeSelect());
        }

        private IEnumerator OnBeforeSelect()
        {
            _opened = null;

            // Open layout positions: green at 90, yellow at -41, red at -172 and gray at -303.
            var greenPos = new Vector2(0, DefaultOffset);
            var yellowPos = new Vector2(0, DefaultOffset - DeltaHeight);
            var redPos = new Vector2(0, DefaultOffset - (DeltaHeight * 2));
            var grayPos = new Vector2(0, DefaultOffset - (DeltaHeight * 3));

            var startGreen = green.anchoredPosition;
            var startYellow = yellow.anchoredPosition;
            var startRed = red.anchoredPosition;
            var startGray = gray.anchoredPosition;

            // Real time is used, so the slide ignores Time.timeScale. The last frame may end short
            // of Duration, which is why the positions are set exactly after the loop.
            var startTime = UnityEngine.Time.realtimeSinceStartup;
            for (float elapsed; (elapsed = UnityEngine.Time.realtimeSinceStartup - startTime) <= Duration; )
            {
                green.anchoredPosition = Vector2.Lerp(startGreen, greenPos, elapsed / Duration);
                yellow.anchoredPosition = Vector2.Lerp(startYellow, yellowPos, elapsed / Duration);
                red.anchoredPosition = Vector2.Lerp(startRed, redPos, elapsed / Duration);
                gray.anchoredPosition = Vector2.Lerp(startGray, grayPos, elapsed / Duration);
                yield return null;
            }

            green.anchoredPosition = greenPos;
            yellow.anchoredPosition = yellowPos;
            red.anchoredPosition = redPos;
            gray.anchoredPosition = grayPos;

            // The state becomes open only after the slide completes, so a click during it cannot
            // start a second coroutine.
            _opened = true;
        }

        private IEnumerator OnAfterSelect(int group)
        {
            // Sprites and the callback update before the slide starts, so the listener sees the
            // choice at once.
            UpdateImages(group);

            _onSelectGroup(group);

            _opened = null;

            // The sound plays only when the choice differs from the group shown before.
            if (_group != group)
            {
                SoundManager.PlaySound(SoundResources.state_change);
            }
            // Stored for the sound comparison on the next pick and for OnEnable.
            _group = group;

            var greenPos = new Vector2(0, group == 1 ? ChosenOffset : ParkedOffset);
            var yellowPos = new Vector2(0, group == 2 ? ChosenOffset : ParkedOffset);
            var redPos = new Vector2(0, group == 3 ? ChosenOffset : ParkedOffset);
            var grayPos = new Vector2(0, group == 0 ? ChosenOffset : ParkedOffset);

            var startGreen = green.anchoredPosition;
            var startYellow = yellow.anchoredPosition;
            var startRed = red.anchoredPosition;
            var startGray = gray.anchoredPosition;

            var startTime = UnityEngine.Time.realtimeSinceStartup;
            for (float elapsed; (elapsed = UnityEngine.Time.realtimeSinceStartup - startTime) <= Duration; )
            {
                green.anchoredPosition = Vector2.Lerp(startGreen, greenPos, elapsed / Duration);
                yellow.anchoredPosition = Vector2.Lerp(startYellow, yellowPos, elapsed / Duration);
                red.anchoredPosition = Vector2.Lerp(startRed, redPos, elapsed / Duration);
                gray.anchoredPosition = Vector2.Lerp(startGray, grayPos, elapsed / Duration);
                yield return null;
            }

            green.anchoredPosition = greenPos;
            yellow.anchoredPosition = yellowPos;
            red.anchoredPosition = redPos;
            gray.anchoredPosition = grayPos;

            _opened = false;
        }

        /// <summary>
        /// Each slot shows the enabled sprite only for the chosen group and the background sprite
        /// otherwise, using the attacker or defender pair according to the mode passed to Init.
        /// </summary>
        private void UpdateImages(int group)
        {
            graySlot.sprite = _attacker ? (group == 0 ? attackerEnabled : attackerBg) : (group == 0 ? defenderEnabled : defenderBg);
            greenSlot.sprite = _attacker ? (group == 1 ? attackerEnabled : attackerBg) : (group == 1 ? defenderEnabled : defenderBg);
            yellowSlot.sprite = _attacker ? (group == 2 ? attackerEnabled : attackerBg) : (group == 2 ? defenderEnabled : defenderBg);
            redSlot.sprite = _attacker ? (group == 3 ? attackerEnabled : attackerBg) : (group == 3 ? defenderEnabled : defenderBg);
        }
    }
}
