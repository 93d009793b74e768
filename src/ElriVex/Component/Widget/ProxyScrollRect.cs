using UnityEngine;
using UnityEngine.UI;

namespace ElriVex.Component.Widget
{
    /// <summary>
    /// A second horizontal scroll (the tab titles) that follows the pages through the scrollbar the
    /// two share.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ProxyScrollRect : MonoBehaviour
    {
        protected void LateUpdate()
        {
            var scroll = GetComponent<ScrollRect>();
            if (scroll.enabled && scroll.horizontalScrollbar != null)
            {
                scroll.horizontalNormalizedPosition = scroll.horizontalScrollbar.value;
            }
        }
    }
}
