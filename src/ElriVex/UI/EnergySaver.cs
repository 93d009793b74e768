/*
 * Covers the world screen with a fading lock overlay when the device is tilted past a gravity
 * threshold, and lowers the frame rate while it is covered; tilting back undoes both. Awake loads
 * the on/off setting from PlayerPrefs, records the default frame rate and enables the gyroscope.
 * UpdateLockScreen must be called repeatedly, because each call starts a fade when needed and
 * moves the running fade forward one step. The static field i holds the last instance that ran
 * Awake.
 */
using System;
using ElriVex.Main;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.UI
{
    public class EnergySaver : MonoBehaviour
    {
        private const float LockScreenFadeDurationSeconds = 1.0f;
        private const string EnergySaveModeKey = "ENERGY_SAVING_MODE_ON";
        private const int EnergySaveModeFps = 5;
        public static EnergySaver i;
        public GameObject lockScreen;
        public Image Image;

        private int _defaultFrameRate;
        private bool _energySavingEnabled;
        private float _fromAlpha;
        private float _toAlpha;
        private float _durationSeconds;
        private float _startTime;
        private FadeMode _fadeMode = FadeMode.IDLE;

        private static float GetGravity()
        {
            return Input.gyro.gravity.y;
        }

        private void Awake()
        {
            i = this;
            _energySavingEnabled = Boolean.TrueString.Equals(
                PlayerPrefs.GetString(EnergySaveModeKey, Boolean.FalseString));
            _defaultFrameRate = Application.targetFrameRate;
            if (SystemInfo.supportsGyroscope)
            {
                Input.gyro.enabled = true;
            }
            SetLockScreenAlpha(0);
        }

        private void SetFadeMode(FadeMode mode)
        {
            if (mode == FadeMode.IDLE)
                return;

            // The fade starts from the current alpha, so its length scales with the distance left:
            // fading out from alpha 0.4 takes 0.4 seconds, and a full fade takes one second.
            _fromAlpha = Image.color.a;
            _toAlpha = mode == FadeMode.FADE_IN ? 1 : 0;
            _durationSeconds = LockScreenFadeDurationSeconds * Math.Abs(_toAlpha - _fromAlpha);
            _startTime = Time.realtimeSinceStartup;
            _fadeMode = mode;
        }

        public void UpdateLockScreen()
        {
            if (!_energySavingEnabled)
                return;

            if (!GameContext.i.IsScreenShown(Prefabs.screen.world))
                return;

            // A gravity y component above 0.3 starts a fade in, and one below -0.3 starts a fade
            // out; values in between leave any running fade alone.
            if (GetGravity() > 0.3)
            {
                // These alpha checks keep the duration above zero, because a fade in starts only
                // below alpha 1 and a fade out only above 0.
                if (_fadeMode != FadeMode.FADE_IN &&
                    Image.color.a < 1)
                {
                    SetFadeMode(FadeMode.FADE_IN);

                    if (!lockScreen.activeSelf)
                        lockScreen.SetActive(true);
                }
            }
            if (GetGravity() < -0.3)
            {
                if (_fadeMode != FadeMode.FADE_OUT &&
                    Image.color.a > 0)
                {
                    SetFadeMode(FadeMode.FADE_OUT);
                    // The frame rate is restored as soon as the fade out starts, not when it ends.
                    Application.targetFrameRate = _defaultFrameRate;
                }
            }

            if (_fadeMode == FadeMode.IDLE)
                return;

            // Progress is the elapsed fraction of the fade. Once it reaches 1, the alpha is
            // snapped to its target and the fade ends.
            float progress = (Time.realtimeSinceStartup - _startTime) / _durationSeconds;
            if (progress >= LockScreenFadeDurationSeconds)
            {
                SetLockScreenAlpha(_toAlpha);

                // A finished fade in drops the frame rate to 5 fps, and a finished fade out
                // deactivates the overlay.
                if (_fadeMode == FadeMode.FADE_IN)
                    Application.targetFrameRate = EnergySaveModeFps;
                else
                    lockScreen.SetActive(false);

                _fadeMode = FadeMode.IDLE;
                return;
            }

            if (_fadeMode == FadeMode.FADE_IN)
                SetLockScreenAlpha(Mathf.Lerp(_fromAlpha, _toAlpha, progress));
            else
                SetLockScreenAlpha(Mathf.Lerp(_toAlpha, _fromAlpha, LockScreenFadeDurationSeconds - progress));
        }

        private void SetLockScreenAlpha(float a)
        {
            Image.color = new Color(Image.color.r, Image.color.g, Image.color.b, a);
        }

        /// <summary>
        /// Stores the choice as "True" or "False" through bool.ToString, the form that Awake
        /// compares with Boolean.TrueString.
        /// </summary>
        public void ToggleEnabled(bool enable)
        {
            _energySavingEnabled = enable;
            PlayerPrefs.SetString(EnergySaveModeKey, enable.ToString());
        }

        public bool IsEnabled()
        {
            return _energySavingEnabled;
        }

        /// <summary>
        /// Reports whether the overlay object is active, which holds from the start of a fade in
        /// until a fade out completes.
        /// </summary>
        public bool IsOn()
        {
            return lockScreen.activeSelf;
        }
    }
}
