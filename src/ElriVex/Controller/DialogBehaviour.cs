/*
 * Base behaviour for UI panels that show and hide by activating their GameObject. Show variants
 * reset onClose, restore the position recorded in Awake, bring the panel to the front and call
 * OnShow. Hide variants disable raycasts, call OnHide and onClose, then deactivate the object.
 * Subclasses that return true from DeactivateWorld switch the world off while shown and back on
 * when hidden. The variants differ in sound and transition: immediate, through GameContext's
 * flashing panel change, or a short slide and fade.
 */
using ElriVex.Component;
using ElriVex.Component.Audio;
using ElriVex.Main;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace ElriVex.Controller
{
    public class DialogBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Cleared each time the dialog is shown, so callers set it after calling Show; it is
        /// invoked once per actual hide.
        /// </summary>
        public Action onClose;

        /// <summary>
        /// Position recorded in Awake; DoShow restores it after SmoothHideSilent has slid the panel
        /// away.
        /// </summary>
        Vector2 _initialPosition;

        public virtual void Show()
        {
            ShowSilent();
            // The sound plays even when ShowSilent returned early because the dialog was already
            // active.
            PlayOnShowSound();
        }

        public virtual void ShowWithFadeEffect()
        {
            onClose = null;
            GameContext.i.FlashingPanelChange(() =>
            {
                PlayOnShowSound();
                // The panel appears inside the flash callback, and unlike ShowSilent there is no
                // check for an already active dialog.
                DoShow();
            });
        }

        public virtual void ShowSilent()
        {
            onClose = null;
            if (gameObject.activeSelf)
            {
                return;
            }
            DoShow();
        }

        void DoShow()
        {
            SetRaycastTarget(true);
            gameObject.SetActive(true);
            gameObject.SetAlpha(1);
            transform.recTr().anchoredPosition = _initialPosition;
            // The last sibling draws on top of the other children of the same parent.
            transform.SetAsLastSibling();
            OnShow();
            if (DeactivateWorld())
            {
                WorldContext.i.SetActiveWorld(false);
            }
        }

        public virtual void Hide()
        {
            HideSilent();
            PlayOnCloseSound();
        }

        [Obsolete("неясно какой именно эффект")]
        public void HideWithFadeEffect()
        {
            GameContext.i.FlashingPanelChange(Hide);
        }

        public void HideWithFlashEffect()
        {
            GameContext.i.FlashingPanelChange(Hide);
        }

        public void HideSilent()
        {
            // Returning on an inactive dialog keeps OnHide and onClose from running twice.
            if (!gameObject.activeSelf)
            {
                return;
            }
            if (DeactivateWorld())
            {
                WorldContext.i.SetActiveWorld(true);
            }
            DoHide();
            // Deactivation comes after onClose, so the callback still sees the dialog active.
            gameObject.SetActive(false);
        }

        void DoHide()
        {
            SetRaycastTarget(false);
            OnHide();
            if (onClose != null)
            {
                onClose.Invoke();
            }
        }

        void SetRaycastTarget(bool value)
        {
            // Only a Graphic on the dialog's own object is touched; without one this does nothing.
            var graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.raycastTarget = value;
            }
        }

        public void SmoothHide()
        {
            // Re-enables the world now, before the flash finishes; HideSilent then checks
            // DeactivateWorld again, so an overriding dialog enables the world twice.
            if (DeactivateWorld())
            {
                WorldContext.i.SetActiveWorld(true);
            }
            GameContext.i.FlashingPanelChange(HideSilent);
            PlayOnCloseSound();
        }

        public void SmoothHideSilent()
        {
            // Plays no sound and ends in HideSilent after a 0.3 s slide.
            SmartCoroutine.Start(this, SmoothHideImpl());
        }

        private IEnumerator SmoothHideImpl()
        {
            float time = 0.3f;
            var rect =
                transform.recTr();

            var startTime = Time.realtimeSinceStartup;
            for (float deltaTime; (deltaTime = Time.realtimeSinceStartup - startTime) < time;)
            {
                var progress = deltaTime / time;
                // Slides down by its own height and fades out as the progress value goes from 0 to 1.
                rect.anchoredPosition = new Vector2(0, -rect.rect.height * progress);
                gameObject.SetAlpha(1 - progress);
                yield return null;
            }

            HideSilent();
        }

        public virtual void OnShow()
        {
        }

        public virtual void OnHide()
        {
        }

        protected virtual void PlayOnShowSound()
        {
            SoundManager.PlaySound(SoundResources.screen_open);
        }

        protected virtual void PlayOnCloseSound()
        {
            SoundManager.PlaySound(SoundResources.click);
        }

        protected virtual void Awake()
        {
            _initialPosition = gameObject.transform.recTr().anchoredPosition;
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// Override to return true to switch the world off while the dialog is open.
        /// </summary>
        protected virtual bool DeactivateWorld()
        {
            return false;
        }
    }
}
