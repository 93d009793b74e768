/*
 * Shows a shared notification that the buddy produced a candy, then fades it out and hides it.
 * Show fills the label and icon on the instance that GameContext provides. It also resets alpha,
 * vibrates if vibration is enabled, and schedules a hide. Update performs the fade each frame from
 * the two timing fields that Show sets.
 */
using System;
using System.Linq;
using ElriVex.Component;
using ElriVex.Component.Localization;
using ElriVex.Main;
using ElriVex.UI;
using Gen;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Util;

namespace ElriVex.UI
{
    public class CandieNotification : MonoBehaviour
    {
        public Text Label;
        public RawImage icon;

        float _startFadeAt;
        float _fadeDuration;

        public static CandieNotification Instance()
        {
            return GameContext.i.GetPanel<CandieNotification>(Prefabs.ui.candieNotification, GameContext.i.globalCanvas);
        }

        public static void CloseInstance()
        {
            Instance().Close();
        }

        public static void Show(CreatureType candyType, float startFadeInSeconds, float destroyInSeconds)
        {
            CandieNotification notification = Instance();
            // Stops coroutines left from an earlier call on this shared instance before new timing
            // is set.
            notification.StopAllCoroutines();

            var buddy = UserProfile.avaUpdate.buddy;

            string name = LocalizedTitles.Creature(buddy.alias, buddy.creature.ToString());

            notification.Label.text = LocalizationManager.GetLocalizedValue("key.loot.result.candyFromBuddy", new object[] { name }).ToUpper();

            notification.icon.texture = Prefabs.sprites.GetCandyByName(candyType);

            notification._startFadeAt = Time.realtimeSinceStartup + startFadeInSeconds;
            // The fade length is the gap between the two delays. For example, startFade 2 and
            // destroy 3 give a one-second fade. If destroy is not later than startFade, the
            // duration is zero or negative, Update never fades, and the panel just disappears.
            notification._fadeDuration = destroyInSeconds - startFadeInSeconds;
            
            // Alpha is reset because a previous fade may have left it lowered.
            notification.gameObject.SetAlpha(1f);
            notification.gameObject.SetActive(true);
            notification.transform.SetAsLastSibling();

            if (GameContext.i.audioController.IsVibration)
            {
                Handheld.Vibrate();
            }
            notification.DelayedExecute(() => notification.gameObject.SetActive(false), destroyInSeconds);
        }

        public bool IsShown()
        {
            return Instance().gameObject.activeSelf;
        }

        public void Update()
        {
            // Uses unscaled real time, so the fade timing is unaffected by the game's time scale.
            if (_fadeDuration > 0 && _startFadeAt < Time.realtimeSinceStartup)
            {
                // This is a linear fade. With a one-second fade, 0.25 s after it starts alpha is
                // 0.75. Math.Max keeps alpha from going below 0 if the object stays active past
                // the end.
                var alpha = Math.Max(0, 1 - ((Time.realtimeSinceStartup - _startFadeAt) / _fadeDuration));
                gameObject.SetAlpha(alpha);
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

    }
}
