using UnityEngine;
using UnityEngine.EventSystems;

namespace Util
{
    public static class ScreenHelper
    {
        public static bool IsPointerOverUI()
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }

        /// <summary>
        /// Screen.dpi, or 160 (a medium-density phone) when the device reports none.
        /// </summary>
        public static float GetDpi()
        {
            return Screen.dpi > 0 ? Screen.dpi : 160f;
        }
    }
}
