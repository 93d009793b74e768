using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Component.Widget
{
    /// <summary>
    /// Pages a horizontal scroll: each child of its content is a page, a horizontal swipe turns to
    /// the next or previous one and the scroll eases to the page shown.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class MultiScrollSnapRect : MonoBehaviour
    {
        private const float MinSwipe = 50f;
        private const float SnapSpeed = 10f;

        public int page;
        private Vector3 _pressPosition;

        protected void Update()
        {
            var scroll = GetComponent<ScrollRect>();
            if (scroll.enabled && Input.GetMouseButtonDown(0))
            {
                _pressPosition = Input.mousePosition;
            }
            if (scroll.enabled && Input.GetMouseButtonUp(0))
            {
                var swipe = Input.mousePosition - _pressPosition;
                if (Mathf.Abs(swipe.x) > MinSwipe && Mathf.Abs(swipe.x) > Mathf.Abs(swipe.y))
                {
                    page += swipe.x < 0 ? 1 : -1;
                }
            }
            var last = Mathf.Max(scroll.content.childCount - 1, 0);
            page = Mathf.Clamp(page, 0, last);
            var target = last == 0 ? 0f : (float) page / last;
            scroll.horizontalNormalizedPosition = Mathf.Lerp(scroll.horizontalNormalizedPosition, target, SnapSpeed * Time.unscaledDeltaTime);
            if (scroll.horizontalScrollbar != null)
            {
                scroll.horizontalScrollbar.value = scroll.horizontalNormalizedPosition;
            }
        }
    }
}
