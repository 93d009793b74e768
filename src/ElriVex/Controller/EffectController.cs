/*
 * Spawns short-lived map effects: a tap marker for each MAP_TAP event, removed after one second;
 * radar rings scaled to a radius and removed after ten seconds; and a supervision ring repeated on
 * a timer. ShowActiveEffects compares the profile's supervision time with the last value it saw
 * and restarts the repeating ring when that time grows.
 */
using UnityEngine;
using Gen;
using ElriVex.Component.Audio;
using GoShared;
using Util;

namespace ElriVex.Controller
{
    public class EffectController : MonoBehaviour
    {
        public GameObject radarEffectPrefab;
        public GameObject MapTapPrefab;
        private GameObject currentPickModeChest;
        private long lastSuperVisionLeftTime;

        Coroutine _scheduledSupervisionCoroutine;

        void Start()
        {
            EventBus.MAP_TAP.Subscribe((c) =>
            {
                var mapTap = Instantiate(MapTapPrefab, transform);
                mapTap.transform.localPosition = c.convertCoordinateToVector();
                mapTap.GetComponent<Animator>().Play("mapTap");
                Destroy(mapTap, 1);
            });
        }

        public void ShowActiveEffects()
        {
            // An increase, e.g. from 0 to 300, means supervision was newly granted or extended.
            // The pending repeat is cancelled so only one loop runs, and a fresh loop starts.
            if (UserProfile.avaUpdate.superVisionLeftTime > lastSuperVisionLeftTime)
            {
                SoundManager.PlaySound(SoundResources.magic_touch);
                SmartCoroutine.StopGlobal(_scheduledSupervisionCoroutine);
                ShowSuperVisionEffect();
            }
            lastSuperVisionLeftTime = UserProfile.avaUpdate.superVisionLeftTime;
        }

        public void ShowSuperVisionEffect()
        {
            if (UserProfile.avaUpdate.superVisionLeftTime > 0)
            {
                if (UserProfile.avaUpdate.superVisionCenter != null)
                {
                    ShowScoutEffect(UserProfile.avaUpdate.superVisionCenter.toGroundLevel(), UserProfile.config.superVisionRadius);
                }
                // Reschedules itself every superVisionEffectInterval while time is left; once
                // superVisionLeftTime is 0, no further call is scheduled.
                _scheduledSupervisionCoroutine = SmartCoroutine.DelayedExecuteGlobal(ShowSuperVisionEffect,
                    UserProfile.config.superVisionEffectInterval);
            }
        }

        public void ShowScoutEffect(Coordinates coords, float scoutRadius)
        {
            GameObject radarEffect = Instantiate(radarEffectPrefab);
            radarEffect.transform.localPosition = coords.convertCoordinateToVector(0);
            // The ring's scale is four times the radius, so radius 50 gives a scale of 200.
            radarEffect.transform.localScale = Vector3.one * scoutRadius * 4;
            radarEffect.transform.SetParent(transform);
            radarEffect.GetComponent<Animator>().Play("radarRing");
            Destroy(radarEffect, 10);
        }
    }
}
