/*
 * Keeps at most one tooltip open through a static reference; Show closes the current tooltip
 * before opening this one. Each frame, Update closes the tooltip while the left mouse button is
 * held and re-checks the label height. A label shorter than MaxHeight sizes freely; a taller one
 * is capped at MaxHeight.
 */
using ElriVex.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Component.Widget
{
    public class Tooltip : DialogBehaviour
    {
        public Text text;
        public long MaxHeight = 300;
        /// <summary>
        /// Shared by every Tooltip instance; cleared in Close only if it still points at the
        /// closing tooltip.
        /// </summary>
        private static Tooltip _currentTooltip;
        private float _height;

        public void Close()
        {
            gameObject.SetActive(false);
            if (_currentTooltip == this)
            {
                _currentTooltip = null;
            }
            OnHide();
        }

        protected override void Update()
        {
            if (Input.GetMouseButton(0))
            {
                Close();
            }
            TryFixMaxHeight();
        }

        public void Show(string txt)
        {
            text.text = txt;
            Show();
        }

        public override void Show()
        {
            if (_currentTooltip != null)
            {
                _currentTooltip.Close();
            }

            SetToFlexibleHeight();
            gameObject.SetActive(true);
            _currentTooltip = this;
        }

        private void TryFixMaxHeight()
        {
            Text label = GetComponentInChildren<Text>(true);
            
            // The layout is redone only when the measured label height changes by 0.01 or more.
            if (System.Math.Abs(_height - label.rectTransform.rect.height) < 0.01)
            {
                return;
            }
            
            _height = label.rectTransform.rect.height;
            // With MaxHeight 300, a label measuring 250 stays flexible, while one measuring 420
            // gets preferredHeight 300.
            if (_height < MaxHeight)
            {
                SetToFlexibleHeight();
            }
            else
            {
                label.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                label.GetComponent<LayoutElement>().preferredHeight = MaxHeight;
            }
        }

        private void SetToFlexibleHeight()
        {
            Text label = GetComponentInChildren<Text>(true);
            label.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            // A preferredHeight of -1 leaves the LayoutElement value unset, so the label takes its
            // natural height.
            label.GetComponent<LayoutElement>().preferredHeight = -1;
        }
    }
}
