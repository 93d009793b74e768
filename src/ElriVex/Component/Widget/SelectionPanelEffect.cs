/*
 * Animates a vertical list opening and closing. It tweens the layout spacing between -itemHeight
 * (items collapsed onto each other) and normalSpacing while fading the background between alpha 0
 * and 1. Show and Hide record the current values and a start time. LateUpdate eases toward the
 * targets over 0.6 s when showing or 0.3 s when hiding, and deactivates the object when a hide
 * completes.
 */
using ElriVex.Component.Audio;
using Util;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Component.Widget
{
    public class SelectionPanelEffect : MonoBehaviour
    {
        private const float DurationShow = 0.6f;
        private const float DurationHide = 0.3f;

        public VerticalLayoutGroup layout;
        public Image background;
        public GameObject effect;
        public int itemHeight = 100;
        public int normalSpacing = 70;

        /// <summary>
        /// Null means no animation is running; LateUpdate then does nothing.
        /// </summary>
        private float? _startTime;
        private float _sourceSpacing;
        private float _targetSpacing;
        private float _targetAlpha;
        private float _sourceAlpha;
        private bool _hiding;

        protected void Awake()
        {
            layout.spacing = -itemHeight;
            background.gameObject.SetAlpha(0f);
        }

        public void Show()
        {
            background.gameObject.SetActive(true);
            gameObject.SetActive(true);
            // Starting from the current spacing and alpha lets a Show interrupt a running Hide, or
            // the reverse, without a jump.
            _sourceSpacing = layout.spacing;
            _targetSpacing = normalSpacing;
            _sourceAlpha = background.color.a;
            _targetAlpha = 1f;
            _startTime = Time.realtimeSinceStartup;
            _hiding = false;

            effect.SetActive(true);
            this.DelayedExecute(() =>
            {
                effect.SetActive(false);
            }, 0.5f);

            SoundManager.PlaySound(SoundResources.list_open);
        }

        public void Hide()
        {
            // Repeated calls and calls on an inactive panel are ignored, so the effect and the
            // close sound play only once.
            if (_hiding || !gameObject.activeSelf) return;
            _sourceSpacing = layout.spacing;
            _targetSpacing = -itemHeight;
            _sourceAlpha = background.color.a;
            _targetAlpha = 0f;
            _startTime = Time.realtimeSinceStartup;
            _hiding = true;
            
            effect.SetActive(true);
            this.DelayedExecute(() =>
            {
                effect.SetActive(false);
            }, 0.5f);
			
            SoundManager.PlaySound(SoundResources.list_close);
        }

        protected void LateUpdate()
        {
            if (_startTime == null) return;
            // Uses real time, so the animation runs the same when Time.timeScale changes. For
            // example, 0.15 s into a hide gives normTime 0.5.
            float normTime = (Time.realtimeSinceStartup - _startTime.Value) / (_hiding ? DurationHide : DurationShow);

            if (normTime < 1)
            {
                layout.spacing = _sourceSpacing + (_targetSpacing - _sourceSpacing) * normTime.EaseOutCubic();
                background.gameObject.SetAlpha(_sourceAlpha + (_targetAlpha - _sourceAlpha) * normTime.EaseOutCubic());
            }
            else
            {
                // Snaps to the exact targets once time runs out, so the last frame does not stop
                // short of them.
                layout.spacing = _targetSpacing;
                background.gameObject.SetAlpha(_targetAlpha);
                _startTime = null;
                if (_hiding)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
